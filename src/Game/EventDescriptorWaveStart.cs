using System;
using System.Collections.Generic;
using System.Xml;
using Util;

namespace Game
{
	/// <summary>
	/// Matches starts of the listed wave indexes, or every wave start when allWaves_ is set.
	/// </summary>
	public class EventDescriptorWaveStart : EventDescriptor
	{
		private bool allWaves_;
		private List<int> waves_;
		
		public EventDescriptorWaveStart(bool allWaves, params int[] waves) :
		this(allWaves, new List<int>(waves))
		{
		
		}
		
		public EventDescriptorWaveStart(bool allWaves, List<int> waves) :
		base(GameEventType.WAVE_START.flag_)
		{
			allWaves_ = allWaves;
			//Need to copy waves since we use params (we have no guarantee of where a params array is from and if there are other references keeping the reference)
			waves_ = new List<int>(waves);
		}
		
		protected EventDescriptorWaveStart(EventDescriptorWaveStart o) : 
		base(o)
		{
			allWaves_ = o.allWaves_;
			//We need to copy out the list because the original owner may have been defined as a params array
			waves_ = new List<int>(o.waves_);
		}
		
		/// <summary>
		/// allWaves_ takes precedence over the list.
		/// </summary>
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
			EventWaveStart evt = e as EventWaveStart;
			int waveIndex = evt.getWaveIndex();
			int index = waves_.IndexOf(waveIndex);
			return index >= 0;
		}
		
		public override System.Object Clone()
		{
			var result = new EventDescriptorWaveStart(this);
			return result;
		}
		
		public new static EventDescriptorWaveStart Parse(string value)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(value);
			XmlNode eventNode = doc.FirstChild;
			XmlAttribute allWaveAttr = eventNode.Attributes["AllWaves"];
			XmlAttribute waveListAttr = eventNode.Attributes["Waves"];
			bool allWaves = allWaveAttr != null ? Boolean.Parse(allWaveAttr.Value) : false;
			// A missing Waves attribute leaves an empty list, which matches nothing unless
			// AllWaves is true.
			List<int> waves = new List<int>();
			if(waveListAttr != null)
			{
				var iter = StringUtil.SplitIntoList(waveListAttr.Value);
				foreach(string waveEl in iter)
				{
					waves.Add(int.Parse(waveEl));
				}
			}
			return new EventDescriptorWaveStart(allWaves, waves);
		}
	}
}
