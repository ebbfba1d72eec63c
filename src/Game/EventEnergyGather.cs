/*
 * Game event built from an Energy value that it does not store.
 */
namespace Game
{
	public class EventEnergyGather : GameEvent
	{
		public EventEnergyGather(Energy energy)
		{
		}
	}
}
