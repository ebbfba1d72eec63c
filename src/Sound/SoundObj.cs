using UnityEngine;
using Util;
using Util.Drawables;
using Loading;
using Meshing;

namespace Sound
{
	/// <summary>
	/// Holds one clip. snd_ may be null.
	/// </summary>
	public class SoundObj
	{
		internal AudioClip snd_;
	}
}
