using Util;

namespace Sound
{
	/// <summary>
	/// Gives each new instance the next value of a static counter, starting at 0. Clones copy the
	/// id, so a clone compares by id with its source.
	/// </summary>
	public class SoundId : System.ICloneable
	{
		internal readonly int id_;
		private static int NextId_ = 0;

		internal SoundId()
		{
			id_ = NextId_;
			++NextId_;
		}

		private SoundId(SoundId o)
		{
			id_ = o.id_;
		}
		
		public object Clone()
		{
			return new SoundId(this);
		}
	}
}
