/*
 * Matches every event of one game-event type: onMatches always returns true, so the result rests
 * wholly on the base class's flag check. Parse reads an EventType attribute, defaulting to TOWER
 * when it is absent.
 */
using System;
using System.Xml;
using Util;

namespace Game
{
	public class EventDescriptorForEach : EventDescriptor
	{
		public EventDescriptorForEach(GameEventType type) :
		base(type.flag_)
		{
			
		}
		
		public EventDescriptorForEach(EventDescriptorForEach o) : 
		base(o)
		{
			
		}
		
		protected override bool onMatches(GameEvent e)
		{
			return true;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorForEach(this);
			return result;
		}
		
		public new static EventDescriptorForEach Parse(string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(value);
			XmlNode eventNode = doc.FirstChild;
			XmlAttribute typeAttr = eventNode.Attributes["EventType"];
			GameEventType type = typeAttr != null ? CustomEnum<GameEventType>.Parse(typeAttr.Value) : GameEventType.TOWER;
			return new EventDescriptorForEach(type);
		}
	}
}
