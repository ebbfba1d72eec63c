/*
 * Configures a single-target tower that fires the projectile factory at enemies inside a circular
 * range. configure picks a targeter based on whether the factory's projectiles apply stat effects,
 * then pairs it with a TargetShooter on the tower. The overlay methods draw a cached circle of the
 * RNG stat, floored to an integer, around the tower or a preview position.
 */
using UnityEngine;
using Collision;
using System;
using Gfx;
using Scene;
using Input;
using Loading;
using GameUtil;
using Math;
using Util;
using System.Collections.Generic;

namespace Game {

    public class BasicConfiguration : TowerConfiguration {

        /// <summary>
        /// These fields are protected so that subclasses such as BounceConfiguration can set them
        /// in their own constructors.
        /// </summary>
        protected float delay_;
        protected float range_;
        protected CombatProjectileFactory projFactory_;

        protected BasicConfiguration() { 
        }

        public BasicConfiguration(float atkDelay, float range, CombatProjectileFactory projFactory) {
            delay_ = atkDelay;
            range_ = range;
            // The factory is cloned, so changes to the caller's instance after construction do not
            // reach this tower.
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Atk_Delay", 1, LoadableUtil.SetVarByNameCallback<BasicConfiguration, float>("delay_")));
            loadables.Add(LoadableFloat.CreateInstance("Range", 50, LoadableUtil.SetVarByNameCallback<BasicConfiguration, float>("range_")));
            loadables.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<BasicConfiguration, CombatProjectileFactory>("projFactory_")));

            return loadables;
        }

        public override void configure(Tower tower, Tower prevTower) {
            Vector2 pos = tower.getPosition();

            Targeter targeter;
            // Factories that apply stat effects get a TargeterStatus, which receives the factory's
            // effect type flags. Every other factory gets a TargeterBasic.
            if (projFactory_.appliesStatEffects()) {
                uint eff = projFactory_.getStatEffectTypeFlags();

                targeter = new TargeterStatus(pos, range_, eff, Team.ENEMY.flag_);
            }
            else {
                targeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
            }

            TowerType type = tower.getTowerType();
            Color towerColor = type.getColor();

            VectorArt shooterAnim = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0, towerColor);

            TargetShooter shooter = new TargetShooter(targeter, pos, projFactory_, delay_, shooterAnim, 0f, TowerMgr.GetTowerShootSnd());

            shooterAnim.free();

            addTowerShooter(tower, shooter);
            addTowerTargeter(tower, targeter);
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
            List<GraphicSceneObject> gfx = new List<GraphicSceneObject>();

            Vector2 pos = tower.getPosition();

            // The RNG stat is read with range_ as the default argument, and the result is floored.
            // For example, 52.7 becomes a 52-unit circle.
            int rng = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
            GraphicSceneObject range = OverlayCache.GetCircleOverlay(pos, rng);

            gfx.Add(range);

            return gfx;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
            List<GraphicSceneObject> gfx = new List<GraphicSceneObject>();

            int rng = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
            GraphicSceneObject range = OverlayCache.GetCircleOverlay(pos, rng);

            gfx.Add(range);

            return gfx;
        }

        public override List<Description> getDescriptions(IStat stats) {
            List<Description> descriptions = projFactory_.getDescriptions(stats);
            // The default attack speed is 1 / delay_: a delay of 1 gives 1, and a delay of 0.25
            // gives 4.
            float atkSpd = stats.getValue(StatType.ATK_SPD, 1 / delay_);
            DescriptionUtil.AddSpeedDescriptionIfNeeded(descriptions, atkSpd);
            return descriptions;
        }
    }
}
