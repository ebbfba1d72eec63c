/*
 * Descriptor that never matches: its mask is NONE's flag and onMatches returns false, so matches
 * yields false for any event. DEFAULT is a shared instance, and Parse ignores its input.
 */
using System;

namespace Game
{
	public class EventDescriptorNever : EventDescriptor
	{
		public static readonly EventDescriptorNever DEFAULT = new EventDescriptorNever();
		
		public EventDescriptorNever() :
		base(GameEventType.NONE.flag_)
		{
			
		}
		
		protected override bool onMatches(GameEvent e)
		{
			return false;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorNever();
			return result;
		}
		
		public new static EventDescriptorNever Parse(string value)
		{
			return new EventDescriptorNever();
		}
	}
}
