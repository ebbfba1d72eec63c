/*
 * Sets up a drain tower that tracks one enemy with a hysteretic targeter and fires continuously.
 * Rates and damages are given as min/max pairs together with a scale time. The constructor and the
 * ScaleTime loader callback build the projectile factory the same way from a BehaviorDrain and a
 * HitHandlerDrain, using a static scratch list cleared after each build. configure wraps that
 * factory in a ContinuousTargetShooter. Both overlay methods draw a single circle sized by the RNG
 * stat, which falls back to the acquire range.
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
    public class DrainConfiguration : TowerConfiguration
    {
        /// <summary>
        /// Scratch list shared across all instances; it is filled, handed to the factory and
        /// cleared on every build.
        /// </summary>
        private static List<HitHandler> HitHandlers = new List<HitHandler>();

        private Color color_;
        private float minRate_;
        private float maxRate_;
        private float minDmg_;
        private float maxDmg_;
        /// <summary>
        /// minRange_ holds the acquire range and maxRange_ the release range; they are the two
        /// thresholds of TargeterHysteretic, not bounds of one value.
        /// </summary>
        private float minRange_;
        private float maxRange_;
        // Cached off object.
        private CombatProjectileFactory projFactory_;

        private DrainConfiguration() : base() { }
        
        public DrainConfiguration(float acquireRange, float releaseRange,
                                  float minRate, float maxRate,
                                  float minDmg, float maxDmg, float scaleTime,
                                  Color color) : base()
        {
            minRange_ = acquireRange;
            maxRange_ = releaseRange;
            minRate_ = minRate;
            maxRate_ = maxRate;
            minDmg_ = minDmg;
            maxDmg_ = maxDmg;
            color_ = color;

            var behav = new BehaviorDrain(color_, minRate_, maxRate_, scaleTime);
            HitHandlers.Add(new HitHandlerDrain(minDmg_, maxDmg_, scaleTime));

            projFactory_ = new CombatProjectileFactory(
                CollisionPoint.ZERO, behav, HitHandlers);

            // Because the list is static, any handler left behind would also be given to the next
            // factory built.
            ListUtil.ClearAndFree(HitHandlers);
            behav.free();
        }

        /// <summary>
        /// The field setters work by name strings that must match the fields. ScaleTime has no
        /// field of its own and rebuilds the factory instead; it is listed after every field that
        /// SetScaleTime reads.
        /// </summary>
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> list = new List<Loadable>();
            list.Add(LoadableColor.CreateInstance("GfxColor", Color.green,
                LoadableUtil.SetVarByNameCallback<DrainConfiguration, Color>("color_")));
            list.Add(LoadableFloat.CreateInstance("AcquireRange", 75f,
              LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("minRange_")));
            list.Add(LoadableFloat.CreateInstance("ReleaseRange", 100f,
              LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("maxRange_")));
            list.Add(LoadableFloat.CreateInstance("MinRate", 10f,
              LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("minRate_")));
            list.Add(LoadableFloat.CreateInstance("MaxRate", 50f,
              LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("maxRate_")));
            list.Add(LoadableFloat.CreateInstance("MinDamage", 2f,
              LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("minDmg_")));
            list.Add(LoadableFloat.CreateInstance("MaxDamage", 6f,
              LoadableUtil.SetVarByNameCallback<DrainConfiguration, float>("maxDmg_")));
            list.Add(LoadableFloat.CreateInstance("ScaleTime", 3f,
                SetScaleTime));
            return list;
        }

        /// <summary>
        /// Reads color_, the rates and the damages from target at call time. A field changed
        /// afterwards does not reach the factory until it is rebuilt again.
        /// </summary>
        private static void SetScaleTime(object target, float val)
        {
            DrainConfiguration obj = target as DrainConfiguration;

            var behav = new BehaviorDrain(obj.color_, obj.minRate_, obj.maxRate_, val);
            HitHandlers.Add(new HitHandlerDrain(obj.minDmg_, obj.maxDmg_, val));

            obj.projFactory_ = new CombatProjectileFactory(
                CollisionPoint.ZERO, behav, HitHandlers);

            ListUtil.ClearAndFree(HitHandlers);
            behav.free();
        }

        public override void configure(Tower tower, Tower prevTower)
        {
            Vector2 pos = tower.getPosition();
            // Passes minRange_ and maxRange_ as the acquire and release ranges, centred on the
            // tower.
            TargeterHysteretic targeter = new TargeterHysteretic(pos,
              minRange_, maxRange_, Team.ENEMY.flag_, true);
            TowerType type = tower.getTowerType();
            Color color = type.getColor();
            // Clear outline with zero width, filled with the tower type's color; it is freed as
            // soon as the shooter has been built from it.
            VectorArt shooterArt = new VectorArt(TowerConfiguration.SHOOTER_DIMS,
                ColorUtil.CLEAR, 0f, color);
            // The 0.1 interval is fixed here because this class keeps no delay field.
            ContinuousTargetShooter shooter = new ContinuousTargetShooter(
                targeter, pos, projFactory_, 0.1f, shooterArt, 0f,
                TowerMgr.GetTowerShootDrainSnd());
            shooterArt.free();
            addTowerTargeter(tower, targeter);
            addTowerShooter(tower, shooter);
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats)
        {
            Vector2 pos = tower.getPosition();
            // range overlay.
            float rng = stats.getValue(StatType.RNG, minRange_);
            // The circle uses the acquire range, minRange_, as the default for the RNG stat
            // lookup, not the release range.
            var towerRangeOverlay = OverlayCache.GetCircleOverlay(pos, rng);
            var result = new List<GraphicSceneObject>();
            result.Add(towerRangeOverlay);
            return result;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            // range overlay.
            float rng = stats.getValue(StatType.RNG, minRange_);
            // Same circle as getTowerOverlays, but placed at an arbitrary position instead of a
            // tower's.
            var towerRangeOverlay = OverlayCache.GetCircleOverlay(pos, rng);
            // Results.
            var result = new List<GraphicSceneObject>();
            result.Add(towerRangeOverlay);
            return result;
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            var ret = projFactory_.getDescriptions(stats);
            return ret;
        }
    }
}
