/*
 * Sets up a sniper tower whose targeter covers the whole combat area and picks enemies through
 * TargeterDistributed. The shooter fires from the tower's position. When an existing tower is
 * given, it fires from the position of that tower's first targeter instead. Overlays are the
 * map-wide overlay, and descriptions add attack speed to the factory's own.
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
    public class SnipeConfiguration : TowerConfiguration
    {
        private float delay_;
        // Cached off object.
        private CombatProjectileFactory projFactory_;

        private SnipeConfiguration() : base() { }
        
        public SnipeConfiguration(float atkDelay, CombatProjectileFactory projFactory) : base()
        {
            delay_ = atkDelay;
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> list = new List<Loadable>();
            list.Add(LoadableFloat.CreateInstance("Atk_Delay", 0.5f,
                LoadableUtil.SetVarByNameCallback<SnipeConfiguration,float>("delay_")));
            list.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory",
              LoadableUtil.SetVarByNameCallback<SnipeConfiguration, CombatProjectileFactory>("projFactory_")));
            return list;
        }

        public override void configure(Tower tower, Tower prevTower)
        {
            Vector2 pos;
            // When there is a previous tower, that tower's first targeter supplies the firing
            // position, so it needs at least one targeter.
            if (prevTower != null)
            {
                List<Targeter> targeters = getTowerTargeters(prevTower);
                Targeter targeter = targeters[0];
                pos = targeter.getPosition();
            }
            else
            {
                pos = tower.getPosition();
            }
            // The collision area spans the full dimensions of the combat viewport, not a radius
            // around the tower.
            var collisionShape = new CollisionPoly(ViewportType.COMBAT_AREA.getDims());
            Targeter newTargeter = new TargeterDistributed(collisionShape, Team.ENEMY.flag_, true);
            TowerType type = tower.getTowerType();
            Color color = type.getColor();
            VectorArt shooterArt = new VectorArt(TowerConfiguration.SHOOTER_DIMS,
                ColorUtil.CLEAR, 0f, color);
            // Uses the snipe sound and the shared projFactory_; the art is freed right after the
            // shooter is built.
            TargetShooter newShooter = new TargetShooter(newTargeter, pos, projFactory_, delay_, shooterArt, 0f,
                TowerMgr.GetTowerShootSnipeSnd());
            shooterArt.free();
            addTowerShooter(tower, newShooter);
            addTowerTargeter(tower, newTargeter);
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat towerStats)
        {
            var result = new List<GraphicSceneObject>();
            // Shows the map-wide overlay regardless of tower position or stats.
            result.Add(OverlayCache.GetMapWideOverlay());
            return result;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            var result = new List<GraphicSceneObject>();
            result.Add(OverlayCache.GetMapWideOverlay());
            return result;
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            var ret = projFactory_.getDescriptions(stats);
            // Attack speed falls back to 1 / delay_, for example 0.5 gives 2 per second; the speed
            // description is added only if AddSpeedDescriptionIfNeeded decides it is needed.
            float spd = stats.getValue(StatType.ATK_SPD, 1f / delay_);
            DescriptionUtil.AddSpeedDescriptionIfNeeded(ret, spd);
            return ret;
        }
    }
}
