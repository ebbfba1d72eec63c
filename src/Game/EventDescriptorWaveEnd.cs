/*
 * Matches wave-end events either for all waves or for a listed set of wave indices. With allWaves_
 * set the list is ignored; otherwise the event's wave index must appear in waves_. Parse reads
 * AllWaves, defaulting to false, and a Waves list of integers, so input with neither attribute
 * matches nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Util;

namespace Game
{
	public class EventDescriptorWaveEnd : EventDescriptor
	{
		private bool allWaves_;
		private List<int> waves_;
		
		public EventDescriptorWaveEnd(bool allWaves, List<int> waves) :
		base(GameEventType.WAVE_END.flag_)
		{
			allWaves_ = allWaves;
			// This constructor keeps the caller's list instead of copying it, so later edits to
			// that list change what matches; Parse hands over a fresh list.
			waves_ = waves;
		}
		
		public EventDescriptorWaveEnd(bool allWaves, params int[] waves) :
		base(GameEventType.WAVE_END.flag_)
		{
			allWaves_ = allWaves;
			//We explicitly copy our params array so that this descriptor owns it
			waves_ = new List<int>(waves);
		}
		
		protected EventDescriptorWaveEnd(EventDescriptorWaveEnd o) : 
		base(o)
		{
			allWaves_ = o.allWaves_;
			waves_ = new List<int>(o.waves_);
		}
		
		protected override bool onMatches(GameEvent e)
		{
			if(allWaves_)
			{
				return true;
			}
			
			if(waves_ == null)
			{
				return false;
			}
			EventWaveEnd evt = (EventWaveEnd)e;
			int waveIndex = evt.getWaveIndex();
			int index = waves_.IndexOf(waveIndex);
			return index >= 0;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorWaveEnd(this);
			return result;
		}
		
		public new static EventDescriptorWaveEnd Parse(string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(value);
			XmlNode eventNode = doc.FirstChild;
			XmlAttribute allWaveAttr = eventNode.Attributes["AllWaves"];
			XmlAttribute waveListAttr = eventNode.Attributes["Waves"];
			bool allWaves = allWaveAttr != null ? Boolean.Parse(allWaveAttr.Value) : false;
			List<int> waves = new List<int>();
			if(waveListAttr != null)
			{
				var iter = StringUtil.SplitIntoList(waveListAttr.Value);
				foreach(string waveEl in iter)
				{
					waves.Add(int.Parse(waveEl));
				}
			}
			return new EventDescriptorWaveEnd(allWaves, waves);
		}
	}
}
