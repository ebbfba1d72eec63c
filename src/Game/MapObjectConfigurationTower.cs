/*
 * Configures map objects that become towers of a fixed TowerType on a grid footprint, two-by-two
 * unless another is given. getShape and configure both parse buildData as grid-relative and add
 * the grid center. configure then only asks the tower manager to build an unsellable tower there,
 * leaving the map object's fields untouched. Graphics come from the tower type.
 */
using System.Collections.Generic;
using Collision;
using Gfx;
using Math;
using Nav;
using UnityEngine;
using Util;

namespace Game
{
  public class MapObjectConfigurationTower : MapObjectConfiguration
  {
    private TowerType type_;
    private NavGridCellObjectAreaType gridArea_;

    /// <summary>
    /// MapObjectType passes ONE_BY_ONE for trap, shock, caltrop, berserker and mine towers; all
    /// other towers use this default.
    /// </summary>
    public MapObjectConfigurationTower(TowerType type)
      : this(type, NavGridCellObjectAreaType.TWO_BY_TWO)
    {

    }

    public MapObjectConfigurationTower(TowerType type, NavGridCellObjectAreaType gridArea)
      : base(MapObjectConfigurationType.SINGLE)
    {
      type_ = type;
      gridArea_ = gridArea;
    }

    public override CollisionShape getShape(string buildData, NavGrid gridRef)
    {
      Vector2 center = gridRef.getCenter();
      Vector2 position = Vector2Util.FromString(buildData) + center;

      var cells = new List<NavGridCell>();
      // gridArea_ sets which cells the footprint covers; configure does not use it.
      gridRef.getCellsInArea(position, gridArea_, ref cells);

      var shapes = new List<CollisionShape>();
      for (int i = cells.Count, j = 0; j < i; j++)
      {
        var cell = cells[j];
        var shape = cell.getCollisionShape();
        shape.setScale(0.999999f);
        shapes.Add(shape);
      }

      // An empty cell list still yields an assembly, not null.
      CollisionShape assembly = new CollisionShapeAssembly(shapes);
      return assembly;
    }

    public override void configure(MapObject mapObject, string buildData, StatMgr statMgrRef)
    {
      Vector2 offset = mapObject.gridRef_.getCenter();
      Vector2 position = Vector2Util.FromString(buildData) + offset;

      TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
      towerMgr.buildUnsellableTower(position, type_);
    }

    public override string getConfigData(MapObject mapObject)
    {
      // Returns the first area's stored position without subtracting the grid center, or the zero
      // vector when freeables_ holds none.
      Vector2 position = new Vector2();
      for (int i = mapObject.freeables_.Count, j = 0; j < i; j++)
      {
        IFreeable freeable = mapObject.freeables_[j];
        if (freeable is Nav.NavGridCellObjectArea)
        {
          Nav.NavGridCellObjectArea area = freeable as Nav.NavGridCellObjectArea;
          position = area.getPosition();
          break;
        }
      }

      string s = position.ToString();
      return s;
    }

    public override Graphic getCursorGraphic(Vector2 pos)
    {
      // Moves whatever getGraphic returns; no clone is made here.
      Graphic gfx = type_.getGraphic();
      gfx.moveTo(pos);
      return gfx;
    }

    public override Graphic getOverlayGraphic(string buildData)
    {
      // buildData is used as parsed, without the grid center offset.
      Vector2 position = Vector2Util.FromString(buildData);
      Graphic gfx = type_.getGraphic();
      gfx.moveTo(position);
      return gfx;
    }

    public override Graphic getIconGraphic()
    {
      Graphic gfx = type_.getGraphic();
      return gfx;
    }
  }
}
