/*
 * Named ragdoll detail levels from NONE up to HIGH, each carrying a multiplier, a soft limit and a
 * hard limit. The values are stored only when a name is given, so a null name leaves all three at
 * zero.
 */
using Math;
using UnityEngine;
using Util;

namespace Ragdoll
{
public class RagdollGraphicLevel : CustomEnum<RagdollGraphicLevel>
{
	internal float multiplier_;
	internal int softLimit_;
	internal int hardLimit_;

	public RagdollGraphicLevel(string name, float multiplier, int softLimit, int hardLimit) : base(name)
	{
		if (name != null)
		{
			multiplier_ = multiplier;
			softLimit_ = softLimit;
			hardLimit_ = hardLimit;
		}
	}

	public readonly static RagdollGraphicLevel NONE = new RagdollGraphicLevel("None", 0.0f, 0, 100);
	public readonly static RagdollGraphicLevel LOW = new RagdollGraphicLevel("Low", 0.5f, 250, 500);
	public readonly static RagdollGraphicLevel MID = new RagdollGraphicLevel("Mid", 1.0f, 1000, 1500);
	public readonly static RagdollGraphicLevel HIGH = new RagdollGraphicLevel("High", 3.0f, 3000, 4500);
}

}
