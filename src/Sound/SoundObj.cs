using UnityEngine;
using Util;
using Loading;

namespace Sound
{
	/// <summary>
	/// Holds one clip. snd_ may be null.
	/// </summary>
	public class SoundObj
	{
		public static readonly SoundObj DEFAULT_SOUND = new SoundObj();

		internal AudioClip snd_;

		public string getName()
		{
			return snd_ == null ? string.Empty : snd_.name;
		}

		/// <summary>
		/// Length of the clip in seconds; 0 without a clip.
		/// </summary>
		public float getPlayTime()
		{
			return snd_ == null ? 0.0f : snd_.length;
		}
	}
}
