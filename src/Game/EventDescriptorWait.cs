/*
 * Time trigger relative to the first TIME event it sees: that event's time becomes start_, and
 * every event from then on matches once at least time_ has passed since it, so unlike After it
 * keeps returning true. The copy constructor leaves start_ at -1, so a clone restarts its wait.
 */
using System;
using System.Xml;
using Util;

namespace Game
{
	public class EventDescriptorWait : EventDescriptor
	{
		private float time_;
		private float start_ = -1;
		
		public EventDescriptorWait(float time) :
		base(GameEventType.TIME.flag_)
		{
			time_ = time;
		}
		
		public EventDescriptorWait(EventDescriptorWait o) : 
		base(o)
		{
			time_ = o.time_;
		}
		
		protected override bool onMatches(GameEvent e)
		{
			EventTime time = e as EventTime;
			float t = time.getTime();
			if(start_ < 0)
			{
				start_ = t;
			}
			return t - start_ >= time_;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorWait(this);
			return result;
		}
		
		public new static EventDescriptorWait Parse(string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(value);
			XmlNode eventNode = doc.FirstChild;
			XmlAttribute timeAttr = eventNode.Attributes["Time"];
			float time = timeAttr != null ? float.Parse(timeAttr.Value) : 0;
			return new EventDescriptorWait(time);
		}
	}
}
