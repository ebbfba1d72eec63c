/*
 * Sets up a tower with several independent shooters, each holding its own exclusive targeter
 * within one shared range. configure asks ExclusiveTargeter for shooterCount_ targeters and pairs
 * each one with a TargetShooter that uses the same factory, delay, art and sound. Overlays are one
 * range circle from the RNG stat, defaulting to range_. Descriptions add the attack speed and the
 * target count to the factory's own descriptions.
 */
using Collision;
using Gfx;
using Loading;
using Math;
using Scene;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    public class MultiHitConfiguration : TowerConfiguration
    {
        private float delay_;
        private float range_;
        /// <summary>
        /// Number of shooter and targeter pairs created per tower; it is also shown as the TARGETS
        /// description.
        /// </summary>
        private int shooterCount_;
        // Cached off object.
        private CombatProjectileFactory projFactory_;

        private MultiHitConfiguration() : base() { }
        
        public MultiHitConfiguration(int shooterCount,
          float atkDelay, float range,
          CombatProjectileFactory projFactory) : base()
        {
            shooterCount_ = shooterCount;
            delay_ = atkDelay;
            range_ = range;
            // Holds a Clone of the passed factory rather than the passed instance.
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> list = new List<Loadable>();
            list.Add(LoadableInt.CreateInstance("Number of shooters", 1,
              LoadableUtil.SetVarByNameCallback<MultiHitConfiguration,int>("shooterCount_")));
            list.Add(LoadableFloat.CreateInstance("Atk delay", 0.5f,
                LoadableUtil.SetVarByNameCallback<MultiHitConfiguration,float>("delay_")));
            list.Add(LoadableFloat.CreateInstance("Range", 50f,
              LoadableUtil.SetVarByNameCallback<MultiHitConfiguration,float>("range_")));
            list.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory",
              LoadableUtil.SetVarByNameCallback<MultiHitConfiguration, CombatProjectileFactory>("projFactory_")));
            return list;
        }

        public override void configure(Tower tower, Tower prevTower)
        {
            Vector2 pos = tower.getPosition();
            // The loop reads targeters[i] for every i below shooterCount_, so this list must hold
            // at least that many entries.
            List<ExclusiveTargeter> targeters = ExclusiveTargeter.CreateExclusiveTargeters(pos, range_, Team.ENEMY.flag_, shooterCount_);
            TowerType type = tower.getTowerType();
            Color color = type.getColor();
            VectorArt shooterArt = new VectorArt(TowerConfiguration.SHOOTER_DIMS,
                ColorUtil.CLEAR, 0f, color);
            // With a count of 0 the loop adds nothing, and the tower gets neither shooter nor
            // targeter.
            for (int i = 0; i < shooterCount_; i++)
            {
                Targeter targeter = targeters[i];
                // Every shooter shares one shooterArt, projFactory_ and delay_; only its targeter
                // differs.
                TargetShooter shooter = new TargetShooter(targeter, pos, projFactory_, delay_, shooterArt, 0f,
                    TowerMgr.GetTowerShootSnd());
                addTowerShooter(tower, shooter);
                addTowerTargeter(tower, targeter);
            }
            // Freed once after the loop, when every shooter has been built from it.
            shooterArt.free();
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
        {
            Vector2 pos = tower.getPosition();
            // range overlay.
            float rng = stats.getValue(StatType.RNG, range_);
            GraphicSceneObject towerRangeOverlay = OverlayCache.GetCircleOverlay(pos, rng);
            var result = new List<GraphicSceneObject>();
            result.Add(towerRangeOverlay);
            return result;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            // range overlay.
            float rng = stats.getValue(StatType.RNG, range_);
            GraphicSceneObject towerRangeOverlay = OverlayCache.GetCircleOverlay(pos, rng);
            var result = new List<GraphicSceneObject>();
            result.Add(towerRangeOverlay);
            return result;
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            var ret = projFactory_.getDescriptions(stats);
            // The default speed is attacks per second from the delay: 0.5 gives 2. A delay_ of 0
            // yields float infinity rather than an exception.
            float spd = stats.getValue(StatType.ATK_SPD, 1f / delay_);
            DescriptionUtil.AddSpeedDescriptionIfNeeded(ret, spd);
            // Adds the shooter count as the number of targets, for example "3" for three shooters.
            ret.Add(new Description(DescriptionType.TARGETS, shooterCount_.ToString()));
            return ret;
        }
    }
}
