/*
 * Configures a tower that shoots like a basic tower and can move itself to a new spot.
 * getExtraInfoWndBtn adds a RELOCATE button that starts a custom tower builder. onTeleport moves
 * the tower when the player places it. onCancel and onBuilderClose end the relocation. towerRef_,
 * towerBuilderId_, interObj_ and canTeleport_ hold the state of one relocation, from the button
 * click until the builder closes.
 */
using UnityEngine;
using Gfx;
using Scene;
using Collision;
using Input;
using Limbo;
using Loading;
using GameUtil;
using Sound;
using Math;
using Util;
using System.Collections.Generic;

namespace Game {

    public class BlinkConfiguration : TowerConfiguration {

        private float delay_;
        private float range_;
        private CombatProjectileFactory projFactory_;
        /// <summary>
        /// The tower being relocated. It is set on the button click and read by every later
        /// callback.
        /// </summary>
        private Tower towerRef_;
        private TowerBuilderId towerBuilderId_;
        /// <summary>
        /// A click target over the tower's own shape that cancels the relocation. It is freed in
        /// onBuilderClose.
        /// </summary>
        private InteractiveObject interObj_;
        /// <summary>
        /// Set to true when relocation starts and to false by onCancel, which keeps onTeleport from
        /// moving the tower after a cancel.
        /// </summary>
        private bool canTeleport_;

        private BlinkConfiguration() {
        }

        public BlinkConfiguration(float atkDelay, float range, CombatProjectileFactory projFactory) {
            delay_ = atkDelay;
            range_ = range;
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Atk_Delay", 0.5f, LoadableUtil.SetVarByNameCallback<BlinkConfiguration, float>("delay_")));
            loadables.Add(LoadableFloat.CreateInstance("Range", 50, LoadableUtil.SetVarByNameCallback<BlinkConfiguration, float>("range_")));
            loadables.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile_Factory", LoadableUtil.SetVarByNameCallback<BlinkConfiguration, CombatProjectileFactory>("projFactory_")));

            return loadables;
        }

        public override void configure(Tower tower, Tower prevTower) {
            Vector2 pos = tower.getPosition();
            Targeter targeter;
            if (projFactory_.appliesStatEffects()) {
                // As in BasicConfiguration, factories with stat effects get a TargeterStatus that
                // receives their effect flags.
                uint eff = projFactory_.getStatEffectTypeFlags();

                targeter = new TargeterStatus(pos, range_, eff, Team.ENEMY.flag_);
            }
            else {
                targeter = new TargeterBasic(pos, range_, Team.ENEMY.flag_, true);
            }

            TowerType type = tower.getTowerType();
            Color towerColor = type.getColor();

            VectorArt shooterAnim = new VectorArt(SHOOTER_DIMS, ColorUtil.CLEAR, 0, towerColor);

            // This shooter is built without the start delay and sound arguments that the other
            // configurations pass.
            TargetShooter shooter = new TargetShooter(targeter, pos, projFactory_, delay_, shooterAnim);

            shooterAnim.free();

            addTowerShooter(tower, shooter);
            addTowerTargeter(tower, targeter);
        }

        public override Button getExtraInfoWndBtn(Tower tower, AABBox btnBounds) {

            Text txt1 = new Text("RELOCATE", FontMgr.RECKENER, Button.DEFAULT_TXT_FONT_SIZE - 2, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);
            Text txt2 = new Text("-", FontMgr.RECKENER_BOLD, Button.DEFAULT_TXT_FONT_SIZE, Button.DEFAULT_TXT_COLOR, TextAlignment.Center);

            // Both lines move along the y axis: txt1 by 2.5 minus half of txt2's height, and txt2
            // by 0.5 plus half of txt1's height, which spaces the two lines around the button's
            // centre.
            txt1.move(Vector2Util.UNIT_Y * (2.5f - txt2.height_ * 0.5f));
            txt2.move(Vector2Util.UNIT_Y * (0.5f + txt1.height_ * 0.5f));

            Graphic gfx = new Graphic(txt1, txt2);

            // The click handler is bound to this tower, so one configuration instance can serve
            // the buttons of several towers.
            Button teleportBtn = new Button(btnBounds, gfx, SceneType.OVERLAY, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_,
                FunctionUtil.Bind<Tower>(onTeleportClick, tower));

            // The texts and the graphic are freed here, after the button has been built from them.
            txt1.free();
            txt2.free();
            gfx.free();

            return teleportBtn;
        }

