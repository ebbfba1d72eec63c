/*
 * Names a kind of doodad with a collision shape and variant graphics; the constructors clone what
 * they are given, and getGraphic and getShape hand out fresh clones rather than the stored
 * instances.
 */
#region Using Directives
using System.Collections.Generic;

using Collision;
using Gfx;
using Util;

using UnityEngine;
#endregion // Using Directives

namespace Game {
	public class DoodadType : CustomEnum<DoodadType> {
		internal List<Graphic>	gfxs_;
		internal CollisionShape	shape_;

		/// <summary>
		/// Leaves shape_ and gfxs_ null, so the getters here would dereference null.
		/// </summary>
		public DoodadType( string name) : base( name) {
		}

		public DoodadType( string name, CollisionShape shape) : base( name) {
			shape_ = shape.Clone() as CollisionShape;
		}

		public DoodadType( string name, CollisionShape shape, List<Graphic> gfxs) : base( name) {
			shape_ = shape.Clone() as CollisionShape;
			gfxs_ = ListUtil.Clone( gfxs) as List<Graphic>;
		}

		public Graphic getGraphic( int index) {
			Graphic gfx = gfxs_[index].Clone() as Graphic;
			return gfx;
		}

		public int getGraphicCount() {
			return gfxs_.Count;
		}

		public CollisionShape getShape() {
			CollisionShape shape = shape_.Clone() as CollisionShape;
			return shape;
		}
	}
}
