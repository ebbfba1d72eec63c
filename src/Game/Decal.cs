/*
 * Wraps one decal graphic in the combat scene, drawing the chosen variant of its DecalType at a
 * position and rotation in the decals z-group. The type, index and angle are kept for the getters,
 * and moves pass straight to the scene object; free releases only that scene object.
 */
#region Using Directives

using Gfx;
using Scene;
using Util;

using UnityEngine;

#endregion // Using Directives

namespace Game {
	public class Decal : IFreeable {
		private	int					index_;
		private	float				angle_;
		private DecalType			type_;
		private GraphicSceneObject	gfxObj_;

		public Decal( Vector2 pos, DecalType type, float angle, int index) {
			index_		= index;
			angle_		= angle;
			type_		= type;
			gfxObj_		= new GraphicSceneObject( type.gfxs_[index], SceneType.COMBAT, pos, ZGroup.DECALS);

			gfxObj_.setOrientation( angle);
			SceneMgr.Instance.addSceneObject( gfxObj_);
		}

		public void move( Vector2 dist) {
			gfxObj_.move( dist);
		}

		public void moveTo( Vector2 pos) {
			gfxObj_.moveTo( pos);
		}

		public Vector2 getPosition() {
			return gfxObj_.getPosition();
		}

		public float getAngle() {
			return angle_;
		}

		public int getIndex() {
			return index_;
		}

		public DecalType getType() {
			return type_;
		}

		public void free() {
			gfxObj_.free();
		}
	}
}
