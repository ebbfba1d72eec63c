/*
 * Names a kind of decal and holds its variant graphics, cloning any given list through
 * ListUtil.Clone; getGraphic returns a clone of the chosen entry and leaves the stored list
 * untouched.
 */
#region Using Directives
using System.Collections.Generic;

using Gfx;
using Util;
#endregion // Using Directives

namespace Game {
	public class DecalType : CustomEnum<DecalType> {
		internal List<Graphic> gfxs_;

		public DecalType( string name) : base( name) {
			gfxs_ = new List<Graphic>();
		}

		public DecalType( string name, List<Graphic> graphics) : base( name) {
			gfxs_ = ListUtil.Clone( graphics) as List<Graphic>;
		}

		public Graphic getGraphic( int index) {
			Graphic gfx = gfxs_[index].Clone() as Graphic;
			return gfx;
		}

		public int getGraphicCount() {
			return gfxs_.Count;
		}
	}
}
