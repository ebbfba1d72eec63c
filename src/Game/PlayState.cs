/*
 * Drives a regular campaign map. enter starts a game on the map given by setTargetMap and keeps
 * WorldMapState pointed at the same map. Input listeners, GameMgr and other states only set flags.
 * update acts on at most one of them per frame, in the order overlay, console, options, world map,
 * next map, while restart is handled before the managers run. exit ends the game and removes the
 * listeners added in enter.
 */
using UnityEngine;

using Glitch;
using Util;
using GameUtil;
using Scene;
using Input;
using Gfx;
using Sound;
using Ragdoll;

namespace Game
{
    public class PlayState : EngineState
    {
        public static readonly PlayState Instance = new PlayState();

        /// <summary>
        /// Private attributes.
        /// </summary>
        private bool toggleConsole_;
        private bool options_;
        private bool restart_;
        private bool worldMap_;
        private bool nextMap_;
        /// <summary>
        /// The map being played. The next map is looked up from it, and it is replaced in place
        /// when a next map starts without a research step.
        /// </summary>
        private MapData targetMapRef_;

        private PlayState()
        {
        }

        /// <summary>
        /// Must be called before the state is entered, since enter starts the game on this map;
        /// ResearchState does so before switching here.
        /// </summary>
        internal void setTargetMap(MapData mapDataRef)
        {
            targetMapRef_ = mapDataRef;
        }

        protected override void enter()
        {
            DebugDrawer.Instance.clear();

            GraphicMgr.Instance.setGraphicGroup(GraphicGroup.GAMEPLAY);
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.GAMEPLAY);
            SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
            SceneMgr.Instance.showViewport(ViewportType.COMBAT_AREA);

            GameMusicPlayer.Instance.playGameMusic();

            // Passing signalOptions lets the game itself open the options screen, just as the BACK
            // key does.
            GameMgr.Instance.startNewGame(targetMapRef_, signalOptions);
            WorldMapState.Instance.setTargetMap(targetMapRef_);

            TransitionMgr.Instance.fadeIn();

            // Both listeners belong to the GAMEPLAY group only; exit removes them with identical
            // arguments.
            InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalOptions);
            InputMgr.Instance.addInputActionListener(InputAction.TILDE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCycleConsole);
        }

        private bool onCycleConsole(InputAction action, InputState state)
        {
            toggleConsole_ = true;
            return true;
        }

        public void signalOptions()
        {
            signalOptions(null, null);
        }

        /// <summary>
        /// Listener form used for the BACK key; the parameterless overload forwards here with
        /// nulls.
        /// </summary>
        public bool signalOptions(InputAction inputAction, InputState inputState)
        {
            options_ = true;
            return false;
        }

        public void signalRestart()
        {
            restart_ = true;
        }

        public void signalWorldMap(bool won)
        {
            worldMap_ = true;

            // Example: winning map A when a next map B exists sets the world map's target to B.
            // Losing, or winning the last map, leaves the target at A.
            if (won && WorldMapState.Instance.hasNextMap(targetMapRef_))
            {
                MapData nextMap = WorldMapState.Instance.getNextMapRef(targetMapRef_);
                WorldMapState.Instance.setTargetMap(nextMap);
            }
        }

        public void signalNextMap()
        {
            nextMap_ = true;
        }

        protected override void exit()
        {
            GameMgr.Instance.endGame();
            GraphicMgr.Instance.setGraphicGroup(null);
            InputMgr.Instance.setInputActionListenerGroup(null);
            SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);
            SceneMgr.Instance.hideViewport(ViewportType.COMBAT_AREA);

            InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, signalOptions);
            InputMgr.Instance.removeInputActionListener(InputAction.TILDE, InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCycleConsole);
        }

        public override void update(float elapsedTime)
        {
            // Handled before the managers update. OptionsState sets restart_ through its onRestart
            // hook, fades out and pops, and resume fades in. This branch then requests the fade-in
            // again, restarts the music and restarts the game.
            if (restart_)
            {
                TransitionMgr.Instance.fadeIn();
                restart_ = false;
                GameMusicPlayer.Instance.playGameMusic();
                GameMgr.Instance.restartGame();
            }

            SoundMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);
            GameMgr.Instance.update(elapsedTime);
            GraphicMgr.Instance.update(elapsedTime);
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
            else if (options_)
            {
                options_ = false;

                // WorldMapState becomes the options screen's "to menu" target, and signalRestart
                // becomes its restart hook.
                OptionsState.Instance.setMenuState(WorldMapState.Instance);
                OptionsState.Instance.setOnRestart(signalRestart);
                Engine.Instance.pushState(OptionsState.Instance);
            }
            else if (worldMap_)
            {
                // Fade pattern: early frames only request fadeOut and keep the flag set. Once
                // fully faded out, the flag is cleared and the state switched.
                if (TransitionMgr.Instance.isFadedOut())
                {
                    worldMap_ = false;
                    Engine.Instance.setState(WorldMapState.Instance);
                }
                else
                {
                    TransitionMgr.Instance.fadeOut();
                }
            }
            else if (nextMap_)
            {
                // The next map is looked up from the current target on each frame this flag stays
                // set.
                MapData mapDataRef = WorldMapState.Instance.getNextMapRef(targetMapRef_);
                // A map that allows tower choice goes through ResearchState, pushed at once
                // without a fade; its start button later sets PlayState on that map.
                if (mapDataRef.canChooseTowers())
                {
                    nextMap_ = false;

                    ResearchState.Instance.setTargetMap(mapDataRef);
                    Engine.Instance.pushState(ResearchState.Instance);
                }
                else
                {
                    if (TransitionMgr.Instance.isFadedOut())
                    {
                        nextMap_ = false;

                        // Without tower choice, this same instance starts the next map itself: the
                        // target, the game and the world-map target all switch, then the screen
                        // fades back in.
                        setTargetMap(mapDataRef);

                        GameMgr.Instance.startNewGame(mapDataRef, signalOptions);
                        WorldMapState.Instance.setTargetMap(mapDataRef);
                        TransitionMgr.Instance.fadeIn();
                    }
                    else
                    {
                        TransitionMgr.Instance.fadeOut();
                    }
                }
            }

            // Advanced last, so fades requested above begin in this frame.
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
            // Back from console, options, overlay or research: the gameplay groups are restored
            // and the screen fades in.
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
