/*
 * Configures spawning-position map objects. buildData is parsed as a point relative to the nav
 * grid center, shifted into grid space by adding that center, and resolved to a one-by-one cell
 * area. getShape builds a collision assembly from the cells under that point. configure registers
 * the area (plus one on the preview grid when present), picks the object's collision shape,
 * creates its scene graphic and sets the click text; getConfigData subtracts the grid center again
 * to produce saved text. All graphic use reads a static field that the loadable from GetLoadables
 * fills, so that load must finish first.
 */
using System;
using System.Collections.Generic;
using Collision;
using Gfx;
using Loading;
using Math;
using Ragdoll;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
  public class MapObjectConfigurationSpawnPoint : MapObjectConfiguration, LoadableDataObject
  {
    /// <summary>
    /// Shared by every instance, and null until the loadable's callback sets it.
    /// </summary>
    private static Graphic SpawnPointGraphic_;

    public MapObjectConfigurationSpawnPoint()
      : base(MapObjectConfigurationType.SINGLE)
    {
    }

    /// <summary>
    /// Returns one loadable, the Graphic named "SpawnPointGraphic", which is handed to
    /// SetSpawnPointGraphic once loaded.
    /// </summary>
    public static List<Loadable> GetLoadables()
    {
      var loadables = new List<Loadable>();
      loadables.Add(LoadableObject.CreateInstance<Graphic>("SpawnPointGraphic", SetSpawnPointGraphic));
      return loadables;
    }

    private static LoadBehavior GetLoadBehavior()
    {
      return LoadBehavior.LOAD_IN_BACKGROUND;
    }

    /// <summary>
    /// target is ignored because the graphic is stored for the whole type rather than per object.
    /// </summary>
    private static void SetSpawnPointGraphic(object target, Graphic val)
    {
      SpawnPointGraphic_ = val;
    }

    public override CollisionShape getShape(string buildData, Nav.NavGrid gridRef)
    {
      // Example: grid-relative (2, 3) with a grid center of (50, 50) becomes (52, 53).
      Vector2 offset = gridRef.getCenter();
      Vector2 position = Vector2Util.FromString(buildData);
      position.x += offset.x;
      position.y += offset.y;

      var cells = new List<Nav.NavGridCell>();
      gridRef.getCellsInArea(position, Nav.NavGridCellObjectAreaType.ONE_BY_ONE, ref cells);

      var shapes = new List<CollisionShape>();
      for (int i = cells.Count, j = 0; j < i; j++)
      {
        var cell = cells[j];
        var shape = cell.getCollisionShape();
        // Cell shapes get the same just-under-one scale that configure applies to the placed
        // object's shapes.
        shape.setScale(0.999999f);
        shapes.Add(shape);
      }

      // With no cells found this is an assembly over an empty list, not null.
      CollisionShape assembly = new CollisionShapeAssembly(shapes);
      return assembly;
    }

    public override void configure(MapObject mapObject, string buildData, StatMgr statMgrRef)
    {
      Vector2 offset = mapObject.gridRef_.getCenter();
      Vector2 position = Vector2Util.FromString(buildData);
      position.x += offset.x;
      position.y += offset.y;

      bool tangeable = mapObject.type_.isTangeable();
      var gridArea = new Nav.NavGridCellObjectArea(mapObject.gridRef_, position, Nav.NavGridCellObjectAreaType.ONE_BY_ONE, 0f, 1f);
      // Kept in freeables_, where getConfigData looks for the first NavGridCellObjectArea; this
      // area is added before the preview area below.
      mapObject.freeables_.Add(gridArea);
      // From here on the snapped area center is used, so the fallback circle, the preview area and
      // the graphic share one point.
      position = mapObject.gridRef_.getAreaCenter(position, Nav.NavGridCellObjectAreaType.ONE_BY_ONE);

      var shapes = gridArea.getCollisionShapes();
      // With no shapes it falls back to a circle of radius 7 at the snapped point. A single shape
      // is used directly, and several are wrapped in an assembly.
      if (shapes.Count == 0)
      {
        mapObject.shape_ = new CollisionCircle(position, 7f);
        mapObject.shape_.setScale(0.999999f);
      }
      else if (shapes.Count == 1)
      {
        mapObject.shape_ = shapes[0];
        mapObject.shape_.setScale(0.999999f);
      }
      else
      {
        for (int i = shapes.Count, j = 0; j < i; j++)
        {
          CollisionShape shape = shapes[j];
          shape.setScale(0.999999f);
        }

        mapObject.shape_ = new CollisionShapeAssembly(shapes);
      }

      // The preview grid is optional; when present, its area is also kept in freeables_.
      if (null != mapObject.previewRef_)
      {
        var gridAreaPreview = new Nav.NavGridCellObjectArea(mapObject.previewRef_, position, Nav.NavGridCellObjectAreaType.ONE_BY_ONE, 0f, 1f);
        mapObject.freeables_.Add(gridAreaPreview);
      }

      // isTangeable picks the last argument: 0 for tangeable types such as SPAWNING_POSITION, 100
      // otherwise.
      mapObject.gfxObj_ = new GraphicSceneObject(SpawnPointGraphic_, SceneType.COMBAT, position, ZGroup.TOWERS_SHADOW, tangeable ? 0 : 100);
      // Only border obstacles are filtered by the ragdoll bounds check, and any other type is
      // always added; gfxObj_ is set either way.
      if (mapObject.type_ != MapObjectType.BORDER_OBSTACLE || RagdollMgr.Instance.insideBounds(position))
      {
        SceneMgr.Instance.addSceneObject(mapObject.gfxObj_);
      }

      mapObject.clickMsg_ = "Glitches spawn from this sector";
    }

    /// <summary>
    /// Returns the first grid area's position relative to the grid center as text; with no area it
    /// returns the default zero vector.
    /// </summary>
    public override string getConfigData(MapObject mapObject)
    {
      Vector2 position = new Vector2();
      for (int i = mapObject.freeables_.Count, j = 0; j < i; j++)
      {
        IFreeable freeable = mapObject.freeables_[j];
        if (freeable is Nav.NavGridCellObjectArea)
        {
          Nav.NavGridCellObjectArea area = freeable as Nav.NavGridCellObjectArea;
          // Stops at the first area, so a preview area later in the list never affects the result.
          position = area.getPosition() - mapObject.gridRef_.getCenter();
          break;
        }
      }

      string s = position.ToString();
      return s;
    }

    public override Graphic getCursorGraphic(Vector2 pos)
    {
      // Works on a clone rather than on the shared static instance.
      Graphic cGfx = SpawnPointGraphic_.Clone() as Graphic;
      cGfx.moveTo(pos);
      return cGfx;
    }

    public override Graphic getOverlayGraphic(string buildData)
    {
      // Unlike getShape and configure, this does not add the grid center; buildData is used as
      // parsed.
      Vector2 position = Vector2Util.FromString(buildData);
      Graphic gfx = SpawnPointGraphic_.Clone() as Graphic;
      gfx.moveTo(position);
      return gfx;
    }

    public override Graphic getIconGraphic()
    {
      Graphic gfx = SpawnPointGraphic_.Clone() as Graphic;
      return gfx;
    }
  }
}
