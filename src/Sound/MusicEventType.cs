/*
 * Enumerates the music events Started, Stopped and Ended.
 */
using Util;

namespace Sound
{
	public class MusicEventType : CustomEnum<MusicEventType>
	{
		private MusicEventType(string name) : base(name) { }
		private MusicEventType() : base(null) {}
		
		public static readonly MusicEventType STARTED = new MusicEventType("Started");
		public static readonly MusicEventType STOPPED = new MusicEventType("Stopped");
		public static readonly MusicEventType ENDED = new MusicEventType("Ended");
	}
}
