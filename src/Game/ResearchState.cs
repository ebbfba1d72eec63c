/*
 * Shows the tower research screen and routes the player onward based on the map given with
 * setTargetMap. With a target map the window offers start and back; without one it offers only
 * back, and back then pops to the state that pushed this one. Button callbacks only set flags.
 * update acts on a flag once a fade-out has finished, choosing the next state from the map's type.
 */
using Glitch;
using Scene;
using Gfx;
using Input;
using Util;
using GameUtil;
using Sound;

namespace Game
{
    public class ResearchState : EngineState
	{
        public static ResearchState Instance = new ResearchState();

        private NewResearchWindow researchWindow_;
        private bool back_;
        private bool start_;
        /// <summary>
        /// Not cleared on exit, so the last value set stays until setTargetMap is called again.
        /// Null selects the back-only window and makes back pop.
        /// </summary>
        private MapData targetMapRef_;

		private ResearchState()
        {
        }

        internal void setTargetMap(MapData mapDataRef)
        {
            targetMapRef_ = mapDataRef;
        }

        private void signalBack()
        {
            back_ = true;

            Sound.SoundObj sound = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sound, ChannelPriority.MIN);
        }

        private void signalStart()
        {
            start_ = true;

            Sound.SoundObj sound = GameMgr.GetButtonClickSnd();
            Sound.SoundMgr.Instance.playSound(sound, ChannelPriority.MIN);
        }

        protected override void enter()
        {
            GraphicMgr.Instance.setGraphicGroup(GraphicGroup.RESEARCH);
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.RESEARCH);
            SceneMgr.Instance.showViewport(ViewportType.WINDOWS);

            if (targetMapRef_ != null)
            {
                // Start is offered only when there is a map, so start_ can only become true while
                // targetMapRef_ is non-null.
                researchWindow_ = new NewResearchWindow(() => signalBack(), () => signalStart());
            }
            else
            {
                researchWindow_ = new NewResearchWindow(() => signalBack());
            }

            TransitionMgr.Instance.fadeIn();

            // Flags are reset on each entry because the singleton keeps them from earlier visits.
            back_ = false;
            start_ = false;

            PlayerStats.Instance.updateLastSeenResearchTrophies();
        }

        protected override void exit()
        {
            GraphicMgr.Instance.setGraphicGroup(null);
            InputMgr.Instance.setInputActionListenerGroup(null);
            SceneMgr.Instance.hideViewport(ViewportType.WINDOWS);

            researchWindow_.free();
        }

        public override void update(float elapsedTime)
        {
            researchWindow_.update(elapsedTime);

            SoundMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);
            GraphicMgr.Instance.update(elapsedTime);
            AchievementMgr.Instance.update(elapsedTime);
            AdMgr.Instance.update(elapsedTime);
            AchievementMgr.Instance.update(elapsedTime);
            SteamWrapper.Instance.update(elapsedTime);
            SaveMgr.Instance.update(elapsedTime);

            if (SteamWrapper.Instance.isOverlayActive())
            {
                Engine.Instance.pushState(SteamOverlayState.Instance);
            }
            else if (start_)
            {
                if (TransitionMgr.Instance.isFadedOut())
                {
                    start_ = false;

                    // Survival and test maps switch to their own states without passing the map
                    // on; any other type goes to PlayState, which is given this map first.
                    if (targetMapRef_.getMapType() == MapType.SURVIVAL)
                    {
                        Engine.Instance.setState(SurvivalState.Instance);
                    }
                    else if (targetMapRef_.getMapType() == MapType.TEST)
                    {
                        Engine.Instance.setState(TestState.Instance);
                    }
                    else
                    {
                        PlayState.Instance.setTargetMap(targetMapRef_);
                        Engine.Instance.setState(PlayState.Instance);
                    }
                }
                else
                {
                    TransitionMgr.Instance.fadeOut();
                }
            }
            else if (back_)
            {
                if (TransitionMgr.Instance.isFadedOut())
                {
                    back_ = false;

                    // Example: back from a survival map goes to MenuState and from any other map
                    // to WorldMapState. With no map, the state was pushed over another one, so
                    // popping returns there.
                    if (targetMapRef_ != null)
                    {
                        MapType mapType = targetMapRef_.getMapType();
                        if (mapType == MapType.SURVIVAL)
                        {
                            Engine.Instance.setState(MenuState.Instance);
                        }
                        else
                        {
                            Engine.Instance.setState(WorldMapState.Instance);
                        }
                    }
                    else
                    {
                        Engine.Instance.popState();
                    }
                }
                else
                {
                    TransitionMgr.Instance.fadeOut();
                }
            }

            // Advanced last, so a fadeOut requested above starts in this frame.
            TransitionMgr.Instance.update(elapsedTime);
        }

        public override void updateGraphics(float elapsedTime)
        {
            SceneMgr.Instance.updateGraphics(elapsedTime);
            ChipMgr.Instance.updateGraphics(elapsedTime);
        }

        protected override void resume()
        {
            // Back from an overlay: the research groups are restored and the screen fades in.
            GraphicMgr.Instance.setGraphicGroup(GraphicGroup.RESEARCH);
            InputMgr.Instance.setInputActionListenerGroup(InputGroup.RESEARCH);
            TransitionMgr.Instance.fadeIn();
        }

        protected override void pause()
        {
            GraphicMgr.Instance.setGraphicGroup(null);
            InputMgr.Instance.setInputActionListenerGroup(null);
        }
    }
}
