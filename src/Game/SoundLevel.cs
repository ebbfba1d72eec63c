/*
 * Sound volume levels from muted to full, each holding a multiplier between 0 and 1. Creating SIZE
 * links every level to the one at the next index, with the last wrapping to the first, so
 * getNextLevel cycles through the settings. GetClosestLevel snaps an arbitrary volume to the level
 * with the nearest multiplier.
 */
using UnityEngine;

namespace Game
{
	public class SoundLevel : Util.CustomEnum<SoundLevel>
	{
		public static readonly SoundLevel MUTED = new SoundLevel("Muted", 0f);
		public static readonly SoundLevel LOW = new SoundLevel("Low", .33f);
		public static readonly SoundLevel MID = new SoundLevel("Mid", .67f);
		public static readonly SoundLevel HIGH = new SoundLevel("High", 1f);
		public static readonly SoundLevel SIZE = new SoundLevel();
		
		private SoundLevel nextLevel_;
		private float soundMultiplier_;
		
		//Constructors
		private SoundLevel(string name, float soundMultiplier)
			: base(name)
		{
			soundMultiplier_ = soundMultiplier;
		}
		
		private SoundLevel() //SIZE
			: base(null)
		{
			// Starts from the level at val_-1, so the first pass links that level back to MUTED at
			// index 0. SIZE's own link stays null.
			SoundLevel prevLevel = (SoundLevel)Typecast(val_ - 1);
			for(int i = 0; i < val_; ++i)
			{
				SoundLevel sndLevel = (SoundLevel)Typecast(i);
				prevLevel.nextLevel_ = sndLevel;
				
				prevLevel = sndLevel;
			}
		}
		
		
		//Getters
		public SoundLevel getNextLevel()
		{
			return nextLevel_;
		}
		
		public float getSoundMultiplier()
		{
			return soundMultiplier_;
		}
		
		public static SoundLevel GetClosestLevel(float volume)
		{
			SoundLevel closestLevel = (SoundLevel)Typecast(0);
			float currDiff = Mathf.Abs(volume - closestLevel.soundMultiplier_);
			for(int i = 1; i < SIZE; ++i)
			{
				//Update closest level if needed
				SoundLevel currLevel = (SoundLevel)Typecast(i);
				float nextDiff = Mathf.Abs(volume - currLevel.soundMultiplier_);
				// The strict comparison keeps the earlier level on a tie. For example, 0.8 gives
				// differences 0.8, 0.47, 0.13 and 0.2, so MID is returned.
				if(nextDiff < currDiff)
				{
					currDiff = nextDiff;
					closestLevel = currLevel;
				}
			}
			
			return closestLevel;
		}
	}
}
