/*
 * Conjunction of child descriptors that remembers each child's match across separate events. Once
 * a child has matched it is not asked again, and the AND returns true only on the first event
 * after which every child has matched. Its mask is the union of the children's masks, so the base
 * check lets through any event some child watches.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Util;

namespace Game
{
	public class EventDescriptorAND : EventDescriptor
	{
		private List<EventDescriptor> descriptors_;
		/// <summary>
		/// matches_[i] records whether descriptors_[i] has matched on this or an earlier event; the
		/// two lists always have the same length.
		/// </summary>
		private List<bool> matches_;
		private bool triggered_;
		
		public EventDescriptorAND(params EventDescriptor[] descriptors) : 
		this(new List<EventDescriptor>(descriptors))
		{
			
		}
		
		public EventDescriptorAND(List<EventDescriptor> descriptors) : 
		base(0)
		{
			descriptors_ = ListUtil.Clone<EventDescriptor>(descriptors) as List<EventDescriptor>;
			matches_ = new List<bool>();
			triggered_ = false;
			
			// With no children the mask stays 0, so the base class's matches returns false before
			// onMatches ever runs.
			uint types = 0;
			for(int i = 0, len = descriptors.Count; i < len; ++i)
			{
				EventDescriptor desc = descriptors[i];
				uint subDescTypes = desc.getTypes();
				types |= subDescTypes;
				
				matches_.Add(false);
			}
			
			setTypes(types);
		}
		
		public EventDescriptorAND(EventDescriptorAND o) : 
		base(o)
		{
			descriptors_ = ListUtil.Clone<EventDescriptor>(o.descriptors_) as List<EventDescriptor>;
			matches_ = new List<bool>(o.matches_);
			triggered_ = o.triggered_;
		}
		
		protected override bool onMatches(GameEvent e)
		{
			bool allMatched = true;
			for(int i = 0, len = descriptors_.Count; i < len; ++i)
			{
				if(!matches_[i])
				{
					EventDescriptor desc = descriptors_[i];
					bool descMatches = desc.matches(e);
				
					// A child that fails leaves the AND unmatched, but later children are still
					// asked about this event.
					if(!descMatches)
					{
						allMatched = false;
						continue;
					}
					matches_[i] = true;
				}
			}
			if(!allMatched)
			{
				return false;
			}
			// Example: with children A and B, an event matching only A returns false, a later one
			// matching B returns true, and every event after that returns false because triggered_
			// stays set.
			if(!triggered_)
			{
				triggered_ = true;
				return true;
			}
			return false;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorAND(this);
			return result;
		}
	
		public new static EventDescriptorAND Parse(string value)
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
			return new EventDescriptorAND(descriptors);
		}
	}
}
