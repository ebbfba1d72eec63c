/*
 * One-shot time trigger on TIME events: onMatches returns true on the first event whose time is at
 * least time_, then false afterwards because triggered_ stays set. Parse reads the Time attribute,
 * defaulting to 0.
 */
using System;
using System.Xml;
using Util;

namespace Game
{
	public class EventDescriptorAfter : EventDescriptor
	{
		private float time_;
		private bool triggered_;
		
		public EventDescriptorAfter(float time) :
		base(GameEventType.TIME.flag_)
		{
			time_ = time;
		}
		
		public EventDescriptorAfter(EventDescriptorAfter o) : 
		base(o)
		{
			time_ = o.time_;
			triggered_ = o.triggered_;
		}
		
		protected override bool onMatches(GameEvent e)
		{
			if(!triggered_)
			{
				EventTime time = e as EventTime;
				float t = time.getTime();
				// Example: with time_ 5, events at 4.9 and 5.2 give false then true; a clone keeps
				// the triggered state.
				if(t >= time_)
				{
					triggered_ = true;
				}
				return t >= time_;
			}
			return false;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorAfter(this);
			return result;
		}
		
		public new static EventDescriptorAfter Parse(string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(value);
			XmlNode eventNode = doc.FirstChild;
			XmlAttribute timeAttr = eventNode.Attributes["Time"];
			float time = timeAttr != null ? float.Parse(timeAttr.Value) : 0;
			return new EventDescriptorAfter(time);
		}
	}
}
