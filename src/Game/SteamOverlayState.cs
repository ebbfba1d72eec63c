/*
 * Placeholder state pushed by the other states here while SteamWrapper reports its overlay active.
 * It gives input the NO_GROUP listener group so no game action fires, and it pops itself on the
 * first update after the overlay closes.
 */
using Glitch;
using Input;
using Util;
using UnityEngine;

namespace Game
{
    public class SteamOverlayState : EngineState
    {
        public static readonly SteamOverlayState Instance = new SteamOverlayState();

        private SteamOverlayState()
        { }

        protected override void enter()
        {
            // We don't want input while overlay is active.
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.NO_GROUP);
        }

        protected override void exit()
        {
            InputMgr.Instance.setInputActionListenerGroup(null);
        }

        public override void update(float elapsedTime)
        {
            // Only the overlay flag is polled; no managers are updated while this state runs.
            if (!SteamWrapper.Instance.isOverlayActive())
            {
                Engine.Instance.popState();
            }
        }

        public override void updateGraphics(float elapsedTime)
        {
        }

        protected override void resume()
        {
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.NO_GROUP);
        }

        protected override void pause()
        {
            InputMgr.Instance.setInputActionListenerGroup(null);
        }
    }
}
