// Priority of a sound effect (SoundMgr.playSound); plain ints are priorities too, higher is more
// important.
namespace Sound
{
	public enum ChannelPriority
	{
		MIN = 0
	}
}
