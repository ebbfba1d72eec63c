/*
 * Sets up a frost tower: a drain-style continuous beam that also slows its target. Rates, damages
 * and slows are given as min/max pairs with a shared scale time. The constructor and the ScaleTime
 * loader callback build the same factory from a BehaviorDrain plus a drain handler and a frost
 * handler, using a static scratch list cleared after each build. configure feeds that factory to a
 * ContinuousTargetShooter driven by a hysteretic targeter, with delay_ as the interval. Both
 * overlay methods draw a circle sized by the RNG stat, which defaults to the acquire range.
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
    public class FrostConfiguration : TowerConfiguration
    {
        /// <summary>
        /// Static scratch list shared by all instances; each build adds two handlers and clears the
        /// list afterwards.
        /// </summary>
        private static List<HitHandler> HitHandlers = new List<HitHandler>();

        private float delay_;
        private Color color_;
        private float minRate_;
        private float maxRate_;
        private float minSlow_;
        private float maxSlow_;
        private float minDmg_;
        private float maxDmg_;
        private float minRange_;
        /// <summary>
        /// minRange_ is the acquire range and maxRange_ the release range handed to
        /// TargeterHysteretic.
        /// </summary>
        private float maxRange_;
        // Cached off object.
        private CombatProjectileFactory projFactory_;

        private FrostConfiguration() : base() { }

        public FrostConfiguration(float atkDelay,
                                  float acquireRange, float releaseRange,
                                  float minRate, float maxRate,
                                  float minDmg, float maxDmg,
                                  float minSlow, float maxSlow, float scaleTime,
                                  Color color) : base()
        {
            delay_ = atkDelay;
            color_ = color;
            minRate_ = minRate;
            maxRate_ = maxRate;
            minSlow_ = minSlow;
            maxSlow_ = maxSlow;
            minDmg_ = minDmg;
            maxDmg_ = maxDmg;
            minRange_ = acquireRange;
            maxRange_ = releaseRange;

            var behav = new BehaviorDrain(color_, minRate_, maxRate_, scaleTime);
            HitHandlers.Add(new HitHandlerDrain(minDmg_, maxDmg_, scaleTime));
            // Both handlers share the same scale time; the drain handler is added before the frost
            // handler.
            HitHandlers.Add(new HitHandlerFrost(minSlow_, maxSlow_, scaleTime));

            projFactory_ = new CombatProjectileFactory(
                CollisionPoint.ZERO, behav, HitHandlers);

            // Emptying the static list keeps these two handlers out of the next factory built.
            ListUtil.ClearAndFree(HitHandlers);
            behav.free();
        }

        /// <summary>
        /// Defaults include a 0.5 delay, cyan, ranges of 75 and 100 and slows of 0.25 to 0.45.
        /// Setters work by field-name strings. ScaleTime rebuilds the factory instead of storing a
        /// field and comes after every field SetScaleTime reads.
        /// </summary>
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> list = new List<Loadable>();
            list.Add(LoadableFloat.CreateInstance("Atk_Delay", 0.5f,
                LoadableUtil.SetVarByNameCallback<FrostConfiguration,float>("delay_")));
            list.Add(LoadableColor.CreateInstance("GfxColor", ColorUtil.CYAN,
                LoadableUtil.SetVarByNameCallback<FrostConfiguration, Color>("color_")));
            list.Add(LoadableFloat.CreateInstance("AcquireRange", 75f,
              LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("minRange_")));
            list.Add(LoadableFloat.CreateInstance("ReleaseRange", 100f,
              LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("maxRange_")));
            list.Add(LoadableFloat.CreateInstance("MinRate", 10f,
              LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("minRate_")));
            list.Add(LoadableFloat.CreateInstance("MaxRate", 50f,
              LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("maxRate_")));
            list.Add(LoadableFloat.CreateInstance("MinDamage", 2f,
              LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("minDmg_")));
            list.Add(LoadableFloat.CreateInstance("MaxDamage", 6f,
              LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("maxDmg_")));
            list.Add(LoadableFloat.CreateInstance("MinSlow", 0.25f,
              LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("minSlow_")));
            list.Add(LoadableFloat.CreateInstance("MaxSlow", 0.45f,
              LoadableUtil.SetVarByNameCallback<FrostConfiguration, float>("maxSlow_")));
            list.Add(LoadableFloat.CreateInstance("ScaleTime", 3f,
                SetScaleTime));
            return list;
        }

        /// <summary>
        /// Rebuilds the factory of target from its current color, rates, damages and slows with the
        /// loaded scale time. Fields changed after this call do not reach the factory until the
        /// next rebuild.
        /// </summary>
        private static void SetScaleTime(object target, float val)
        {
            FrostConfiguration obj = target as FrostConfiguration;

            var behav = new BehaviorDrain(obj.color_, obj.minRate_, obj.maxRate_, val);
            HitHandlers.Add(new HitHandlerDrain(obj.minDmg_, obj.maxDmg_, val));
            HitHandlers.Add(new HitHandlerFrost(obj.minSlow_, obj.maxSlow_, val));

            obj.projFactory_ = new CombatProjectileFactory(
                CollisionPoint.ZERO, behav, HitHandlers);

            ListUtil.ClearAndFree(HitHandlers);
            behav.free();
        }

        public override void configure(Tower tower, Tower prevTower)
        {
            Vector2 pos = tower.getPosition();
            // Acquire and release ranges come from minRange_ and maxRange_, centred on the tower.
            TargeterHysteretic targeter = new TargeterHysteretic(pos,
              minRange_, maxRange_, Team.ENEMY.flag_, true);
            TowerType type = tower.getTowerType();
            Color color = type.getColor();
            VectorArt shooterArt = new VectorArt(TowerConfiguration.SHOOTER_DIMS,
                ColorUtil.CLEAR, 0f, color);
            // Unlike the drain tower's fixed 0.1, the interval here is the loadable delay_.
            ContinuousTargetShooter shooter = new ContinuousTargetShooter(
                targeter, pos, projFactory_, delay_, shooterArt, 0f,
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
            // Circle radius comes from the RNG stat with the acquire range as its default.
            var towerRangeOverlay = OverlayCache.GetCircleOverlay(pos, rng);
            var result = new List<GraphicSceneObject>();
            result.Add(towerRangeOverlay);
            return result;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            // range overlay.
            float rng = stats.getValue(StatType.RNG, minRange_);
            // Same circle as the tower overlay, but at a given position.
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
