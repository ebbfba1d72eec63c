/*
 * Enumerates scene types, each tied to the Unity layer of the same name and to a one-bit culling
 * mask for that layer. Viewport types add themselves to their scene type's list as they are built.
 * SIZE marks the count used to size the scene list, and COVER is kept only for the cover scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scene
{
	public sealed class SceneType : Util.CustomEnum<SceneType>
	{
		internal int cullingMask_;
		internal int layer_;
		internal List<ViewportType> viewportTypes_ = new List<ViewportType>();
		
		// UPDATE SIZE AT BOTTOM
		// scene types
		public static readonly SceneType MAIN           = new SceneType("MAIN");
		public static readonly SceneType MENU           = new SceneType("MENU");
		public static readonly SceneType OVERLAY        = new SceneType("OVERLAY");
		public static readonly SceneType WINDOWS        = new SceneType("WINDOWS");
		public static readonly SceneType COMBAT         = new SceneType("COMBAT");
		public static readonly SceneType WORLD_MAP      = new SceneType("WORLD_MAP");
		public static readonly SceneType WORLD_MAP_HUD  = new SceneType("WORLD_MAP_HUD");
		public static readonly SceneType SIZE           = new SceneType(null);
		
		// Special scene type only for the cover
		internal static readonly SceneType COVER        = new SceneType("COVER");
		
		private SceneType(string name) : base(name)
		{
			this.layer_ = LayerMask.NameToLayer(name);
			// The bit is the layer number, e.g. layer 8 gives mask 256.
			this.cullingMask_ = 1 << (this.layer_);
			
			// LayerMask.NameToLayer returns -1 for an unknown name, so every named type needs a
			// Unity layer of that exact name, or the static initialization throws.
			if (this.layer_ < 0)
			{
				throw new System.Exception("Must Create a custom layer with the name " + name);
			}
		}

		internal void registerViewportType(ViewportType vType)
		{
			viewportTypes_.Add(vType);
		}

		public List<ViewportType> getViewportTypes()
		{
			// copy so caller can't modify
			return new List<ViewportType>(viewportTypes_);
		}
	}
}
