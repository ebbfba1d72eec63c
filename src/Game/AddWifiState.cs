/*
 * Shows a window where the player gets more wifi, with a back button in the corner and a row of
 * four slots: a watch-ad button, a disabled panel counting down to the daily wifi bonus, and two
 * store purchase buttons. enter builds the row from static composite graphics and per-visit scene
 * objects, and exit frees them. Each update pays the daily bonus once more than 24 hours have
 * passed, refreshes the countdown text and handles the back fade. Button handlers hand off to
 * AdState or the store service, whose callbacks credit wifi or turn ads off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game {

    public class AddWifiState : Glitch.EngineState {

        public static AddWifiState Instance = new AddWifiState();

        static readonly int REWARD_FONT_SIZE = 14;
        static readonly int COST_FONT_SIZE = 18;
        static readonly float WIFI_REWARD_SCALE = 0.6f;
        /// <summary>
        /// Every slot in the row uses this 90 by 90 box, and the layout in enter spaces the slots
        /// by its width.
        /// </summary>
        static readonly Math.AABBox BUTTON_SIZE = new Math.AABBox(90f, 90f, true);

        /// <summary>
        /// Offsets from a slot's center for its top reward row, its icon and its bottom cost text.
        /// </summary>
        static readonly Vector2 REWARD_OFFSET = new Vector2(0f, -30f);
        static readonly Vector2 ICON_OFFSET = new Vector2(0f, -2f);
        static readonly Vector2 COST_OFFSET = new Vector2(0f, 30f);

        /// <summary>
        /// These static graphics are built once, when the class is initialized, so the counts they
        /// show are the ones GameMgr returned at that moment, not on each visit.
        /// </summary>
        static readonly Gfx.Graphic WATCH_AD_GFX = CreateWatchAdGfx();
        static readonly Gfx.Graphic NEXT_BONUS_GFX = CreateWatchAdGfx();
        static readonly Gfx.Graphic SMALL_PACK_GFX = CreateSmallPackGfx();
        static readonly Gfx.Graphic FULL_UNLOCK_GFX = CreateFullUnlockGfx();

        List<Button> btns_ = new List<Button>();
        List<Gfx.GraphicSceneObject> sceneObjs_ = new List<Gfx.GraphicSceneObject>();

        bool back_;

        Gfx.TextSceneObject nextBonusTxtObj_;

        private AddWifiState() {
        }

        /// <summary>
        /// Builds the watch-ad face: a small wifi icon with the reward count beside it, a play icon
        /// and a label. The icon shifts left by half the text width plus 3, and the text shifts
        /// right by half the icon's width_ (read after scaling) plus 1, so the pair straddles
        /// REWARD_OFFSET. For example, text 20 wide puts the icon at x -13.
        /// </summary>
        static Gfx.Graphic CreateWatchAdGfx() {
            Gfx.Graphic wifiIcon = UiButton.GetWifiGfx();
            Gfx.Text wifiRewardTxt = new Gfx.Text(GameMgr.GetAdRewardWifiCount().ToString(),
                Gfx.FontMgr.RECKENER, REWARD_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            Gfx.Graphic playIcon = UiButton.GetPlayIconGfx();
            Gfx.Text playRewardTxt = new Gfx.Text("WATCH AD",
                Gfx.FontMgr.RECKENER, COST_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);

            wifiIcon.setScale(WIFI_REWARD_SCALE);
            wifiIcon.moveTo(REWARD_OFFSET + new UnityEngine.Vector2(-wifiRewardTxt.width_ * 0.5f - 3f, 0f));
            wifiRewardTxt.moveTo(REWARD_OFFSET + new UnityEngine.Vector2(wifiIcon.width_ * 0.5f + 1f, 1.5f));
            playRewardTxt.move(COST_OFFSET);
            playIcon.move(ICON_OFFSET);
            Gfx.Graphic gfx = new Gfx.Graphic(wifiIcon, wifiRewardTxt, playIcon, playRewardTxt);
            playRewardTxt.free();
            playIcon.free();
            return gfx;
        }

        /// <summary>
        /// Uses the same layout as the watch-ad face, with the small pack count on top and a
        /// full-size wifi icon over the price.
        /// </summary>
        static Gfx.Graphic CreateSmallPackGfx() {
            Gfx.Graphic wifiIcon = UiButton.GetWifiGfx();
            Gfx.Text wifiRewardTxt = new Gfx.Text(GameMgr.GetSmallWifiPackCount().ToString(),
                Gfx.FontMgr.RECKENER, REWARD_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            Gfx.Graphic wifiIcon2 = UiButton.GetWifiGfx();
            Gfx.Text wifiRewardTxt2 = new Gfx.Text("$0.99",
                Gfx.FontMgr.RECKENER, COST_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);

            wifiIcon.setScale(WIFI_REWARD_SCALE);
            wifiIcon.moveTo(REWARD_OFFSET + new UnityEngine.Vector2(-wifiRewardTxt.width_ * 0.5f - 3f, 0f));
            wifiRewardTxt.moveTo(REWARD_OFFSET + new UnityEngine.Vector2(wifiIcon.width_ * 0.5f + 1f, 1.5f));
            wifiRewardTxt2.move(COST_OFFSET);
            wifiIcon2.move(ICON_OFFSET);
            Gfx.Graphic gfx = new Gfx.Graphic(wifiIcon, wifiRewardTxt, wifiIcon2, wifiRewardTxt2);
            wifiRewardTxt2.free();
            wifiIcon2.free();
            return gfx;
        }

        static Gfx.Graphic CreateFullUnlockGfx() {
            Gfx.Text fullUnlockLabelTxt = new Gfx.Text("FULL UNLOCK",
                Gfx.FontMgr.RECKENER, REWARD_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            Gfx.Graphic noWifiIcon = UiButton.GetNoWifiGfx();
            Gfx.Graphic wifiIcon = UiButton.GetWifiGfx();
            Gfx.Text wifiRewardTxt = new Gfx.Text("$3.99",
                Gfx.FontMgr.RECKENER, COST_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);

            // The no-wifi and wifi icons share ICON_OFFSET, so they are drawn on top of each other
            // in the middle of the slot.
            fullUnlockLabelTxt.move(REWARD_OFFSET);
            noWifiIcon.move(ICON_OFFSET);
            wifiIcon.move(ICON_OFFSET);
            wifiRewardTxt.move(COST_OFFSET);
            Gfx.Graphic gfx = new Gfx.Graphic(fullUnlockLabelTxt, noWifiIcon, wifiIcon, wifiRewardTxt);
            fullUnlockLabelTxt.free();
            noWifiIcon.free();
            wifiIcon.free();
            return gfx;
        }

        /// <summary>
        /// Only raises the flag and plays the click; update does the fade-out and pops the state.
        /// </summary>
        void signalBack() {
            back_ = true;
            Sound.SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd(), 100);
        }

        protected override void enter() {
            // Activates the WIFI graphic and input groups and shows the WINDOWS viewport; exit
            // undoes all three, while pause undoes only the groups.
            Gfx.GraphicMgr.Instance.setGraphicGroup(Gfx.GraphicGroup.WIFI);
            Input.InputMgr.Instance.setInputActionListenerGroup(Input.InputGroup.WIFI);
            Scene.SceneMgr.Instance.showViewport(Scene.ViewportType.WINDOWS);
            Math.AABBox area = Scene.ViewportType.WINDOWS.getDims();
            ChipMgr.Instance.setBounds(area, Scene.SceneType.WORLD_MAP, null, true, 0.33f);
            ChipMgr.Instance.updateGraphics(20f);
            TransitionMgr.Instance.fadeIn();

            // Cleared on every entry so that a back press from an earlier visit cannot pop this
            // one at once.
            back_ = false;

            // The middle-left slot is not a button. It is a disabled-looking background with a
            // label showing the daily bonus count, plus a text object whose countdown update
            // rewrites every frame.
            Gfx.Graphic wifiIcon = UiButton.GetWifiGfx();
            Gfx.Text wifiRewardTxt = new Gfx.Text(
                GameMgr.GetDailyWifiCount().ToString(),
                Gfx.FontMgr.RECKENER, REWARD_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);

            wifiIcon.setScale(WIFI_REWARD_SCALE);
            wifiIcon.moveTo(REWARD_OFFSET + new UnityEngine.Vector2(-wifiRewardTxt.width_ * 0.5f - 3f, 0f));
            wifiRewardTxt.moveTo(REWARD_OFFSET + new UnityEngine.Vector2(wifiIcon.width_ * 0.5f + 1f, 1.5f));
            Gfx.Text nextBonusLabelTxt = new Gfx.Text("NEXT BONUS :",
                Gfx.FontMgr.RECKENER, 15, Base.SHIELD_GREEN, TextAlignment.Center);
            nextBonusLabelTxt.addGraphic(wifiRewardTxt);
            nextBonusLabelTxt.addGraphic(wifiIcon);
            Gfx.Text nextBonusTxt = new Gfx.Text("12:00:00",
                Gfx.FontMgr.RECKENER, COST_FONT_SIZE, Base.SHIELD_GREEN, TextAlignment.Center);
            nextBonusTxtObj_ = new Gfx.TextSceneObject(nextBonusTxt,
                Scene.SceneType.WINDOWS, Scene.ZGroup.OVERLAY, 0);
            Gfx.GraphicSceneObject nextBonusLabelObj = new Gfx.GraphicSceneObject(nextBonusLabelTxt,
                Scene.SceneType.WINDOWS, Scene.ZGroup.OVERLAY, 0);

            Gfx.VectorArt disabledBg = new Gfx.VectorArt(BUTTON_SIZE,
                Button.BORDER_COLOR_DISABLED, Button.BORDER_LINE_WIDTH, Button.BG_COLOR_DISABLED);
            Gfx.GraphicSceneObject bgObj = new Gfx.GraphicSceneObject(disabledBg,
                Scene.SceneType.WINDOWS, Scene.ZGroup.OVERLAY, 0);
            sceneObjs_.Add(bgObj);
            // add before buttons will lose their input focus
            Scene.SceneMgr.Instance.addSceneObject(bgObj);

            Scene.SceneMgr.Instance.addSceneObject(nextBonusLabelObj);
            Scene.SceneMgr.Instance.addSceneObject(nextBonusTxtObj_);

            // Local graphics are freed once they are wrapped in scene objects; the scene objects
            // themselves stay until exit.
            wifiIcon.free();
            wifiRewardTxt.free();
            nextBonusLabelTxt.free();
            nextBonusTxt.free();
            disabledBg.free();

            // All buttons carry the WIFI group flag, the same group that enter and resume
            // activate.
            Button watchAdBtn = new Button(BUTTON_SIZE, WATCH_AD_GFX,
                Scene.SceneType.WINDOWS, Scene.ZGroup.OVERLAY, 0, Input.InputGroup.WIFI.flag_, onWatchAdClick);
            Button smallPackBtn = new Button(BUTTON_SIZE, SMALL_PACK_GFX,
                Scene.SceneType.WINDOWS, Scene.ZGroup.OVERLAY, 0, Input.InputGroup.WIFI.flag_, onSmallWifiClick);
            Button fullUnlockBtn = new Button(BUTTON_SIZE, FULL_UNLOCK_GFX,
                Scene.SceneType.WINDOWS, Scene.ZGroup.OVERLAY, 0, Input.InputGroup.WIFI.flag_, onFullUnlockClick);
            btns_.Add(watchAdBtn);
            btns_.Add(smallPackBtn);
            btns_.Add(fullUnlockBtn);
            Button backBtn = UiButton.CreateBackBtn(Scene.SceneType.WINDOWS, Scene.ZGroup.OVERLAY, 0, Input.InputGroup.WIFI.flag_, signalBack);
            btns_.Add(backBtn);
            // Inset by BORDER from the area's l_ and b_ edges, with half the button size added so
            // that its edge, rather than its center, sits at the inset.
            backBtn.moveTo(new Vector2(area.l_ + WindowUtil.BORDER + backBtn.width_ * 0.5f, area.b_ - WindowUtil.BORDER - backBtn.height_ * 0.5f));
            sceneObjs_.Add(nextBonusLabelObj);
            // Slots sit at -1.5, -0.5, +0.5 and +1.5 steps of (button width + SPACER) from the
            // center. For example, with width 90 and a SPACER of 10, the x offsets are -150, -50,
            // 50 and 150.
            watchAdBtn.moveTo(area.center_ - new Vector2(BUTTON_SIZE.width_ * 1.5f + WindowUtil.SPACER * 1.5f, 0f));
            nextBonusLabelObj.moveTo(area.center_ - new Vector2(BUTTON_SIZE.width_ * 0.5f + WindowUtil.SPACER * 0.5f, -2.5f) + ICON_OFFSET);
            nextBonusTxtObj_.moveTo(area.center_ - new Vector2(BUTTON_SIZE.width_ * 0.5f + WindowUtil.SPACER * 0.5f, 0f) + COST_OFFSET);
            bgObj.moveTo(area.center_ - new Vector2(BUTTON_SIZE.width_ * 0.5f + WindowUtil.SPACER * 0.5f, 0f));

            smallPackBtn.moveTo(area.center_ + new Vector2(BUTTON_SIZE.width_ * 0.5f + WindowUtil.SPACER * 0.5f, 0f));
            fullUnlockBtn.moveTo(area.center_ + new Vector2(BUTTON_SIZE.width_ * 1.5f + WindowUtil.SPACER * 1.5f, 0f));
        }

        void onWatchAdClick() {
            // AdState pops itself before calling onAdRewardFinished, so this state is back on top
            // by the time the reward is paid.
            AdState.Instance.setAdInfo(GameUtil.AdType.REWARD, onAdRewardFinished);
            Glitch.Engine.Instance.pushState(AdState.Instance);
        }

        void onAdRewardFinished(GameUtil.AdResult result) {
            // Only an ad watched to its end pays the reward.
            if (result == GameUtil.AdResult.SUCCESS) {
                PlayerStats.Instance.addWifi(GameMgr.GetAdRewardWifiCount());
            }
        }

        void onSmallWifiClick() {
            // The purchase result comes back through the callback; an unpaid result changes
            // nothing.
            StoreStandIn.StoreService.Instance.buy(StoreStandIn.Product.SMALL_WIFI_PACK, onSmallWifiBought);
        }

        void onSmallWifiBought(bool paid) {
            if (paid) {
                PlayerStats.Instance.addWifi(GameMgr.GetSmallWifiPackCount());
            }
        }

        void onFullUnlockClick() {
            StoreStandIn.StoreService.Instance.buy(StoreStandIn.Product.FULL_UNLOCK, onFullUnlockBought);
        }

        void onFullUnlockBought(bool paid) {
            // Once paid, ads are off for good: maps cost no wifi and no ad break is shown.
            if (paid) {
                GameUtil.AdMgr.Instance.setAdSupported(false);
            }
        }

        protected override void exit() {
            // Buttons and the bonus panel objects are freed here; nextBonusTxtObj_ was never put
            // in sceneObjs_, so it needs its own free.
            Util.ListUtil.ClearAndFree(btns_);
            Util.ListUtil.ClearAndFree(sceneObjs_);
            nextBonusTxtObj_.free();
            Gfx.GraphicMgr.Instance.setGraphicGroup(null);
            Input.InputMgr.Instance.setInputActionListenerGroup(null);
            Scene.SceneMgr.Instance.hideViewport(Scene.ViewportType.WINDOWS);
        }

        /// <summary>
        /// The ad and save managers are also updated here, so they keep advancing while this window
        /// is open.
        /// </summary>
        public override void update(float elapsedTime) {
            Sound.SoundMgr.Instance.update(elapsedTime);
            Input.InputMgr.Instance.update(elapsedTime);
            Gfx.GraphicMgr.Instance.update(elapsedTime);

            GameUtil.AdMgr.Instance.update(elapsedTime);

            System.DateTime lastWifiRefillTime = PlayerStats.Instance.getTimeSinceLastWifi();
            // The hour count is a whole number, so 24 pays nothing yet and 25 pays.
            long lastWifiRefillHours = Util.TimeUtil.GetHoursSince(lastWifiRefillTime);
            // After more than 24 hours the daily wifi is paid and the refill time is reset, so the
            // countdown starts over.
            if (lastWifiRefillHours > 24) {
                PlayerStats.Instance.resetTimeSinceLastWifi();
                PlayerStats.Instance.addWifi(GameMgr.GetDailyWifiCount());
                lastWifiRefillTime = PlayerStats.Instance.getTimeSinceLastWifi();
            }
            // The remaining time is DAY minus the seconds since the refill; for example, three
            // hours after the refill the text shows DAY less 10800 seconds.
            nextBonusTxtObj_.setText(
                Util.TimeUtil.toHHMMSS((long)Util.TimeUtil.DAY - Util.TimeUtil.GetSecondsSince(lastWifiRefillTime)));

            // The first pass starts the fade-out, and the state pops only on a later update once
            // the fade has finished. back_ is cleared first so the pop happens once.
            if (back_) {
                if (TransitionMgr.Instance.isFadedOut()) {
                    back_ = false;
                    Glitch.Engine.Instance.popState();
                } else {
                    TransitionMgr.Instance.fadeOut();
                }
            }
            GameUtil.SaveMgr.Instance.update(elapsedTime);
            TransitionMgr.Instance.update(elapsedTime);
        }

        public override void updateGraphics(float elapsedTime) {
            Scene.SceneMgr.Instance.updateGraphics(elapsedTime);
            ChipMgr.Instance.updateGraphics(elapsedTime);
        }

        /// <summary>
        /// Restores the groups cleared by pause and fades back in.
        /// </summary>
        protected override void resume() {
            Gfx.GraphicMgr.Instance.setGraphicGroup(Gfx.GraphicGroup.WIFI);
            Input.InputMgr.Instance.setInputActionListenerGroup(Input.InputGroup.WIFI);
            TransitionMgr.Instance.fadeIn();
        }

        /// <summary>
        /// Only the groups are cleared; the viewport and scene objects stay until exit.
        /// </summary>
        protected override void pause() {
            Gfx.GraphicMgr.Instance.setGraphicGroup(null);
            Input.InputMgr.Instance.setInputActionListenerGroup(null);
        }
    }
}
