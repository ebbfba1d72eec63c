/*
 * Runs the pause and options screen pushed over a gameplay state. enter builds an OptionsWindow
 * whose buttons call the signal methods, and each of those only sets one flag and plays the click
 * sound. update polls the flags once per frame in a fixed priority, so window callbacks never
 * change state themselves. Leaving actions go through fadeOutAndChangeState, which fades out over
 * several frames and then runs the matching do-handler, behind a commercial or directly; resume
 * instead closes the window and pops. The pushing state must call setMenuState and setOnRestart
 * before the push.
 */
using System;
using UnityEngine;
using Glitch;
using Gfx;
using Scene;
using Input;
using Util;
using GameUtil;
using Sound;

namespace Game
{
    public class OptionsState : EngineState
    {
        /// <summary>
        /// Class members
        /// </summary>
        public static readonly OptionsState Instance = new OptionsState();

        /// <summary>
        /// Attributes
        /// </summary>
        private OptionsWindow pauseWindow_;
        /// <summary>
        /// Set by the resume button and cleared only once the window reports it has finished
        /// updating and the state pops.
        /// </summary>
        private bool resume_;
        /// <summary>
        /// Set by signalToMenu; after the fade-out, doBackToMenu switches to menuState_.
        /// </summary>
        private bool backToMenu_;
        /// <summary>
        /// Set by signalRestart; update checks it before every other leaving flag, right after the
        /// overlay check.
        /// </summary>
        private bool restart_;
        /// <summary>
        /// Reset in enter, like resume_, backToMenu_ and restart_; the action handlers also clear
        /// it once they run.
        /// </summary>
        private bool backToMainMenu_;
        /// <summary>
        /// Also reset in enter; doChangeTech clears it when the change happens.
        /// </summary>
        private bool changeTech_;

        /// <summary>
        /// Target of the "to menu" button, given by the pushing state: PlayState passes
        /// WorldMapState, while SurvivalState and TestState pass MenuState.
        /// </summary>
        private EngineState menuState_;
        /// <summary>
        /// Hook into the pushing state's restart flag. signalRestart invokes it directly, so it
        /// must be set before the window can call signalRestart.
        /// </summary>
        private Action onRestart_;

        private OptionsState()
        { 
            // Intentionally left empty.
        }

        internal void setMenuState(EngineState menuState)
        {
            menuState_ = menuState;
        }

        internal void setOnRestart(Action onRestart)
        {
            onRestart_ = onRestart;
        }

        private void signalResume()
        {
            resume_ = true;

            Sound.SoundObj sound = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sound, ChannelPriority.MIN);
        }

        private void signalToMenu()
        {
            signalToMenu(null, null);
        }

