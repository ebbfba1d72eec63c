/*
 * Sets up mine and trap towers from a projectile factory supplied from outside. configure targets
 * enemies on the tower's own collision shape, using TargeterBasic for TRAP_TOWER and TargeterArea
 * for any other type. It then adds a TargetShooter and a SelfDestruct that share that one
 * targeter. The factory's handler scale is set from the RNG stat, defaulting to 1, before shooting
 * and before overlays, so overlays follow the same stat.
 */
using Collision;
using Gfx;
using Loading;
using Math;
using Scene;
using System.Collections.Generic;
using Util;
using UnityEngine;

namespace Game
{
    public class MineConfiguration : TowerConfiguration
    {
        private float delay_;
        // Cached off object.
        private CombatProjectileFactory projFactory_;

        private MineConfiguration() : base() { }

        public MineConfiguration(float atkDelay, CombatProjectileFactory projFactory) : base()
        {
            delay_ = atkDelay;
            // Keeps a Clone of the passed factory rather than the passed instance, so the
            // setHandlerScale calls below act on the clone.
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> list = new List<Loadable>();
            list.Add(LoadableFloat.CreateInstance("Atk_Delay", 0.5f,
                LoadableUtil.SetVarByNameCallback<MineConfiguration,float>("delay_")));
            // The factory comes from the loader as a whole object and is written to projFactory_
            // by name; the constructor's cloning does not happen on this path.
            list.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory",
                LoadableUtil.SetVarByNameCallback<MineConfiguration, CombatProjectileFactory>("projFactory_")));
            return list;
        }

        public override void configure(Tower tower, Tower prevTower)
        {
            Vector2 pos = tower.getPosition();
            CollisionShape collisionShape = tower.getCollisionShape();
            Targeter targeter;
            if (tower.getTowerType() == TowerType.TRAP_TOWER)
            {
                targeter = new TargeterBasic(collisionShape, Team.ENEMY.flag_, false);
            }
            else
            {
                targeter = new TargeterArea(collisionShape, Team.ENEMY.flag_, false);
            }
            // With no RNG value the scale stays 1; the shooter is built only after the scale is
            // set.
            projFactory_.setHandlerScale(tower.statObj_.getValue(StatType.RNG, 1f));
            TargetShooter shooter = new TargetShooter(targeter, pos, projFactory_, delay_, null);
            // SelfDestruct gets the same targeter as the shooter, plus the tower itself.
            SelfDestruct selfDestruct = new SelfDestruct(targeter, tower);
            addTowerTargeter(tower, targeter);
            addTowerShooter(tower, shooter);
            addTowerShooter(tower, selfDestruct);
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
        {
            Vector2 pos = tower.getPosition();
            // The scale is set before the factory builds its overlays so they match the RNG stat.
            projFactory_.setHandlerScale(stats.getValue(StatType.RNG, 1f));
            List<GraphicSceneObject> ret = projFactory_.getOverlays(pos, stats);
            return ret;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            projFactory_.setHandlerScale(stats.getValue(StatType.RNG, 1f));
            List<GraphicSceneObject> ret = projFactory_.getOverlays(pos, stats);
            return ret;
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            var ret = projFactory_.getDescriptions(stats);
            return ret;
        }
    }
}
