/*
 * Configures a beam tower that fires a ContinuousShooter either in an open circle around itself or
 * along a locked direction held by a TargeterBeam. configure carries the previous tower's mode
 * over when the tower replaces another. onLockClick and onAimLock switch a tower to a locked beam,
 * and onUnlockClick switches it back. targeter_ and aimingTower_ hold the state of one aim in
 * progress, between the click that opens the aim selector and its lock or close callback. Each
 * switch keeps the shooter's remaining delay.
 */
using UnityEngine;
using Collision;
using System;
using Gfx;
using Scene;
using Loading;
using GameUtil;
using Math;
using System.Collections.Generic;
using Util;

namespace Game {

    public class BeamConfiguration : TowerConfiguration {

        private float delay_;
        private float range_;
        /// <summary>
        /// A beam targeter being aimed. It is set in onLockClick, and after onAimLock hands it to
        /// the tower it is null again.
        /// </summary>
        private Targeter targeter_;
        /// <summary>
        /// The tower whose shooter and targeter onAimLock replaces.
        /// </summary>
        private Tower aimingTower_;
        private CombatProjectileFactory projFactory_;

        private BeamConfiguration() {
        }

        public BeamConfiguration(float atkDelay, float range, CombatProjectileFactory projFactory) {
            delay_ = atkDelay;
            range_ = range;
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Atk_Delay", 1, LoadableUtil.SetVarByNameCallback<BeamConfiguration, float>("delay_")));
            loadables.Add(LoadableFloat.CreateInstance("Range", 50, LoadableUtil.SetVarByNameCallback<BeamConfiguration, float>("range_")));
            loadables.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<BeamConfiguration, CombatProjectileFactory>("projFactory_")));

