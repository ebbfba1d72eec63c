/*
 * Places one variant graphic of a DoodadType in the combat scene's units z-group, also passing the
 * position's y to the scene object, and keeps the type and index for lookup; free releases only
 * that scene object.
 */
#region Using Directives

using Gfx;
using Scene;
using Util;

using UnityEngine;
#endregion // Using Directives

namespace Game {
	public class Doodad : IFreeable {
		private GraphicSceneObject	gfx_;
		private DoodadType			type_;
		private int					index_;

		public Doodad( Vector2 pos, DoodadType type, int index) {
			type_	= type;
			index_ = index;
			gfx_	= new GraphicSceneObject( type.gfxs_[index], SceneType.COMBAT, pos, ZGroup.UNITS, pos.y);

			SceneMgr.Instance.addSceneObject( gfx_);
		}

		public DoodadType getType() {
			return type_;
		}

		public Vector2 getPosition() {
			return gfx_.getPosition();
		}

		public int getIndex() {
			return index_;
		}

		public void free() {
			gfx_.free();
		}
	}
}
