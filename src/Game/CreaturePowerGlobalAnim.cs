using Gfx;
using Scene;
using UnityEngine;
using Util;

namespace Game {
	/// <summary>
	/// Flash of a colour over the whole combat area that fades out in the given time; shown when a
	/// global creature power fires.
	/// </summary>
	public class CreaturePowerGlobalAnim : IUpdatedConditional {
		private static readonly float START_ALPHA = 0.7f;
		
		private GraphicSceneObject gfxObj_;
		private float time_;
		private float currTime_ = 0.0f;
		
		public CreaturePowerGlobalAnim(Color color, float time) {
			VectorArt canvas = new VectorArt(ViewportType.COMBAT_AREA.getDims(), color, 0.0f,
				ColorUtil.CreateColor(color, 0.25f));
			gfxObj_ = new GraphicSceneObject(canvas, SceneType.COMBAT, ZGroup.PARTICLES);
			canvas.free();
			gfxObj_.setAlpha(START_ALPHA);
			SceneMgr.Instance.addSceneObject(gfxObj_);
			time_ = time;
		}
		
		public void update(float elapsedTime) {
			currTime_ += elapsedTime;
			float alpha = START_ALPHA * (1.0f - currTime_ / time_);
			gfxObj_.setAlpha(alpha > 0.0f ? alpha : 0.0f);
		}
		
		public bool doneUpdating() {
			return currTime_ >= time_;
		}
		
		public void free() {
			gfxObj_.free();
		}
	}
}
