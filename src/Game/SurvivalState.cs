/*
 * Runs the survival game. enter starts a game on the map from WorldMap.GetSurvivalMap, plays
 * survival music and registers BACK and TILDE listeners for the GAMEPLAY group. Listeners and
 * callbacks only set flags, and update acts on at most one per frame in the order overlay,
 * console, pause, main menu, restart. Pausing pushes OptionsState with MenuState as its menu
 * target and signalRestart as its restart hook.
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
    public class SurvivalState : EngineState
    {
        /// <summary>
        /// Class members.
        /// </summary>
        public static readonly SurvivalState Instance = new SurvivalState();

        /// <summary>
        /// Attributes
        /// </summary>
        private bool toggleConsole_;
        private bool pause_;
        private bool restart_;
        private bool mainMenu_;

        private SurvivalState()
        {
            // Intentionally left empty.
        }

        protected override void enter()
        {
            GraphicMgr.Instance.setGraphicGroup(GraphicGroup.GAMEPLAY);
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.GAMEPLAY);
            SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
            SceneMgr.Instance.showViewport(ViewportType.COMBAT_AREA);

            MapData mapRef = WorldMap.GetSurvivalMap();
            // signalPause lets the game itself open the pause screen, just as the BACK key does.
            GameMgr.Instance.startNewGame(mapRef, signalPause);

            GameMusicPlayer.Instance.playSurvivalMusic();

            TransitionMgr.Instance.fadeIn();

            // Both listeners belong to the GAMEPLAY group; exit removes them with the same
            // arguments.
            InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalPause);
            InputMgr.Instance.addInputActionListener(InputAction.TILDE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCycleConsole);
        }

        private bool onCycleConsole(InputAction action, InputState state)
        {
            toggleConsole_ = true;
            return true;
        }

        public void signalPause()
        {
            pause_ = true;
        }

        /// <summary>
        /// Listener form of signalPause, used for the BACK key.
        /// </summary>
        public bool signalPause(InputAction inputAction, InputState inputState)
        {
            signalPause();
            return false;
        }

        /// <summary>
        /// Handed to OptionsState as its restart hook; update acts on the flag once this state is
        /// running again.
        /// </summary>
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
            // The game is ended before the groups and viewports are cleared, undoing enter in
            // roughly reverse order.
            GameMgr.Instance.endGame();
            GraphicMgr.Instance.setGraphicGroup(null);
            InputMgr.Instance.setInputActionListenerGroup(null);
            SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);
            SceneMgr.Instance.hideViewport(ViewportType.COMBAT_AREA);

            InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalPause);
            InputMgr.Instance.removeInputActionListener(InputAction.TILDE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCycleConsole);
        }

        public override void update(float elapsedTime)
        {
            SoundMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);
            GameMgr.Instance.update(elapsedTime);
            GraphicMgr.Instance.update(elapsedTime);
            GameMusicPlayer.Instance.update(elapsedTime);
            AdMgr.Instance.update(elapsedTime);
            AchievementMgr.Instance.update(elapsedTime);
            SteamWrapper.Instance.update(elapsedTime);
            SaveMgr.Instance.update(elapsedTime);

            if (SteamWrapper.Instance.isOverlayActive())
            {
                Engine.Instance.pushState(SteamOverlayState.Instance);
            }
            else if (toggleConsole_)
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
                // Fade pattern: early frames only request fadeOut, and the switch to MenuState
                // happens once the screen is fully faded out.
                if (TransitionMgr.Instance.isFadedOut())
                {
                    mainMenu_ = false;
                    Engine.Instance.setState(MenuState.Instance);
                }
                else
                {
                    TransitionMgr.Instance.fadeOut();
                }
            }
            else if (restart_)
            {
                // OptionsState sets restart_ through its hook, fades out and pops, so this branch
                // requests a fade-in and restarts the game. Because it comes last in the chain, a
                // pending console, pause or menu flag is handled first.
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
            GameMgr.Instance.updateGraphics(elapsedTime);
            SceneMgr.Instance.updateGraphics(elapsedTime);
        }

        protected override void resume()
        {
            // Back from console, options or overlay: the gameplay groups are restored and the
            // screen fades in.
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
