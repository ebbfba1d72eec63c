/*
 * Sets up a decoy tower. configure attaches a Decoy built at the tower's position as the tower's
 * only shooter and adds no targeter. The class has no loadable parameters, and its overlays and
 * descriptions are always empty lists.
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
    public class DecoyConfiguration : TowerConfiguration
    {
        private DecoyConfiguration() : base() { }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> list = new List<Loadable>();
            return list;
        }

        public override void configure(Tower tower, Tower prevTower)
        {
            Vector2 pos = tower.getPosition();
            // The Decoy is registered through addTowerShooter even though it gets no targeter and
            // no projectile factory.
            var decoy = new Decoy(pos);
            addTowerShooter(tower, decoy);
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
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
