/*
 * Matches exactly one event of the chosen type: the one at zero-based position tgtTime_ among
 * those reaching onMatches. Parse reads XthTime and EventType, defaulting to 0 and TOWER, and
 * takes the literal "<>" as those defaults.
 */
using System;
using System.Xml;
using Util;

namespace Game
{
	public class EventDescriptorOnXth : EventDescriptor
	{
		private int currTime_ = 0;
		private uint tgtTime_;
		
		public EventDescriptorOnXth(GameEventType type, uint tgtTime) :
		base(type.flag_)
		{
			tgtTime_ = tgtTime;
		}
		
		protected EventDescriptorOnXth(EventDescriptorOnXth o) :
		base(o)
		{
			tgtTime_ = o.tgtTime_;
			currTime_ = o.currTime_;
		}
		
		protected override bool onMatches(GameEvent e)
		{
			// currTime_ is compared before it is incremented, so with tgtTime_ 2 the first three
			// events give false, false, true, and all later ones false.
			if(currTime_++ == tgtTime_)
			{
				return true;
			}
			return false;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorOnXth(this);
			return result;
		}
		
		public new static EventDescriptorOnXth Parse(string value)
		{
			uint time = 0;
			GameEventType type = GameEventType.TOWER;
			if(value != "<>")
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(value);
				XmlNode eventNode = doc.FirstChild;
				XmlAttribute timeAttr = eventNode.Attributes["XthTime"];
				XmlAttribute typeAttr = eventNode.Attributes["EventType"];
				time = timeAttr != null ? uint.Parse(timeAttr.Value) : 0;
				type = typeAttr != null ? CustomEnum<GameEventType>.Parse(typeAttr.Value) : GameEventType.TOWER;
			}
			return new EventDescriptorOnXth(type, time);
		}
	}
}
