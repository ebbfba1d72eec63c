/*
 * Configures an area-of-effect tower whose attack area is the projectile factory's own collision
 * shape, placed on the tower and scaled by the tower's RNG stat. configure builds the targeter and
 * shooter from a moved and scaled shape, then puts the unplaced copy back on the factory. Both
 * overlay methods build one cached scene object from the factory's shape on first use, move it,
 * and return a scaled clone. getTowerOverlays needs configure to have run first, because it reads
 * the tower's first targeter.
 */
using UnityEngine;
using Collision;
using Gfx;
using Loading;
using Scene;
using GameUtil;
using Util;
using System.Collections.Generic;

namespace Game {

    public class AoEConfiguration : TowerConfiguration {

        /// <summary>
        /// Attack delay passed to the shooter; its inverse is the default attack speed in
        /// getDescriptions.
        /// </summary>
        private float delay_;
        private CombatProjectileFactory projFactory_;

        /// <summary>
        /// Range overlay built on first use and shared by both overlay methods, which only ever
        /// return clones of it.
        /// </summary>
        private Gfx.GraphicSceneObject overlay_;

        private AoEConfiguration() {
        }

        public AoEConfiguration(CombatProjectileFactory projFactory, float delay) {
            delay_ = delay;
            // Cloned because configure swaps shapes on this factory, which would otherwise change
            // the caller's instance.
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Attack Delay", 0.5f, LoadableUtil.SetVarByNameCallback<AoEConfiguration, float>("delay_")));
            loadables.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<AoEConfiguration, CombatProjectileFactory>("projFactory_")));

            return loadables;
        }

        public override void configure(Tower tower, Tower prevTower) {
            Vector2 pos = tower.getPosition();
            // RNG is read here as a multiplier, with 1 as the default argument: a value of 1.5
            // scales both the shape and the handler scale by 1.5.
            float rangeMul = tower.statObj_.getValue(StatType.RNG, 1);
            CollisionShape proSh = projFactory_.getProjectileShape();

            // Copy of the shape taken before it is moved and scaled, so the factory can be given
            // the unplaced shape again once the shooter exists.
            CollisionShape origSh = proSh.Clone() as CollisionShape;

            proSh.moveTo(pos);
            proSh.setScale(rangeMul);

            TowerType type = tower.getTowerType();
            Color towerColor = type.getColor();

            VectorArt shooterAnim = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0, towerColor);

            TargeterArea targeter = new TargeterArea(proSh, Team.ENEMY.flag_, true);

            projFactory_.setProjectileShape(proSh);
            projFactory_.setHandlerScale(rangeMul);

            TargetShooter targetShooter = new TargetShooter(targeter, pos, projFactory_, delay_, shooterAnim, 0f, TowerMgr.GetTowerShootAoeSnd());

            // After this the factory holds the copy at its original scale, which the overlay
            // methods then use as their base shape.
            projFactory_.setProjectileShape(origSh);

            shooterAnim.free();

            addTowerShooter(tower, targetShooter);
            addTowerTargeter(tower, targeter);
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
            List<GraphicSceneObject> gfx = new List<GraphicSceneObject>();
            if (overlay_ == null) {
                CollisionShape proj = projFactory_.getProjectileShape();
                overlay_ = DrawUtil.toSceneObject(proj, SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            }

            List<Targeter> targeters = getTowerTargeters(tower);
            // The first targeter is the area targeter added by configure, and the overlay is
            // placed at its position.
            Targeter aoeTargeter = targeters[0];

            Vector2 pos = aoeTargeter.getPosition();

            overlay_.moveTo(pos);

            // Only the clone is scaled, so the cached overlay stays at its base size between
            // calls.
            GraphicSceneObject rngOverlay = overlay_.Clone() as GraphicSceneObject;
            rngOverlay.setScale(stats.getValue(StatType.RNG, 1));

            gfx.Add(rngOverlay);

            return gfx;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
            List<GraphicSceneObject> gfx = new List<GraphicSceneObject>();
            if (overlay_ == null) {
                CollisionShape proj = projFactory_.getProjectileShape();
                overlay_ = DrawUtil.toSceneObject(proj, SceneType.COMBAT, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, ZGroup.RANGE_OVERLAYS, 0, Constants.TOWER_INNER_COLOR);
            }
            overlay_.moveTo(pos);

            GraphicSceneObject rngOverlay = overlay_.Clone() as GraphicSceneObject;
            rngOverlay.setScale(stats.getValue(StatType.RNG, 1));

            gfx.Add(rngOverlay);

            return gfx;
        }

        public override List<Description> getDescriptions(IStat stats) {
            List<Description> descriptions = projFactory_.getDescriptions(stats);
            // The default attack speed is the inverse of the delay: a delay of 0.5 gives 2.
            float atkSpd = stats.getValue(StatType.ATK_SPD, 1 / delay_);
            DescriptionUtil.AddSpeedDescriptionIfNeeded(descriptions, atkSpd);
            return descriptions;
        }
    }
}
