/*
 * A square icon button that cycles the sound-effects level on each click. The constructor reads
 * the stored level from PlayerStats, shows the matching icon and registers a 30-by-30 hit area
 * with the input manager. A click advances the level, swaps the icon, applies the level's volume
 * multiplier, stores the level and plays a click sound. Hovering tints the icon darker, and moveTo
 * shifts the icon and the hit area together.
 */
using Collision;
using Gfx;
using Input;
using Scene;
using Sound;
using UnityEngine;
using Util;

namespace Game
{
    /*
     * Button cycling the sound level
     */
    public class SoundButton : IFreeable
    {
        private static readonly float BTN_HALF_SIZE = 15;

        private SoundLevel currSoundLevel_;
        private Graphic mutedGfx_;
        private Graphic lowGfx_;
        private Graphic midGfx_;
        private Graphic highGfx_;

        private InteractiveObject interObj_;       //movable
        private GraphicSceneObject gfxObj_;

        public SoundButton(Vector2 pos, SceneType sceneType, InputGroup inputGroup)
        {
            // The hit area spans BTN_HALF_SIZE each way from pos, making it 30 units square.
            CollisionPoly poly = new CollisionPoly(pos.x - BTN_HALF_SIZE, pos.x + BTN_HALF_SIZE, pos.y - BTN_HALF_SIZE, pos.y + BTN_HALF_SIZE);

            mutedGfx_  = UiButton.GetSoundMutedGfx();
            lowGfx_    = UiButton.GetSoundLowGfx();
            midGfx_    = UiButton.GetSoundMidGfx();
            highGfx_   = UiButton.GetSoundHighGfx();

            currSoundLevel_ = PlayerStats.Instance.getSoundLevel();
            gfxObj_ = new GraphicSceneObject(getGraphic(), sceneType, pos, ZGroup.OVERLAY);
            interObj_ = new InteractiveObject(poly, sceneType, ZGroup.OVERLAY, 0, inputGroup.flag_, false,
               onClick, onHover, onHoverOut, onHover, onHoverOut, onHover, onHoverOut);

            InputMgr.Instance.addInteractiveObject(interObj_);
            SceneMgr.Instance.addSceneObject(gfxObj_);
        }

        public void moveTo(Vector2 pos)
        {
            // Offset taken from the icon's current position and applied to both objects, so the
            // hit area stays aligned with the icon.
            Vector2 offset = pos - gfxObj_.getPosition();

            gfxObj_.move(offset);
            interObj_.move(offset);
        }

        private Graphic getGraphic()
        {
            if (currSoundLevel_ == SoundLevel.MUTED)
            {
                return mutedGfx_;
            }
            else if (currSoundLevel_ == SoundLevel.LOW)
            {
                return lowGfx_;
            }
            else if (currSoundLevel_ == SoundLevel.MID) 
            {
                return midGfx_;
            }

            // Any level other than MUTED, LOW or MID shows the high icon.
            return highGfx_;
        }

        private void onClick()
        {
            // The new level reaches the icon, the SFX volume and the saved stats before the click
            // sound plays, so the click is heard at the new volume.
            currSoundLevel_ = currSoundLevel_.getNextLevel();
            gfxObj_.setGraphic(getGraphic());

            SoundMgr.Instance.setSfxVolume(currSoundLevel_.getSoundMultiplier());
            PlayerStats.Instance.setSoundLevel(currSoundLevel_);
            SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd());
        }

        private void onHover()
        {
            // Hovering darkens the green by 0.25; onHoverOut restores it.
            gfxObj_.setColor(Base.SHIELD_GREEN.DarkenedCopy(0.25f));
        }

        private void onHoverOut()
        {
            gfxObj_.setColor(Base.SHIELD_GREEN);
        }

        public void free()
        {
            interObj_.free();
            gfxObj_.free();
        }
    }
}
