/*
 * Game event storing one Energy reference, returned unchanged by getEnergy.
 */
namespace Game
{
	public class EventEnergySpawn : GameEvent
	{
		private Energy energy_;
		
		public EventEnergySpawn(Energy energy)
		{
			energy_ = energy;
		}
		
		public Energy getEnergy()
		{
			return energy_;
		}
	}
}
