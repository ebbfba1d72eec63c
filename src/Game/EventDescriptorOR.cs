/*
 * Disjunction of child descriptors: an event matches if any child matches it, tried in list order
 * and stopping at the first hit. The mask is the union of the children's masks, so an event
 * reaches onMatches if at least one child watches its type. Unlike the AND, it keeps no state of
 * its own between events.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Util;

namespace Game
{
	public class EventDescriptorOR : EventDescriptor
	{
		private List<EventDescriptor> descriptors_;
		
		public EventDescriptorOR(params EventDescriptor[] descriptors) : 
		this(new List<EventDescriptor>(descriptors))
		{
			
		}
		
		public EventDescriptorOR(List<EventDescriptor> descriptors) : 
		base(0)
		{
			//Need to copy out the array since we use params and we might just be using a reference to the array we got
			descriptors_ = ListUtil.Clone<EventDescriptor>(descriptors) as List<EventDescriptor>;
			
			uint types = 0;
			for(int i = 0, len = descriptors.Count; i < len; ++i)
			{
				EventDescriptor desc = descriptors[i];
				uint subDescTypes = desc.getTypes();
				types |= subDescTypes;
			}
			
			setTypes(types);
		}
		
		public EventDescriptorOR(EventDescriptorOR o) : 
		base(o)
		{
			descriptors_ = ListUtil.Clone<EventDescriptor>(o.descriptors_) as List<EventDescriptor>;
		}
		
		protected override bool onMatches(GameEvent e)
		{
			for(int i = 0, len = descriptors_.Count; i < len; ++i)
			{
				EventDescriptor desc = descriptors_[i];
				bool matches = desc.matches(e);
				
				// Because of this early return, children after the first matching one never see
				// this event, so stateful children such as an OnXth counter or a Wait start time
				// are not advanced by it.
				if(matches)
				{
					return true;
				}
			}
			return false;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorOR(this);
			return result;
		}
		
		public new static EventDescriptorOR Parse(string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(value);
			XmlNode eventNode = doc.FirstChild;
			XmlAttribute subDescAttr = eventNode.Attributes["SubDescriptors"];
			List<EventDescriptor> descriptors = new List<EventDescriptor>();
			if(subDescAttr != null)
			{
				List<string> subDescValues = StringUtil.SplitIntoList(subDescAttr.Value);
				foreach(string subDescValue in subDescValues)
				{
					descriptors.Add(EventDescriptor.Parse(subDescValue));
				}
			}
			return new EventDescriptorOR(descriptors);
		}
	}
}
