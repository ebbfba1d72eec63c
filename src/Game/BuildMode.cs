/*
 * Build modes as enum-style values. Creating SIZE links each mode to the one at the next index,
 * and the last mode wraps back to index 0, so getNextMode steps through the modes in a cycle.
 */
using Util;

namespace Game
{
	public class BuildMode : CustomEnum<BuildMode>
	{
		public static readonly BuildMode DRAG = new BuildMode("Drag");
		public static readonly BuildMode CLICK = new BuildMode("Click");
		public static readonly BuildMode SIZE = new BuildMode();
		
		private BuildMode nextMode_;
		
		//Constructors
		private BuildMode(string name) 
			: base(name)
		{}
		
		private BuildMode() //SIZE
			: base(null)
		{
			// Starts from the value at val_-1, so the loop's first pass links that value back to
			// index 0.
			BuildMode prev = (BuildMode)Typecast(val_ - 1);
			for(int i = 0; i < val_; ++i)
			{
				BuildMode mode = (BuildMode)Typecast(i);
				prev.nextMode_ = mode;
				
				prev = mode;
			}
		}
		
		
		//Getters
		public BuildMode getNextMode()
		{
			return nextMode_;
		}
	}
}
