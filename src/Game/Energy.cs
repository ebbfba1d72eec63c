/*
 * Spawns and runs energy pickups. CreateEnergy gathers landing spots from nav cells around a spawn
 * point and builds one Energy per unit of quantity; each one claims a spot and slides toward it,
 * slowing to a stop. A click or forceClick collects it through death(true), and one left past
 * SelfConsumeDelay fades and dies as missed. Listener lists are called once and then cleared, and
 * free notifies any that remain with false flags.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Collision;
using Gfx;
using Input;
using Limbo;
using Loading;
using Math;
using Nav;
using Ragdoll;
using Scene;
using Sound;
using Util;

using UnityEngine;

#endregion // Using Directives

namespace Game {
	public class Energy : IFreeable, LoadableDataObject {
		// Member Variables
		public static readonly float					ENERGY_RADIUS = 14.0f;
		/// <summary>
		/// The click area is a static circle of radius 17.5, a quarter larger than ENERGY_RADIUS,
		/// and it is moved to each new energy before that energy's interactive object is built.
		/// </summary>
		private static readonly CollisionShape			ENERGY_SHAPE = new CollisionCircle( Vector2Util.ZERO, ENERGY_RADIUS * 1.25f);

		private static readonly float					MAX_DISTANCE = 65.0f;
		private static readonly float					MAX_OFFSET = 10.0f;
		/// <summary>
		/// Static and shared: CreateEnergy re-centres it on each spawn point, which limits the
		/// cells it examines to a 65-unit radius.
		/// </summary>
		private static readonly CollisionCircle			MOVE_RANGE = new CollisionCircle( Vector2Util.ZERO, MAX_DISTANCE);

		private static readonly float					MIN_DISTANCE = 15.0f;
		/// <summary>
		/// Squared distances are compared so no square root is needed; cells closer than 15 units
		/// to the spawn point are skipped.
		/// </summary>
		private static readonly float					MIN_DISTANCE_SQRD = MIN_DISTANCE * MIN_DISTANCE;

		/// <summary>
		/// Both listener lists are copied and cleared before callbacks run, so a callback may add
		/// or remove listeners without disturbing the loop.
		/// </summary>
		private List<System.Action<Energy, bool>>		arrivedListeners_ = new List<System.Action<Energy, bool>>();
		private List<System.Action<Energy, bool, bool>>	consumedListeners_ = new List<System.Action<Energy, bool, bool>>();

		private static readonly float					MOVE_TIME = 1.5f;
		private static readonly float					FADE_TIME = 0.5f;

		internal static float							EnergyDelay;
		internal static float							DelayVariation;
		internal static Graphic							EnergyGfx;
		internal static Graphic							EnergyConsumeGfx;
		private static float							SelfConsumeDelay;

		private static SoundObj							EnergySpawnSnd;
		private static SoundObj							EnergyCollectSnd;

		internal Vector2								pos_;
		private Vector2									dir_;
		private float									spd_;
		private float									accel_;
		internal bool									consumed_;
		private GraphicSceneObject						gfxObj_;
		private InteractiveObject						interObj_;
		private float									elapsedTime_;

		private RagdollMagnet							magnet_;

		private Energy( Vector2 spawnPos, List<Vector2> goodPositions, List<Vector2> badPositions) {
			pos_ = spawnPos;

			float		angleRange = 360.0f;

			int			moveIndex;
			float		dist;
			Vector2		moveCenter;
			int			movesAvailable = goodPositions.Count;

			if (movesAvailable > 0) {
				// 	Prefer to move to a good location first.
				moveIndex = RandomMgr.Instance.randIntUpto( movesAvailable);
				moveCenter = goodPositions[moveIndex];
				dist = RandomMgr.Instance.randFloatUpto( MAX_OFFSET);

				NavPathUtil.RemoveAtWithLastSwap( goodPositions, moveIndex);
			}
			else {
				// if we got here then we had no really good spots to land at, so we see if there are any
				// that work in a pinch
				movesAvailable = badPositions.Count;

				if (movesAvailable > 0) {
					moveIndex = RandomMgr.Instance.randIntUpto( movesAvailable);
					moveCenter = badPositions[moveIndex];
					dist = RandomMgr.Instance.randFloatUpto( MAX_OFFSET);
					// Fallback wall spots limit the offset's rotation to half a circle instead of
					// a full turn.
					angleRange = 180.0f;
					NavPathUtil.RemoveAtWithLastSwap( badPositions, moveIndex);
				}
				else {
					moveCenter = spawnPos;
					dist = RandomMgr.Instance.randFloatUpto( MAX_DISTANCE);
				}
			}

			float	rot = RandomMgr.Instance.randFloatUpto( angleRange);
			Vector2	dist2 = new Vector2( dist, 0);

			dist2 = Vector2Util.RotateCopy( dist2, rot);
			dir_ = dist2 + moveCenter;

			// Clamp the generated position to the game boundary
			AABBox gridDims = GameMgr.Instance.getGameMap().getGridDims();

			// Each axis is clamped ENERGY_RADIUS inside the map grid; e.g. with a left edge at 0,
			// a target x of 5 becomes 14.
			if (dir_.x < gridDims.l_ + ENERGY_RADIUS) {
				dir_.x = gridDims.l_ + ENERGY_RADIUS;
			}
			else if (dir_.x > gridDims.r_ - ENERGY_RADIUS) {
				dir_.x = gridDims.r_ - ENERGY_RADIUS;
			}

			if (dir_.y < gridDims.t_ + ENERGY_RADIUS) {
				dir_.y = gridDims.t_ + ENERGY_RADIUS;
			}
			else if (dir_.y > gridDims.b_ - ENERGY_RADIUS) {
				dir_.y = gridDims.b_ - ENERGY_RADIUS;
			}

			EventEnergySpawn	eventEnergySpawn = new EventEnergySpawn( this);
			Game				game = GameMgr.Instance.getGame();
			game.broadcastEvent( eventEnergySpawn);

			// Turns the landing point into a direction and a distance from the spawn point; a zero
			// distance leaves spd_ at 0, so arrived() is true at once.
			dir_ = dir_ - spawnPos;
			float maxDist = dir_.magnitude;
			dir_.Normalize();

			// Uniform deceleration that stops at the target after MOVE_TIME: a starting speed aT
			// over time T covers aT²/2 = maxDist. For maxDist 30, accel_ = 60 / 2.25 ≈ 26.7 and
			// spd_ = 40.
			accel_ = 2f * maxDist / (MOVE_TIME * MOVE_TIME);
			spd_ = accel_ * MOVE_TIME;

			gfxObj_ = new GraphicSceneObject( EnergyGfx, SceneType.COMBAT, pos_, ZGroup.ENERGY);
			SceneMgr.Instance.addSceneObject( gfxObj_);

			ENERGY_SHAPE.moveTo( pos_);
			interObj_ = new InteractiveObject( ENERGY_SHAPE, SceneType.COMBAT, ZGroup.ENERGY, (int) pos_.y, InputGroup.GAMEPLAY.flag_, false, onClick);
			InputMgr.Instance.addInteractiveObject( interObj_);

			consumed_ = false;
			elapsedTime_ = 0.0f;

			magnet_ = RagdollMgr.Instance.createRagdollMagnet( pos_, 35, 125);
		}

		private static List<Loadable> GetLoadables() {
			List<Loadable> loadables = new List<Loadable>();

			// Each entry names a loaded value and a callback that sets the static field of the
			// given name; the float entries pass 15, 10 and 3, and the entry named
			// EnergyConsumedGfx fills EnergyConsumeGfx.
			loadables.Add( LoadableObject.CreateInstance<Graphic>( "EnergyGfx",			LoadableUtil.SetVarByNameCallback<Energy, Graphic>( "EnergyGfx")));
			loadables.Add( LoadableFloat.CreateInstance( "SelfConsumeDelay",			15.0f,		LoadableUtil.SetVarByNameCallback<Energy, float>( "SelfConsumeDelay")));
			loadables.Add( LoadableFloat.CreateInstance( "EnergyDelay",					10.0f,		LoadableUtil.SetVarByNameCallback<Energy, float>( "EnergyDelay")));
			loadables.Add( LoadableFloat.CreateInstance( "DelayVariation",				3.0f,		LoadableUtil.SetVarByNameCallback<Energy, float>( "DelayVariation")));
			loadables.Add( LoadableObject.CreateInstance<Graphic>( "EnergyConsumedGfx",	LoadableUtil.SetVarByNameCallback<Energy,Graphic>( "EnergyConsumeGfx")));
			loadables.Add( LoadableSoundObj.CreateInstance( "EnergySpawnSnd",	null,	LoadableUtil.SetVarByNameCallback<Energy,SoundObj>( "EnergySpawnSnd")));
			loadables.Add( LoadableSoundObj.CreateInstance( "EnergyCollectSnd",	null,	LoadableUtil.SetVarByNameCallback<Energy,SoundObj>( "EnergyCollectSnd")));

			return loadables;
		}

		private static LoadBehavior GetLoadBehavior() {
			return LoadBehavior.LOAD_IN_BACKGROUND;
		}

		public static SoundObj GetEnergyCollectSnd() {
			return EnergyCollectSnd;
		}

		public static SoundObj GetEnergySpawnSnd() {
			return EnergySpawnSnd;
		}

		public static List<Energy> CreateEnergy( Vector2 spawnPos, float qty, NavGrid gridRef, AABBox gridDims) {
			List<Energy> list = new List<Energy>();
			// Quantities of 1 or more always spawn; below 1 they spawn only when randFloat()
			// returns at most qty.
			bool spawn = qty >= 1.0f || RandomMgr.Instance.randFloat() <= qty;

			if (spawn) {
				List<Vector2>		goodPositions = new List<Vector2>();
				List<Vector2>		badPositions = new List<Vector2>();	// This means not good, not that these are
																		// bad spots to land at, we just shouldn't use
																		// them if we can help it.  For example
																		// we should avoid landing on a grid square that
																		// walls, and we should NEVER land on a grid
																		// square that walls if the grid square the first
																		// is the one we are spawning from.

				// In order to keep the number of cells we consider reasonable we limit them to within the MOVE_RANGE					
				MOVE_RANGE.moveTo( spawnPos);
				List<NavGridCell>	cellsInShape = gridRef.getCellsInShape( MOVE_RANGE);

				for (int ii = cellsInShape.Count, jj = 0; jj < ii; ++jj) {
					NavGridCell cell = cellsInShape[jj];
					
					// We protect against energy being placed outside of of the grid.
					if (cell.canWall()) {
						Vector2	cellPos = cell.getPosition();
						
						if (gridDims.containsPos( cellPos)) {
							// we protect against it starting in the same cell as it landed in
							float	dx = cellPos.x - spawnPos.x;
							float	dy = cellPos.y - spawnPos.y;
							float	dSquared = dx * dx + dy * dy;

							if (dSquared >= MIN_DISTANCE_SQRD) {
								// Open cells are good spots. A wall cell is a fallback only if it
								// has no cell below or the cell below is open, and a wall above a
								// wall is dropped.
								bool isWall = cell.isObstacle();

								if (isWall) {
									NavGridCell cellOnSouth = cell.getDown();
									
									if (cellOnSouth == null) {
										badPositions.Add( cellPos);
									}
									else {
										isWall = cellOnSouth.isObstacle();
										
										if (!isWall) {
											// See if we can fit on the south side of a wall.
											badPositions.Add( cellPos);
										}
									}
								}
								else {
									goodPositions.Add( cellPos);
								}
							}
						}
					}
				}
				
				bool quantityGreaterThanOne = (qty >= 1.0f);
				
				// One energy per whole unit; e.g. qty 2.4 makes two here and leaves about 0.4.
				while (qty >= 1.0f) {
					--qty;
					
					Energy energy = new Energy( spawnPos, goodPositions, badPositions);
					list.Add( energy);
				}
				
				// The threshold ignores float leftovers. If qty started below 1, the earlier roll
				// already chose to spawn, so one energy is made outright; otherwise the remainder
				// is a fresh chance, and 2.4 adds a third only when randFloat() is below 0.4.
				if (qty > 1e-06f) {
					// Last energy point so we only make it if we aren't sure there will be another.
					if (!quantityGreaterThanOne || RandomMgr.Instance.randFloat() < qty) {
						Energy energy = new Energy( spawnPos, goodPositions, badPositions);
						list.Add( energy);
					}
				}

				// The spawn sound plays once per batch, not once per energy.
				SoundMgr.Instance.playSound( EnergySpawnSnd, 1000);
			}
			
			return list;
		}

		public static Graphic GetEnergyGfx() {
			return EnergyGfx.Clone() as Graphic;
		}

		public Vector2 getPosition() {
			return pos_;
		}

		public bool arrived() {
			return spd_ == 0.0f;
		}

		private void death( bool clicked) {
			// Removing the click region first keeps a consumed energy from being clicked again,
			// and consumed_ stops update.
			InputMgr.Instance.removeInteractiveObject( interObj_);
			consumed_ = true;

			if (clicked) {
				Game			game = GameMgr.Instance.getGame();
				LimboMgr		limboMgr = GameMgr.Instance.getLimboMgr();
				
				game.addEnergy( 1);

				Text			text = new Text( "+1", FontMgr.RECKENER, 12, ColorUtil.TEAL, TextAlignment.Right);
				Graphic			gfx = EnergyGfx.Clone() as Graphic;
				
				gfx.setScale( 0.8f);

				// Centres the "+1" and icon on the energy. With text width 10, totalWidth is 24,
				// the right-aligned text goes to x -2 and the icon to x 5, and the group is then
				// moved to pos_ and given to the limbo manager to fade.
				float			totalWidth = 14.0f + text.width_;
				
				Vector2			pos = new Vector2( text.width_ - totalWidth / 2.0f, 0);
				
				text.moveTo( pos + Vector2Util.UNIT_Y);
				
				pos.x += 7.0f;
				
				gfx.moveTo( pos);
				
				Graphic			all = new Graphic( new Graphic[] {text, gfx});
				
				all.moveTo( pos_);
				
				GraphicFader	fader = new GraphicFader( all, SceneType.COMBAT);
				
				all.free();
				gfx.free();
				text.free();
				
				limboMgr.sendUpdatedObj( fader);

				SoundMgr.Instance.playSound( EnergyCollectSnd, 1000);
			}
			else {
				GameMgr.Instance.getGameStats().addEnergyMissed( 1);
			}

			// Consumption listeners get (this, clicked, true); because the list is cleared here, a
			// later free does not call them again with false flags.
			List<System.Action<Energy, bool, bool>>	consumedCopy = new List<System.Action<Energy, bool, bool>>( consumedListeners_);
			consumedListeners_.Clear();
			int								consumedCount = consumedCopy.Count;

			for (int ii = 0; ii < consumedCount; ++ii) {
				System.Action<Energy, bool, bool>		toCall = consumedCopy[ii];
				toCall( this, clicked, true);
			}
		}

		private void onClick() {
			death( true);

			// Only a real click broadcasts the gather event; forceClick collects without it.
			EventEnergyGather	eventEnergyGather = new EventEnergyGather( this);
			Game				game = GameMgr.Instance.getGame();
			game.broadcastEvent( eventEnergyGather);
		}

		public void addConsumedListener(  System.Action<Energy, bool, bool> callback) {
			consumedListeners_.Add( callback);
		}

		public void removeConsumedListener( System.Action<Energy, bool, bool> callback) {
			int	index = consumedListeners_.IndexOf( callback);

			if (index >= 0) {
				// Swap-removal reorders the remaining listeners; only the first matching entry is
				// removed, and an absent callback is ignored.
				NavPathUtil.RemoveAtWithLastSwap( consumedListeners_, index);
			}
		}

		public void addArrivedListener( System.Action<Energy, bool> callback) {
			arrivedListeners_.Add( callback);
		}

		public void removeArrivedListener( System.Action<Energy, bool> callback) {
			int	index = arrivedListeners_.IndexOf( callback);

			if (index >= 0) {
				NavPathUtil.RemoveAtWithLastSwap( arrivedListeners_, index);
			}
		}

		internal void forceClick() {
			// Ignored once consumed, so a forced collect cannot add energy twice.
			if (!consumed_) {
				death( true);
			}
		}

		internal void update( float elapsedTime) {
			if (!consumed_) {
				elapsedTime_ += elapsedTime;

				// After SelfConsumeDelay the energy fades linearly over FADE_TIME and then dies
				// unclicked; with SelfConsumeDelay at 15, alpha is 0.5 at 15.25 and death(false)
				// runs after 15.5.
				if (elapsedTime_ > SelfConsumeDelay) {
					if (elapsedTime_ > SelfConsumeDelay + FADE_TIME) {
						death( false);
					}
					else {
						float	alpha = 1.0f - (elapsedTime_ - SelfConsumeDelay) / FADE_TIME;
						
						gfxObj_.setAlpha( alpha);
					}
				}

				if (spd_ != 0.0f) {
					// Speed drops before each step is taken. Once it would reach zero or below, it
					// is pinned to 0 and arrival listeners get (this, true) instead of a final
					// move.
					spd_ -= accel_ * elapsedTime;
					
					if (spd_ > 0.0f) {
						float	dist = spd_ * elapsedTime;
						
						pos_.x += dir_.x * dist;
						pos_.y += dir_.y * dist;
						
						gfxObj_.moveTo( pos_);
						interObj_.moveTo( pos_);
						magnet_.moveTo( pos_);
					}
					else {
						spd_ = 0;

						List<System.Action<Energy, bool>>	arrivedCopy = new List<System.Action<Energy, bool>>( arrivedListeners_);
						arrivedListeners_.Clear();
						int								arrivedCount = arrivedCopy.Count;

						for (int ii = 0; ii < arrivedCount; ++ii) {
							System.Action<Energy, bool>		toCall = arrivedCopy[ii];
							toCall( this, true);
						}
					}
				}
			}
		}

		public void free() {
			// Listeners still waiting learn the energy went away without arriving or being
			// consumed: arrival listeners get false, and consumption listeners get false and
			// false.
			List<System.Action<Energy, bool>>	arrivedCopy = new List<System.Action<Energy, bool>>( arrivedListeners_);
			arrivedListeners_.Clear();
			int								arrivedCount = arrivedCopy.Count;

			for (int ii = 0; ii < arrivedCount; ++ii) {
				System.Action<Energy, bool>		toCall = arrivedCopy[ii];
				toCall( this, false);
			}

			List<System.Action<Energy, bool, bool>>		consumedCopy = new List<System.Action<Energy, bool, bool>>( consumedListeners_);
			consumedListeners_.Clear();
			int								consumedCount = consumedCopy.Count;
			
			for (int ii = 0; ii < consumedCount; ++ii) {
				System.Action<Energy, bool, bool>	toCall = consumedCopy[ii];
				toCall( this, false, false);
			}

			if (gfxObj_ != null) {
				gfxObj_.free();
			}

			interObj_.free();
			magnet_.free();
		}
	}
}
