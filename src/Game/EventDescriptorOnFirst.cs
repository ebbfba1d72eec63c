/*
 * Matches only the first event of the chosen type that reaches it; triggered_ then stays set and
 * every later event fails, and Clone carries that state over. Parse skips XML loading for the
 * literal "<>" and uses TOWER, otherwise reading EventType with the same default.
 */
using System;
using System.Xml;
using Util;

namespace Game
{
	public class EventDescriptorOnFirst : EventDescriptor
	{
		private bool triggered_ = false;
				
		public EventDescriptorOnFirst(GameEventType type) :
		base(type.flag_)
		{

		}
		
		protected EventDescriptorOnFirst(EventDescriptorOnFirst o) :
		base(o)
		{
			triggered_ = o.triggered_;
		}
		
		protected override bool onMatches(GameEvent e)
		{
			if(triggered_)
			{
				return false;
			}
			triggered_ = true;
			return true;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorOnFirst(this);
			return result;
		}
		
		public new static EventDescriptorOnFirst Parse(string value)
		{
			GameEventType type = GameEventType.TOWER;
			if(value != "<>")
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(value);
				XmlNode eventNode = doc.FirstChild;
				XmlAttribute typeAttr = eventNode.Attributes["EventType"];
				type = typeAttr != null ? CustomEnum<GameEventType>.Parse(typeAttr.Value) : GameEventType.TOWER;
			}
			return new EventDescriptorOnFirst(type);
		}
	}
}