        /// <summary>
        /// The parameterless overload forwards here with nulls; the arguments are ignored.
        /// </summary>
        private void signalToMenu(InputAction inputAction, InputState inputState)
        {
            backToMenu_ = true;

            Sound.SoundObj sound = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sound, ChannelPriority.MIN);
        }

        /// <summary>
        /// Sets the pushing state's restart flag through onRestart_ as well as the local one. After
        /// this state fades out and pops in doRestart, that state's update performs the actual
        /// restart.
        /// </summary>
        private void signalRestart()
        {
            restart_ = true;
            onRestart_();

            Sound.SoundObj sound = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sound, ChannelPriority.MIN);
        }

        private void signalMainMenu()
        {
            backToMainMenu_ = true;

            Sound.SoundObj sound = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sound, ChannelPriority.MIN);
        }

        private void signalChangeTech()
        {
            changeTech_ = true;

            Sound.SoundObj sound = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sound, ChannelPriority.MIN);
        }

        protected override void enter()
        {
            // The PAUSE groups mean only this window's graphics draw and only its listeners
            // receive input while the game underneath is paused.
            GraphicMgr.Instance.setGraphicGroup(GraphicGroup.PAUSE);
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.PAUSE);

            // Pause window should depend on what type of map we're on.
            MapId mapId = GameMgr.Instance.getGameMap().getMapId();
            if (mapId.isTutorial())
            {
                // Tutorial maps get no change-tech button, since null is passed in that slot.
                pauseWindow_ = new OptionsWindow(signalResume, signalRestart, null, signalToMenu, signalMainMenu);
            }
            else if (mapId.isSurvival())
            {
                // Survival maps get no main-menu button; any other non-tutorial map gets all five
                // actions.
                pauseWindow_ = new OptionsWindow(signalResume, signalRestart, signalChangeTech, signalToMenu, null);
            }
            else
            {
                pauseWindow_ = new OptionsWindow(signalResume, signalRestart, signalChangeTech, signalToMenu, signalMainMenu);
            }

            SceneMgr.Instance.showViewport(ViewportType.WINDOWS);

            // The singleton keeps its flags from the last time it was shown, so they are reset on
            // every entry.
            resume_ = false;
            backToMenu_ = false;
            restart_ = false;
            backToMainMenu_ = false;
            changeTech_ = false;
        }

        protected override void exit()
        {
            // Undoes enter: clears both groups, hides the windows viewport and frees the window
            // built there.
            GraphicMgr.Instance.setGraphicGroup(null);
            InputMgr.Instance.setInputActionListenerGroup(null);
            SceneMgr.Instance.hideViewport(ViewportType.WINDOWS);

            pauseWindow_.free();
        }

        /// <summary>
        /// Runs only once the screen is faded out, after a commercial if one was shown. Popping
        /// returns to the gameplay state, whose restart flag onRestart_ has already set.
        /// </summary>
        private void doRestart(AdResult result)
        {
            restart_ = false;
            Engine.Instance.popState();
        }

        private void doBackToMenu(AdResult result)
        {
            backToMenu_ = false;
            Engine.Instance.setState(menuState_);
        }

        /// <summary>
        /// Unlike doBackToMenu, this always goes to MenuState, whichever state pushed the options
        /// screen.
        /// </summary>
        private void doBackToMainMenu(AdResult result)
        {
            backToMainMenu_ = false;
            Engine.Instance.setState(MenuState.Instance);
        }

        /// <summary>
        /// Hands the current map to ResearchState so towers can be chosen again for it, then
        /// switches to that state with setState.
        /// </summary>
        private void doChangeTech(AdResult result)
        {
            changeTech_ = false;

            ResearchState.Instance.setTargetMap(GameMgr.Instance.getCurrentMapData());
            Engine.Instance.setState(ResearchState.Instance);
        }

        public override void update(float elapsedTime)
        {
            pauseWindow_.update(elapsedTime);
            // doneUpdating is read right after the window's own update and before the managers
            // run, so the resume branch acts on this frame's window result.
            bool isDoneUpdating = pauseWindow_.doneUpdating();

            SoundMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);
            GraphicMgr.Instance.update(elapsedTime);
            AdMgr.Instance.update(elapsedTime);
            SaveMgr.Instance.update(elapsedTime);

            // While the overlay is active a SteamOverlayState is pushed and every flag waits.
            // Otherwise the else-if chain handles only the first set flag, so restart wins over
            // menu, main menu and change tech.
            if (SteamWrapper.Instance.isOverlayActive())
            {
                Engine.Instance.pushState(SteamOverlayState.Instance);
            }
            else if (restart_)
            {
                fadeOutAndChangeState(doRestart);
            }
            else if (backToMenu_)
            {
                fadeOutAndChangeState(doBackToMenu);
            }
            else if (backToMainMenu_)
            {
                fadeOutAndChangeState(doBackToMainMenu);
            }
            else if (changeTech_)
            {
                fadeOutAndChangeState(doChangeTech);
            }
            else if (resume_)
            {
                // On the first frame the window is told to close; resume_ stays set on later
                // frames until doneUpdating is true, and then the state pops without a fade.
                if (isDoneUpdating)
                {
                    resume_ = false;

                    Engine.Instance.popState();
                }
                else
                {
                    pauseWindow_.close();
                }
            }

            // Advanced last, so a fadeOut requested above starts progressing in this same frame.
            TransitionMgr.Instance.update(elapsedTime);
        }

        private void fadeOutAndChangeState(Action<AdResult> onStateChange)
        {
            // This is called every frame while a leaving flag is set. Frames before isFadedOut is
            // true only request the fade. After that the handler runs, either pushed behind
            // AdState or called directly with a null AdResult, and it clears its own flag.
            if (TransitionMgr.Instance.isFadedOut())
            {
                if (AdMgr.Instance.shouldShowCommercialBreak())
                {
                    AdState.Instance.setAdInfo(AdType.COMMERCIAL, onStateChange);
                    Engine.Instance.pushState(AdState.Instance);
                }
                else
                {
                    onStateChange(null);
                }
            }
            else
            {
                TransitionMgr.Instance.fadeOut();
            }
        }

        public override void updateGraphics(float elapsedTime)
        {
            SceneMgr.Instance.updateGraphics(elapsedTime);
        }

        /// <summary>
        /// Back from a pushed overlay or ad state: the PAUSE groups are restored and the screen
        /// fades back in.
        /// </summary>
        protected override void resume()
        {
           GraphicMgr.Instance.setGraphicGroup(GraphicGroup.PAUSE);
           InputMgr.Instance.setInputActionListenerGroup(InputGroup.PAUSE);
            TransitionMgr.Instance.fadeIn();
        }

        protected override void pause()
        {
            GraphicMgr.Instance.setGraphicGroup(null);
            InputMgr.Instance.setInputActionListenerGroup(null);
        }
    }
}
