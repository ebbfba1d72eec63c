/*
 * Fixed framerate levels of 30, 45 and 60, each holding its target rate. Creating SIZE links every
 * level to the one at the next index, with the last wrapping to the first, so getNextLevel cycles
 * through the settings. GetClosestLevel maps any integer rate onto the nearest of these levels.
 */
using UnityEngine;

namespace Game
{
	public class FramerateLevel : Util.CustomEnum<FramerateLevel>
	{
		public static readonly FramerateLevel LOW_30 = new FramerateLevel("Low30", 30);
		public static readonly FramerateLevel MID_45 = new FramerateLevel("Mid45", 45);
		public static readonly FramerateLevel HIGH_60 = new FramerateLevel("High60", 60);
		public static readonly FramerateLevel SIZE = new FramerateLevel();
		
		private FramerateLevel nextLevel_;
		private int framerate_;
		
		//Constructors
		private FramerateLevel(string name, int framerate)
			: base(name)
		{
			framerate_ = framerate;
		}
		
		private FramerateLevel() //SIZE
			: base(null)
		{
			// Starts from the level at val_-1 so the first pass links it back to index 0. SIZE's
			// own nextLevel_ is never set here and stays null.
			FramerateLevel prevLevel = (FramerateLevel)Typecast(val_ - 1);
			for(int i = 0; i < val_; ++i)
			{
				FramerateLevel frLevel = (FramerateLevel)Typecast(i);
				prevLevel.nextLevel_ = frLevel;
				
				prevLevel = frLevel;
			}
		}
		
		
		//Getters
		public FramerateLevel getNextLevel()
		{
			return nextLevel_;
		}
		
		public int getFramerate()
		{
			return framerate_;
		}
		
		public static FramerateLevel GetClosestLevel(int framerate)
		{
			FramerateLevel closestLevel = (FramerateLevel)Typecast(0);
			int currDiff = Mathf.Abs(framerate - closestLevel.framerate_);
			for(int i = 1; i < SIZE; ++i)
			{
				//Update closest level if needed
				FramerateLevel currLevel = (FramerateLevel)Typecast(i);
				int nextDiff = Mathf.Abs(framerate - currLevel.framerate_);
				// The strict comparison keeps the earlier level on a tie. For example, 52 gives
				// differences 22, 7 and 8, so MID_45 is returned.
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