            return loadables;
        }

        public override void configure(Tower tower, Tower prevTower) {
            Vector2 pos;
            Targeter targeter;
            // With no previous tower, the tower starts in open mode, with a basic circular
            // targeter at its own position.
            if (prevTower == null) {
                pos = tower.getPosition();
                targeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
            }
            else {
                List<Targeter> prevTargeters = getTowerTargeters(prevTower);

                targeter = prevTargeters[0];
                // If the previous tower was in open mode, the new tower stays in open mode, with a
                // fresh basic targeter and the matching shape settings.
                if (targeter is TargeterBasic) {
                    pos = tower.getPosition();
                    targeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
                    tower.setTowerShapeSettings(false, true);
                }
                else {
                    // In locked mode, the new beam targeter is anchored at the old targeter's
                    // position so the lock survives the replacement. pos is then reset to the
                    // tower's position for the shooter.
                    pos = targeter.getPosition();
                    targeter = new TargeterBeam(pos, tower, TowerShape.SHAPE_OFFSET, range_, Team.ENEMY.flag_);
                    pos = tower.getPosition();
                    tower.setTowerShapeSettings(true, false);
                }
            }

            TowerType type = tower.getTowerType();
            Color towerColor = type.getColor();

            VectorArt shooterAnim = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0, towerColor);

            ContinuousShooter shooter = new ContinuousShooter(targeter, pos, projFactory_, delay_, shooterAnim, 0f, TowerMgr.GetTowerShootBeamSnd());

            shooterAnim.free();

            addTowerShooter(tower, shooter);
            addTowerTargeter(tower, targeter);
        }

        /// <summary>
        /// Runs when the aim selector locks. targeter_ is moved to the chosen point, and the
        /// tower's current first targeter and shooter are removed and freed. A new
        /// ContinuousShooter then takes over with targeter_.
        /// </summary>
        private void onAimLock(Targeter targeter, Vector2 pos) {
            targeter.moveTo(pos);

            List<Targeter> targeterList = getTowerTargeters(aimingTower_);
            Targeter oldTargeter = targeterList[0];

            removeTowerTargeter(aimingTower_, oldTargeter);
            oldTargeter.free();

            List<Shooter> shooterList = getTowerShooters(aimingTower_);
            Shooter oldShooter = shooterList[0];

            removeTowerShooter(aimingTower_, oldShooter);

            // The remaining delay is read before the old shooter is freed and passed to the new
            // one, so the cooldown carries over instead of restarting at 0.
            float remainingDelay = oldShooter.getRemainingDelay();
            oldShooter.free();

            Vector2 towerPos = aimingTower_.getPosition();

            TowerType type = aimingTower_.getTowerType();
            Color towerColor = type.getColor();

            VectorArt shooterAnim = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0, towerColor);

            oldShooter = new ContinuousShooter(targeter_, towerPos, projFactory_, delay_, shooterAnim, remainingDelay, TowerMgr.GetTowerShootBeamSnd());

            shooterAnim.free();

            addTowerShooter(aimingTower_, oldShooter);
            addTowerTargeter(aimingTower_, targeter_);

            aimingTower_.setTowerShapeSettings(true, false);

            // Clearing targeter_ here stops onLockClose from freeing a targeter that now belongs
            // to the tower.
            targeter_ = null;
            aimingTower_ = null;
        }

        private void onLockClose() {
            // Frees the beam targeter only when the aim was not locked. A locked targeter was
            // already set to null in onAimLock.
            if (targeter_ != null) {
                targeter_.free();
            }
        }

        private void onLockClick(Tower tower) {
            tower.unselect();
            Vector2 pos = tower.getPosition();
            // The beam targeter starts one unit to the right of the tower's position.
            pos.x += 1;
            targeter_ = new TargeterBeam(pos, tower, TowerShape.SHAPE_OFFSET, range_, Team.ENEMY.flag_);
            // Stored for onAimLock, which receives only the targeter and the chosen point.
            aimingTower_ = tower;

            TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
            towerMgr.createAimSelector(tower, targeter_, false, false, onAimLock, onLockClose);

            Sound.SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd());
        }

        /// <summary>
        /// Reverses a lock. The beam targeter and shooter are removed and freed, then replaced by a
        /// basic targeter and a ContinuousShooter at the tower, again keeping the remaining delay.
        /// </summary>
        private void onUnlockClick(Tower tower) {
            tower.unselect();

            List<Targeter> targeterList = getTowerTargeters(tower);
            Targeter beamTargeter = targeterList[0];
            removeTowerTargeter(tower, beamTargeter);
            beamTargeter.free();

            List<Shooter> shooterList = getTowerShooters(tower);
            Shooter beamShooter = shooterList[0];
            removeTowerShooter(tower, beamShooter);

            float remainingDelay = beamShooter.getRemainingDelay();
            beamShooter.free();

            Vector2 pos = tower.getPosition();
            beamTargeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);

            TowerType type = tower.getTowerType();
            Color towerColor = type.getColor();

            VectorArt shooterAnim = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0, towerColor);

            beamShooter = new ContinuousShooter(beamTargeter, pos, projFactory_, delay_, shooterAnim, remainingDelay, TowerMgr.GetTowerShootBeamSnd());

            shooterAnim.free();

            tower.setTowerShapeSettings(false, true);

            addTowerShooter(tower, beamShooter);
            addTowerTargeter(tower, beamTargeter);

            // Selects the tower again, since it was unselected at the start of this method.
            tower.select(false);

            Sound.SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd());
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat stats) {
            List<GraphicSceneObject> gfx;

            List<Targeter> targeterList = getTowerTargeters(tower);

            Targeter targeter = targeterList[0];

            // In open mode the overlay is a floored-range circle at the targeter's position. In
            // locked mode the beam targeter supplies its own overlay from the stats.
            if (targeter is TargeterBasic) {
                Vector2 pos = targeter.getPosition();
                int rng = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
                GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, rng);
                gfx = new List<GraphicSceneObject>();
                gfx.Add(overlay);
            }
            else {
                gfx = targeter.getRngOverlay(stats);
            }

            return gfx;
        }

        /// <summary>
        /// A preview position has no targeter yet, so it always shows the open-mode circle.
        /// </summary>
        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
            List<GraphicSceneObject> gfx = new List<GraphicSceneObject>();

            int rng = Mathf.FloorToInt(stats.getValue(StatType.RNG, range_));
            GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, rng);

            gfx.Add(overlay);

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
