/*
 * On-screen button that cycles the music volume level. A click advances the level, swaps the icon,
 * applies the volume, stores the level in the player stats and plays a click sound. Hovering
 * darkens the icon.
 */
using Collision;
using Gfx;
using Input;
using Scene;
using Sound;
using Util;

using UnityEngine;

namespace Game {
	public class MusicButton : IFreeable {
		/// <summary>
		/// The clickable square is 30 by 30, centred on the given position.
		/// </summary>
		static readonly float BTN_HALF_SIZE = 15;
		SoundLevel currMusicLevel_;

		Graphic mutedGfx_;
		Graphic lowGfx_;
		Graphic midGfx_;
		Graphic highGfx_;

		InteractiveObject interObj_;
		GraphicSceneObject gfxObj_;

		public MusicButton(Vector2 pos, SceneType sceneType, InputGroup inputGroup) {
			CollisionPoly cp = new CollisionPoly(pos.x-BTN_HALF_SIZE, pos.x+BTN_HALF_SIZE, pos.y-BTN_HALF_SIZE, pos.y+BTN_HALF_SIZE);

			mutedGfx_ = UiButton.GetMusicMutedGfx();
			lowGfx_ = UiButton.GetMusicLowGfx();
			midGfx_ = UiButton.GetMusicMidGfx();
			highGfx_ = UiButton.GetMusicHighGfx();

			currMusicLevel_ = PlayerStats.Instance.getMusicLevel();
			gfxObj_ = new GraphicSceneObject(getGraphic(), sceneType, pos, ZGroup.OVERLAY, 0);

			// The same hover and hover-out handlers are passed for three pairs of input events.
			interObj_ = new InteractiveObject(cp, sceneType, ZGroup.OVERLAY, 0, inputGroup.flag_, false, onClick, onHover, onHoverOut, onHover, onHoverOut, onHover, onHoverOut);

			InputMgr.Instance.addInteractiveObject(interObj_);
			SceneMgr.Instance.addSceneObject(gfxObj_);
		}

		public void setAlpha(float alpha) {
			gfxObj_.setAlpha(alpha);
		}

		public void moveTo(Vector2 pos) {
			// The offset is taken from the graphic's position, so the hit area moves by the same
			// amount and stays aligned with it.
			Vector2 deltaPos = pos - gfxObj_.getPosition();
			gfxObj_.move(deltaPos);
			interObj_.move(deltaPos);
		}

		private Graphic getGraphic() {
			if(currMusicLevel_ == SoundLevel.MUTED) {
				return mutedGfx_;
			} else if(currMusicLevel_ == SoundLevel.LOW) {
				return lowGfx_;
			} else if(currMusicLevel_ == SoundLevel.MID) {
				return midGfx_;
			} else {
				return highGfx_;
			}
		}

		private void onClick() {
			// getNextLevel decides the cycle order; the icon, volume and saved setting follow from
			// the new level.
			currMusicLevel_ = currMusicLevel_.getNextLevel();
			gfxObj_.setGraphic(getGraphic());
			SoundMgr.Instance.setMusicVolume(currMusicLevel_.getSoundMultiplier());
			PlayerStats.Instance.setMusicLevel(currMusicLevel_);
			SoundMgr.Instance.playSound(GameMgr.GetButtonClickSnd());
		}

		private void onHover() {
			gfxObj_.setColor(ColorUtil.DarkenedCopy(Base.SHIELD_GREEN, 0.25f));
		}

		private void onHoverOut() {
			gfxObj_.setColor(Base.SHIELD_GREEN);
		}

		public void free() {
			interObj_.free();
			gfxObj_.free();
		}
	}
}
