using UnityEngine;
using System.Collections.Generic;

using Util;
using Loading;
using Math;
using Scene;
using Gfx;
using GameUtil;

namespace Game
{
    // controls how the tower behave
    public class StatModConfiguration : TowerConfiguration
    {
        // properties
        private StatAlterer statAlterer_; // the stat mod object alterer
        /// <summary>
        /// Built lazily on the first overlay request and then reused; each caller gets a clone, so
        /// scaling a returned overlay never touches this one.
        /// </summary>
        private GraphicSceneObject overlay_; // displays the area of effect

        // Constructor
        private StatModConfiguration()
            : base()
        { }

        public StatModConfiguration(StatAlterer statModifications)
        {
            // Cloned so that the scale changes made in configure never reach the caller's alterer.
            statAlterer_ = statModifications.Clone() as StatAlterer;
        }

        // returns a list with the attributes of this object that can be loaded from the XML file
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadableParams = new List<Loadable>();
            // The loader writes the field named "statAlterer_" by name, so renaming that field
            // breaks loading from XML.
            loadableParams.Add(LoadableObject.CreateInstance<StatAlterer>("StatModifications", LoadableUtil.SetVarByNameCallback<StatModConfiguration, StatAlterer>("statAlterer_")));

            return loadableParams;
        }

        #region init
        // creates a tower shooter that places the stat alterer around the tower
        // @param1 : the tower
        public override void configure(Tower tower, Tower prevTower)
        {
            // The placer is centred on the tower's position at configure time; a tower that moves
            // later is not followed.
            Vector2 pos = tower.getPosition();

            // Creates the overlapper (just the statAlterer, but with a new center)
            statAlterer_.setScale(tower.statObj_.getValue(StatType.RNG, 1f));

            // The shared alterer is scaled by the tower's range just for this call and reset right
            // after. If the placer keeps a reference rather than a copy, it would see the reset
            // scale of 1.
            StatAltererPlacer shooter = new StatAltererPlacer(pos, statAlterer_);

            // restore original scale
            statAlterer_.setScale(1f);

            addTowerShooter(tower, shooter);
        }
        #endregion init

        #region overlays
        // returns the overlay associated with this object
        // @param1 : the tower fetching the overlay (we don't check wether or not it is the tower owning this configuration)
        // @param2 : the stats of the tower fetching the overlay
        // @return : a list with all the overlays needed to display this tower's configuration infos
        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
        {
            Vector2 pos = tower.getPosition();
            if (overlay_ == null)
            {
                // Built from the alterer at scale 1, so range scaling is only applied to the
                // returned clone.
                overlay_ = statAlterer_.toSceneObject(SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Scene.ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            }

            overlay_.moveTo(pos);

            List<GraphicSceneObject> result = new List<GraphicSceneObject>();
            GraphicSceneObject others = overlay_.Clone() as GraphicSceneObject;

            // The range stat scales only the clone; the cached overlay stays at scale 1, so
            // repeated calls never compound the scale.
            others.setScale(stats.getValue(StatType.RNG, 1f));

            result.Add(others);
            return result;
        }

        // display overlay in buy mode (i.e. without any tower)
        // @param1 : the position at which to display the overlay
        // @param2 : the stats of the tower fetching the overlay
        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            if (overlay_ == null)
            {
                overlay_ = statAlterer_.toSceneObject(SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Scene.ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            }

            overlay_.moveTo(pos);

            // Setup preview overlay
            List<GraphicSceneObject> result = new List<GraphicSceneObject>();
            // Same pattern as getTowerOverlays, but with no tower: the preview sits wherever the
            // player points.
            GraphicSceneObject others = overlay_.Clone() as GraphicSceneObject;

            others.setScale(stats.getValue(StatType.RNG, 1f));

            result.Add(others);
            return result;
        }
        #endregion overlays

        #region descriptions
        // @return : the description for this configuration, depending on the tower's current status. Returns null if no description is needed
        public override List<Description> getDescriptions(IStat stats)
        {
            return statAlterer_.getDescriptions();
        }
        #endregion descriptions
    }
}
