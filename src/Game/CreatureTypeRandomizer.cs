#region Using Directives

using System.Collections.Generic;

using Math;

#endregion // Using Directives

namespace Game {
	/// <summary>
	/// Picks creature types so that recently used ones come up less often. Each pick stamps the
	/// chosen type with a rising counter.
	/// </summary>
	internal class CreatureTypeRandomizer {
		// Member Variables
		private int							minimumBeforeReuse_;
		/// <summary>
		/// Starts at 1 while every stamp is 0, so on the first call every type has a gap of 1.
		/// </summary>
		private int							nextIndex_ = 1;
		private List<CreatureType>			creatureTypes_;
		private Dictionary<CreatureType, int>	indexSinceUsed_ = new Dictionary<CreatureType, int>();

		public CreatureTypeRandomizer( CreatureSubType subType, int minimumBeforeReuse) {
			minimumBeforeReuse_ = minimumBeforeReuse;

			creatureTypes_ = CreatureType.CreateCreatureTypeList( subType);

			foreach (CreatureType type in creatureTypes_) {
				indexSinceUsed_.Add( type, 0);
			}
		}

		public CreatureType getNextType() {
			CreatureType		type = creatureTypes_[0];
			List<CreatureType>	tooRecent = new List<CreatureType>();
			List<CreatureType>	restedTypes = new List<CreatureType>();

			// Types whose gap since last use has reached minimumBeforeReuse_ go to restedTypes, the
			// pool for the weighted pick; the rest go to tooRecent.
			foreach (CreatureType creatureType in creatureTypes_) {
				int lastUsed = indexSinceUsed_[creatureType];
				int spacesSinceUsed = nextIndex_ - lastUsed;

				if (spacesSinceUsed >= minimumBeforeReuse_) {
					restedTypes.Add( creatureType);
				}
				else {
					tooRecent.Add( creatureType);
				}
			}

			// When no type has reached the minimum, the type or types with the largest gap are
			// taken, and ties are broken uniformly.
			if (restedTypes.Count == 0) {
				// If we don't have any creatureTypes that are new enough, we use the ones we can and
				// take the one where the most time has passed.
				type = tooRecent[0];
				int mostSpacesSinceUsed = nextIndex_ - indexSinceUsed_[type];
				int creaturesToChooseFrom = tooRecent.Count;
				List<CreatureType> options = new List<CreatureType>();

				options.Add( type);

				for (int ii = 1; ii < creaturesToChooseFrom; ++ii) {
					CreatureType creatureType = tooRecent[ii];
					int lastUsed = indexSinceUsed_[creatureType];
					int spacesSinceUsed = nextIndex_ - lastUsed;

					if (spacesSinceUsed > mostSpacesSinceUsed) {
						mostSpacesSinceUsed = spacesSinceUsed;
						type = creatureType;

						options.Clear();
						options.Add( type);
					}
					else if (spacesSinceUsed == mostSpacesSinceUsed) {
						options.Add( creatureType);
					}
				}

				int index = RandomMgr.Instance.randIntUpto( options.Count);
				type = options[index];
			}
			else {
				// If we have some creatureTypes that are new enough then we use a randomizer.
				int sum = 0;

				foreach (CreatureType creatureType in restedTypes) {
					int lastUsed = indexSinceUsed_[creatureType];
					int spacesSinceUsed = nextIndex_ - lastUsed;

					// Weight types that have gone unused longer more heavily.
					sum += MathUtil.Square( spacesSinceUsed);
				}

				// Weights are squared gaps: gaps 2 and 4 give weights 4 and 16, sum 20. Weights
				// are subtracted until rand drops below 0.
				int rand = RandomMgr.Instance.randIntUpto( sum);

				foreach (CreatureType creatureType in restedTypes) {
					int lastUsed = indexSinceUsed_[creatureType];
					int spacesSinceUsed = nextIndex_ - lastUsed;
				
					rand -= MathUtil.Square( spacesSinceUsed);

					if (rand < 0) {
						type = creatureType;
						break;
					}
				}
			}

			// Stamps the chosen type, then advances the counter for the next call.
			indexSinceUsed_[type] = nextIndex_++;

			return type;
		}
	}
}
