/*
 * A singleton engine state that shows one ad. Callers set the ad type and an optional result
 * callback, then push the state, and entering it asks the ad manager to show that ad with
 * onAdFinished as its completion handler.
 */
using Glitch;

namespace Game {

    public class AdState : EngineState {

        public static readonly AdState Instance = new AdState();

        GameUtil.AdType type_;
        System.Action<GameUtil.AdResult> rewardCallback_;

        private AdState() {
        }

        public void setAdInfo(GameUtil.AdType type) {
            setAdInfo(type, null);
        }

        public void setAdInfo(GameUtil.AdType type, System.Action<GameUtil.AdResult> rewardCallback) {
            type_ = type;
            rewardCallback_ = rewardCallback;
        }

        protected override void enter() {
            GameUtil.AdMgr.Instance.showAd(
                type_,
                onAdFinished);
        }

        void onAdFinished(GameUtil.AdResult result) {
            // Pops itself before invoking the callback, so the callback runs with the previous
            // state on top, and then clears the callback so it fires only once per setAdInfo.
            Engine.Instance.popState();
            if (rewardCallback_ != null) {
                rewardCallback_(result);
                rewardCallback_ = null;
            }
        }

        protected override void exit() {
            type_ = null;
        }

        public override void update(float elapsedTime) {
          GameUtil.AdMgr.Instance.update(elapsedTime);

		  GameUtil.SaveMgr.Instance.update(elapsedTime);
        }

        public override void updateGraphics(float elapsedTime) {
        }
    }
}
