/*
 * Game event holding one creature type, fixed at construction and read back unchanged.
 */
namespace Game
{
	public class EventCreatureDeath : GameEvent
	{
		private CreatureType type_;
		
		public EventCreatureDeath(CreatureType type)
		{
			type_ = type;
		}
		
		public CreatureType getType()
		{
			return type_;
		}
	}
}
