/*
 * Extends BasicConfiguration with projectiles that bounce: a chain of projectile factories is
 * built in which each factory's death handler spawns the next. The constructor and the loader both
 * go through initProjectileFactory. Targeting, shooting and overlays work as in the base class.
 */
using UnityEngine;
using Gfx;
using Scene;
using System;
using Loading;
using GameUtil;
using Util;
using System.Collections.Generic;

namespace Game {

    public class BounceConfiguration : BasicConfiguration {

        /// <summary>
        /// The number of death handlers in the chain, and the value shown in the BOUNCES
        /// description.
        /// </summary>
        private int bounces_;
        /// <summary>
        /// The min and max range passed to every DeathHandlerProjectile in the chain.
        /// </summary>
        private float bounceMinRange_;
        private float bounceMaxRange_;

        private BounceConfiguration() {
        }

        public BounceConfiguration(float atkDelay, float range, float bounceMinRange, float bounceMaxRange, int bounces, CombatProjectileFactory projFactory) {
            // All the bounce fields are set before initProjectileFactory runs, because it reads
            // them to build the chain.
            delay_ = atkDelay;
            range_ = range;
            bounces_ = bounces;
            bounceMinRange_ = bounceMinRange;
            bounceMaxRange_ = bounceMaxRange;
            initProjectileFactory(projFactory);
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Atk_Delay", 1, LoadableUtil.SetVarByNameCallback<BounceConfiguration, float>("delay_")));
            loadables.Add(LoadableFloat.CreateInstance("Range", 50, LoadableUtil.SetVarByNameCallback<BounceConfiguration, float>("range_")));
            loadables.Add(LoadableInt.CreateInstance("Bounces", 1, LoadableUtil.SetVarByNameCallback<BounceConfiguration, int>("bounces_")));
            loadables.Add(LoadableFloat.CreateInstance("BounceMinRange", 0, LoadableUtil.SetVarByNameCallback<BounceConfiguration, float>("bounceMinRange_")));
            loadables.Add(LoadableFloat.CreateInstance("BounceMaxRange", 0, LoadableUtil.SetVarByNameCallback<BounceConfiguration, float>("bounceMaxRange_")));
            // The factory goes through SetProjectileFactory so the chain gets built. It is listed
            // after the bounce values that initProjectileFactory reads.
            loadables.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", SetProjectileFactory));

            return loadables;
        }

        private static void SetProjectileFactory(object target, CombatProjectileFactory value) {
            BounceConfiguration bounceConfig = target as BounceConfiguration;
            bounceConfig.initProjectileFactory(value);
            value.free();
        }

        private void initProjectileFactory(CombatProjectileFactory projectileFactory) {
            // The loop builds the chain from the innermost link outward. bottom starts as the
            // given factory, which has no bounce handler.
            CombatProjectileFactory bottom = projectileFactory;
            // With bounces_ = 3, two passes create temp1, which spawns the given factory, and then
            // temp2, which spawns temp1. With 1 or fewer, the loop does not run.
            for (int i = 1; i < bounces_; i++) {
                CombatProjectileFactory temp = projectileFactory.Clone() as CombatProjectileFactory;
                temp.addDeathHandler(new DeathHandlerProjectile(bounceMinRange_, bounceMaxRange_, true, bottom));
                bottom = temp;
            }
            projFactory_ = projectileFactory.Clone() as CombatProjectileFactory;
            // The outermost factory spawns the last link and is the only one that carries the
            // BOUNCES description. So bounces_ = 3 gives three bounce handlers in total, and
            // bounces_ = 1 gives one handler that spawns the given factory.
            projFactory_.addDeathHandler(new DeathHandlerProjectile(bounceMinRange_, bounceMaxRange_, true, bottom, new Description(DescriptionType.BOUNCES, bounces_.ToString())));
        }

        public override void configure(Tower tower, Tower prevTower) {
            Vector2 pos = tower.getPosition();
            Targeter targeter;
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
            float atkSpd = stats.getValue(StatType.ATK_SPD, 1 / delay_);
            DescriptionUtil.AddSpeedDescriptionIfNeeded(descriptions, atkSpd);
            return descriptions;
        }
    }
}
