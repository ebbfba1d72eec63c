/*
 * Tower configuration with no combat setup: configure attaches neither targeter nor shooter, and
 * there are no loadable parameters. Overlays and descriptions are always empty lists.
 */
using Collision;
using Gfx;
using Loading;
using Math;
using Scene;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    public class PortalConfiguration : TowerConfiguration
    {
        private PortalConfiguration() : base() { }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> list = new List<Loadable>();
            return list;
        }
        
        /// <summary>
        /// Left empty, so a portal tower is placed without any targeter or shooter from this class.
        /// </summary>
        public override void configure(Tower tower, Tower prevTower)
        {
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat towerStats)
        {
            return new List<GraphicSceneObject>();
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            return new List<GraphicSceneObject>();
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            return new List<Description>();
        }
    }
}
