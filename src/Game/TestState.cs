/*
 * Runs the gameplay screen for test maps, the state ResearchState switches to for MapType.TEST.
 * enter sets the GAMEPLAY groups and viewports, fades in and registers only a BACK listener.
 * update polls flags in the order console, pause, main menu, restart. Pausing pushes OptionsState
 * with MenuState as its menu target and signalRestart as its restart hook.
 */
using UnityEngine;
using Glitch;
using Gfx;
using Scene;
using Input;
using Util;
using GameUtil;
using Sound;
using Ragdoll;

namespace Game
{
    public class TestState : EngineState
    {
        /// <summary>
        /// Class members.
        /// </summary>
        public static readonly TestState Instance = new TestState();

        /// <summary>
        /// Attributes
        /// </summary>
        private bool toggleConsole_;
        private bool pause_;
        private bool restart_;
        private bool mainMenu_;
        /// <summary>
        /// Music to stop when leaving for the menu; null means there is nothing to stop.
        /// </summary>
        private SoundId musicId_;

        private TestState()
        {
            // Intentionally left empty.
        }

        protected override void enter()
        {
            GraphicMgr.Instance.setGraphicGroup(GraphicGroup.GAMEPLAY);
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.GAMEPLAY);
            SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
            SceneMgr.Instance.showViewport(ViewportType.COMBAT_AREA);

            TransitionMgr.Instance.fadeIn();

            // Registered for the GAMEPLAY group; exit removes it with the same arguments.
            InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalPause);
        }

        public void signalPause()
        {
            pause_ = true;
        }

        /// <summary>
        /// Listener form of signalPause for the BACK key; the parameterless overload holds the flag
        /// logic.
        /// </summary>
        public bool signalPause(InputAction inputAction, InputState inputState)
        {
            signalPause();
            return false;
        }

        public void signalRestart()
        {
            restart_ = true;
        }

        /// <summary>
        /// Sets the flag that makes update fade out and then switch to MenuState.
        /// </summary>
        public void signalMenu()
        {
            mainMenu_ = true;
        }

        protected override void exit()
        {
            // Only the reference is dropped here; the music itself is stopped in update's
            // main-menu branch.
            if (musicId_ != null)
            {
                musicId_ = null;
            }
            GraphicMgr.Instance.setGraphicGroup(null);
            InputMgr.Instance.setInputActionListenerGroup(null);
            SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);
            SceneMgr.Instance.hideViewport(ViewportType.COMBAT_AREA);

            InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalPause);
        }

        public override void update(float elapsedTime)
        {
            SoundMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);

            GraphicMgr.Instance.update(elapsedTime);
            AchievementMgr.Instance.update(elapsedTime);

            SteamWrapper.Instance.update(elapsedTime);
            SaveMgr.Instance.update(elapsedTime);

            if (toggleConsole_)
            {
                toggleConsole_ = false;

                Engine.Instance.pushState(ConsoleState.Instance);
            }
            else if (pause_)
            {
                // Cleared before the push, so coming back from OptionsState does not reopen it.
                pause_ = false;

                OptionsState.Instance.setMenuState(MenuState.Instance);
                OptionsState.Instance.setOnRestart(signalRestart);
                Engine.Instance.pushState(OptionsState.Instance);
            }
            else if (mainMenu_)
            {
                if (TransitionMgr.Instance.isFadedOut())
                {
                    mainMenu_ = false;
                    Engine.Instance.setState(MenuState.Instance);
                }
                else
                {
                    // The music stops on the first fade-out frame and musicId_ is nulled, so later
                    // frames of the same fade skip the stop call.
                    TransitionMgr.Instance.fadeOut();
                    if (musicId_ != null)
                    {
                        SoundMgr.Instance.stopMusic(musicId_);
                        musicId_ = null;
                    }
                }
            }
            else if (restart_)
            {
                // Reached after OptionsState sets restart_ through its hook and pops: the screen
                // fades in again and GameMgr restarts the game.
                TransitionMgr.Instance.fadeIn();
                restart_ = false;
                GameMgr.Instance.restartGame();
            }

            // Advanced last, so fades requested above start in this frame.
            TransitionMgr.Instance.update(elapsedTime);
        }

        public override void updateGraphics(float elapsedTime)
        {
            ChipMgr.Instance.updateGraphics(elapsedTime);
            RagdollMgr.Instance.updateGraphics(elapsedTime);
            SceneMgr.Instance.updateGraphics(elapsedTime);
        }

        protected override void resume()
        {
            // Back from console or options: the gameplay groups are restored and the screen fades
            // in.
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.GAMEPLAY);
            GraphicMgr.Instance.setGraphicGroup(GraphicGroup.GAMEPLAY);
            TransitionMgr.Instance.fadeIn();
        }

        protected override void pause()
        {
            InputMgr.Instance.setInputActionListenerGroup(null);
            GraphicMgr.Instance.setGraphicGroup(null);
        }
    }
}