        private void onTeleportClick(Tower tower) {
            towerRef_ = tower;
            towerRef_.unselect();
            TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
            // The preview obstacle stays off while the tower is being relocated. It is turned back
            // on in onTeleport or onBuilderClose.
            tower.disablePreviewObstacle();
            // The builder is given BLINK_TOWER with a cost of 0, and onBuilderClose is passed for
            // both closing callbacks.
            towerBuilderId_ = towerMgr.createCustomTowerBuilder(TowerType.BLINK_TOWER, 0, onTeleport, onBuilderClose, onBuilderClose);

            CollisionShape shape = tower.getCollisionShape();
            // Clicking the tower's own shape during the relocation calls onCancel.
            interObj_ = new InteractiveObject(shape, SceneType.COMBAT, ZGroup.CELL_SELECTION, 0, InputGroup.GAMEPLAY.flag_, true, onCancel);
            InputMgr.Instance.addInteractiveObject(interObj_);

            canTeleport_ = true;
            SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd());
        }

        private void onTeleport(Vector2 pos, TowerType type, uint cost) {
            // Placements that arrive after onCancel are ignored.
            if (canTeleport_) {
                towerRef_.enablePreviewObstacle();
                TowerShape shape = towerRef_.getTowerShape();
                LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
                // The old tower shape fades out through the limbo manager. The teleport animation
                // then runs from the old position to the new one.
                limboMgr.sendFadableUpdatedObj(shape, TeleportAnimation.FADE_OUT_TIME);
                Color towerColor = type.getColor();
                Vector2 fromPos = towerRef_.getPosition();
                towerRef_.moveTo(pos);
                StaticTarget target = new StaticTarget(towerRef_.getPosition());
                TeleportAnimation animation = new TeleportAnimation(fromPos, target, SceneType.COMBAT, ZGroup.PARTICLES, towerColor, true, limboMgr);
                // The target is freed right after the animation is built from it.
                target.free();
                limboMgr.sendUpdatedObj(animation);
                SoundMgr.Instance.playSound(Creature.GetTeleportSnd(), 100);
            }
        }

        private void onBuilderClose() {
            // Turns the preview obstacle back on and releases the cancel click target, whichever
            // way the builder was closed.
            towerRef_.enablePreviewObstacle();
            if (interObj_ != null) {
                interObj_.free();
                interObj_ = null;
            }

            if (towerBuilderId_ != null) {
                towerBuilderId_ = null;
            }
        }

        private void onCancel() {
            // The flag is cleared before the builder is cleared, so no placement can go through
            // once cancelling has begun.
            canTeleport_ = false;
            TowerMgr towerMgr = GameMgr.Instance.getTowerMgr();
            towerMgr.clearTowerBuilder(towerBuilderId_);
        }

        public override List<GraphicSceneObject> getTowerOverlays(Tower tower, IStat towerStats) {
            Vector2 pos = tower.getPosition();
            // Unlike the other configurations, the range is passed to the circle overlay as a
            // float, without flooring.
            float rng = towerStats.getValue(StatType.RNG, range_);
            GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, rng);

            List<GraphicSceneObject> gfx = new List<GraphicSceneObject>();

            gfx.Add(overlay);

            return gfx;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats) {
            float rng = stats.getValue(StatType.RNG, range_);
            GraphicSceneObject overlay = OverlayCache.GetCircleOverlay(pos, rng);

            List<GraphicSceneObject> gfx = new List<GraphicSceneObject>();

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
