/*
 * Builds star-shaped trophy markers, each a dark grey backdrop star with a colored star drawn at
 * the same spot, where the colored star only shows once the trophy is acquired. The loading system
 * fills the shared static graphics through the Set*Graphic callbacks, and the Create* factories
 * and Get* accessors use them directly, so loading must finish first. Each factory creates two
 * scene objects registered with SceneMgr; the shield variant also wraps a Shield around a shifted
 * star outline. The owner calls update each frame, toggles setAcquired, and must call free. Static
 * helpers encode and decode a four-field colon-separated summary of trophy counts and shield
 * flags.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Game
{
	public class Trophy : Util.IFreeable, Loading.LoadableDataObject
	{
		/// <summary>
		/// Private, so instances come only from the Create* factories, which set every field the
		/// other methods rely on.
		/// </summary>
		Trophy() {}

		static readonly float FADE_IN_SPD = 0.5f;
		static readonly float STAR_RATIO = 2;
		static readonly float SMALL_STAR_SMALL = 2.5f;
		/// <summary>
		/// Worked values: SMALL_STAR_LONG = 2.5 * 2 = 5 and LARGE_STAR_LONG = 4 * 2 = 8.
		/// </summary>
		static readonly float SMALL_STAR_LONG = SMALL_STAR_SMALL * STAR_RATIO;
		static readonly float LARGE_STAR_SMALL = 4f;
		static readonly float LARGE_STAR_LONG = LARGE_STAR_SMALL * STAR_RATIO;
		/// <summary>
		/// Top point to lower points of a five-point star with outer radius R spans R + R·cos(36°);
		/// with R = 8 that is about 8 * 1.809 ≈ 14.47. height_ uses it as the minimum height of a
		/// shield trophy.
		/// </summary>
		public static readonly float TROPHY_SIZE = LARGE_STAR_LONG * (1f + Mathf.Cos(Mathf.PI / 5));
		public static readonly uint TROPHY_ENERGY_VALUE = 10;

		/// <summary>
		/// Ten vertices alternating outer (LONG) and inner (SMALL) radii every 36 degrees, starting
		/// at 126 so that one outer point lands at -90 and the star points straight up, as y grows
		/// downward.
		/// </summary>
		static readonly List<Vector2> LARGE_STAR_SHAPE = Util.ListUtil.Create(
			Math.Vector2Util.Create(126f, LARGE_STAR_LONG),
			Math.Vector2Util.Create(90f, LARGE_STAR_SMALL),
			Math.Vector2Util.Create(54f, LARGE_STAR_LONG),
			Math.Vector2Util.Create(18f, LARGE_STAR_SMALL),
			Math.Vector2Util.Create(-18f, LARGE_STAR_LONG),
			Math.Vector2Util.Create(-54f, LARGE_STAR_SMALL),
			Math.Vector2Util.Create(-90f, LARGE_STAR_LONG),
			Math.Vector2Util.Create(-126f, LARGE_STAR_SMALL),
			Math.Vector2Util.Create(-162f, LARGE_STAR_LONG),
			Math.Vector2Util.Create(-198f, LARGE_STAR_SMALL)
		);

		/// <summary>
		/// Null until the loader callbacks run; the Get* accessors and the factories dereference
		/// them, so using them before loading throws NullReferenceException.
		/// </summary>
		private static Gfx.Graphic TrophyIconGfx = null;
		private static Gfx.Graphic TrophyGreyGfx = null;
		/// <summary>
		/// Trophy1Gfx to Trophy3Gfx all come from the one loaded large star, recolored; Trophy4Gfx
		/// and Trophy4GreyGfx come from the small star.
		/// </summary>
		private static Gfx.Graphic Trophy1Gfx = null;
		private static Gfx.Graphic Trophy2Gfx = null;
		private static Gfx.Graphic Trophy3Gfx = null;
		private static Gfx.Graphic Trophy4Gfx = null;
		private static Gfx.Graphic Trophy4GreyGfx = null;

		/// <summary>
		/// Static initializers run in textual order, and CreateTrophyPtclType below reads these
		/// ranges and LARGE_STAR_SMALL. They must stay declared above the particle-type fields, or
		/// those fields would be built from unset values.
		/// </summary>
		static readonly Math.Range PTCL_INITIAL_SPD = new Math.Range(45f, 60f);
		static readonly Math.Range PTCL_TOTAL_PARTICLES = new Math.Range(15f, 20f);
		static readonly Math.Range PTCL_LIFE_TIME = new Math.Range(0.3f, 0.5f);
		/// <summary>
		/// One acquire burst per trophy color, built once during type initialization and reused by
		/// every trophy of that color.
		/// </summary>
		static Gfx.ParticleType Trophy1Acquire =
			CreateTrophyPtclType(Util.ColorUtil.BRONZE);
		static Gfx.ParticleType Trophy2Acquire =
			CreateTrophyPtclType(Util.ColorUtil.SILVER);
		static Gfx.ParticleType Trophy3Acquire =
			CreateTrophyPtclType(Util.ColorUtil.YELLOW);
		static Gfx.ParticleType Trophy4Acquire =
			CreateTrophyPtclType(Base.SHIELD_GREEN);

		/// <summary>
		/// Used both to build and to split the trophy string, so the encoder and decoders agree on
		/// the separator.
		/// </summary>
		static readonly string[] TROPHY_STRING_SEPERATOR = { ":" };

		/// <summary>
		/// Set by the factory to the burst matching the trophy's color; setAcquired plays it.
		/// </summary>
		Gfx.ParticleType acquireType_;
		/// <summary>
		/// sceneType_, zOffset_ and limboMgrRef_ are kept so setAcquired can spawn the burst in the
		/// same scene and layer as the trophy.
		/// </summary>
		Scene.SceneType sceneType_;
		bool acquired_;
		Gfx.GraphicSceneObject greyObj_;
		Gfx.GraphicSceneObject trophyObj_;
		/// <summary>
		/// Only the shield factory sets this; move, moveTo, setAlpha, setScale, width_, height_,
		/// setAcquired and free all check it for null.
		/// </summary>
		Shield shield_ = null;
		Scene.ZGroup zOffset_;
		Limbo.LimboMgr limboMgrRef_;
		
		/// <summary>
		/// Returns a clone rather than the shared loaded graphic; the same pattern holds for the
		/// other accessors here.
		/// </summary>
		public static Gfx.Graphic GetTrophy1Graphic()
		{
			Gfx.Graphic trophyGfx = Trophy1Gfx.Clone() as Gfx.Graphic;
			return trophyGfx;
		}

		public static Gfx.Graphic getTrophy2Graphic()
		{
			Gfx.Graphic trophyGfx = Trophy2Gfx.Clone() as Gfx.Graphic;
			return trophyGfx;
		}

		public static Gfx.Graphic GetTrophy3Graphic()
		{
			Gfx.Graphic trophyGfx = Trophy3Gfx.Clone() as Gfx.Graphic;
			return trophyGfx;
		}

		public static Gfx.Graphic GetTrophyIcon()
		{
			return TrophyIconGfx.Clone() as Gfx.Graphic;
		}





		/* loadable interface
		 */
		static List<Loading.Loadable> GetLoadables()
		{
			// The large, medium and small stars go to custom setters that derive several colored
			// variants from each. The icon is assigned through SetVarByNameCallback, whose string
			// names the static field to set, so it has to stay in step with TrophyIconGfx.
			List<Loading.Loadable> loadables = new List<Loading.Loadable>();
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("LargeStarGraphic", SetLargeStarGraphic));
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("MediumStarGraphic", SetMediumStarGraphic));
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("SmallStarGraphic", SetSmallStarGraphic));
			loadables.Add(Loading.LoadableObject.CreateInstance<Gfx.Graphic>("TrophyIconGraphic", Loading.LoadableUtil.SetVarByNameCallback<Trophy, Gfx.Graphic>("TrophyIconGfx")));
			return loadables;
		}

		static Loading.LoadBehavior GetLoadBehavior()
		{
			return Loading.LoadBehavior.LOAD_IN_BACKGROUND;
		}

		/// <summary>
		/// The loaded graphic itself becomes the bronze star. Both clones are taken before any
		/// recoloring, and each of the three is then colored separately.
		/// </summary>
		static void SetLargeStarGraphic(object target, Gfx.Graphic val)
		{
			Trophy1Gfx = val;
			Trophy2Gfx = val.Clone() as Gfx.Graphic;
			Trophy3Gfx = val.Clone() as Gfx.Graphic;

			Trophy1Gfx.setColor(Util.ColorUtil.BRONZE);
			Trophy2Gfx.setColor(Util.ColorUtil.SILVER);
			Trophy3Gfx.setColor(Util.ColorUtil.YELLOW);
		}

		/// <summary>
		/// The medium star is recolored in place and serves as the grey backdrop for trophies 1 to
		/// 3.
		/// </summary>
		static void SetMediumStarGraphic(object target, Gfx.Graphic val)
		{
			TrophyGreyGfx = val;
			val.setColor(Util.ColorUtil.DARK_GREY);
		}

		/// <summary>
		/// The small star becomes the green shield star, and a dark grey clone of it becomes the
		/// shield trophy's backdrop.
		/// </summary>
		static void SetSmallStarGraphic(object target, Gfx.Graphic val)
		{
			Trophy4Gfx = val;
			Trophy4Gfx.setColor(Base.SHIELD_GREEN);
			Trophy4GreyGfx = val.Clone() as Gfx.Graphic;
			Trophy4GreyGfx.setColor(Util.ColorUtil.DARK_GREY);
		}
		
		/// <summary>
		/// Called from static field initializers, so it runs during type initialization and may
		/// only read statics declared above those fields. The emitter is a circle of radius
		/// LARGE_STAR_SMALL (4) whose particles leave at 45 to 60 over the full angle range.
		/// </summary>
		static Gfx.ParticleType CreateTrophyPtclType(Color color)
		{
			Gfx.ParticleEmitterCircle emitter = new Gfx.ParticleEmitterCircle(LARGE_STAR_SMALL, true,
				Math.Vector2Util.ZERO, PTCL_INITIAL_SPD, Math.Range.ZERO, Math.Range.ANGLE_RANGE_DEG);
			Gfx.VectorArt art = new Gfx.VectorArt(-2, 2, 0, 0.5f, color, 0f, color);
			Gfx.ParticleType trophyPtcl = new Gfx.ParticleType(emitter, Math.Range.SHRINK,
				false, 0.2f, 100f, PTCL_TOTAL_PARTICLES, PTCL_LIFE_TIME, art);
			art.free();
			emitter.free();
			return trophyPtcl;
		}

		public static Trophy CreateTrophy1(Vector2 pos, bool acquired, Limbo.LimboMgr limboMgrRef, Scene.SceneType sceneType, Scene.ZGroup zOffset)
		{
			// Convenience overload that always fades in.
			return CreateTrophy1(pos, acquired, limboMgrRef, sceneType, zOffset, true);
		}

		/// <summary>
		/// The four factories differ only in which graphics and burst they use. Both scene objects
		/// share pos and zOffset, so the colored star sits exactly over the grey one.
		/// </summary>
		public static Trophy CreateTrophy1(Vector2 pos, bool acquired, Limbo.LimboMgr limboMgrRef, Scene.SceneType sceneType, Scene.ZGroup zOffset, bool fadeIn)
		{
			Trophy trophy = new Trophy();
			trophy.acquired_ = acquired;

			trophy.greyObj_ = new Gfx.GraphicSceneObject(TrophyGreyGfx, sceneType, 
				pos, zOffset);
			trophy.trophyObj_ = new Gfx.GraphicSceneObject(Trophy1Gfx, sceneType, pos, zOffset);
			trophy.zOffset_ = zOffset;
			trophy.limboMgrRef_ = limboMgrRef;
			trophy.sceneType_ = sceneType;
			trophy.acquireType_ = Trophy1Acquire;

			// With fadeIn, both stars start transparent and update() raises them. The colored star
			// only climbs while acquired_ is true, so an unacquired trophy fades in as grey alone.
			if(fadeIn)
			{
				trophy.greyObj_.setAlpha(0f);
				trophy.trophyObj_.setAlpha(0f);
			}
			else
			{
				// Without a fade, the grey star is shown at once, and the colored star is only
				// made opaque when already acquired.
				trophy.greyObj_.setAlpha(1f);
				if(acquired)
				{
					trophy.trophyObj_.setAlpha(1f);
				}
			}

			Scene.SceneMgr.Instance.addSceneObject(trophy.greyObj_);
			Scene.SceneMgr.Instance.addSceneObject(trophy.trophyObj_);
			return trophy;
		}

		public static Trophy CreateTrophy2(Vector2 pos, bool acquired, Limbo.LimboMgr limboMgrRef, Scene.SceneType sceneType, Scene.ZGroup zOffset)
		{
			return CreateTrophy2(pos, acquired, limboMgrRef, sceneType, zOffset, true);
		}

		/// <summary>
		/// Same as CreateTrophy1, but with the silver star and the Trophy2Acquire burst.
		/// </summary>
		public static Trophy CreateTrophy2(Vector2 pos, bool acquired, Limbo.LimboMgr limboMgrRef, Scene.SceneType sceneType, Scene.ZGroup zOffset, bool fadeIn)
		{
			Trophy trophy = new Trophy();
			trophy.acquired_ = acquired;

			trophy.greyObj_ = new Gfx.GraphicSceneObject(TrophyGreyGfx, sceneType, 
				pos, zOffset);
			trophy.trophyObj_ = new Gfx.GraphicSceneObject(Trophy2Gfx, sceneType, pos, zOffset);
			trophy.zOffset_ = zOffset;
			trophy.limboMgrRef_ = limboMgrRef;
			trophy.sceneType_ = sceneType;
			trophy.acquireType_ = Trophy2Acquire;

			if(fadeIn)
			{
				trophy.greyObj_.setAlpha(0f);
				trophy.trophyObj_.setAlpha(0f);
			}
			else
			{
				trophy.greyObj_.setAlpha(1f);
				if(acquired)
				{
					trophy.trophyObj_.setAlpha(1f);
				}
			}

			Scene.SceneMgr.Instance.addSceneObject(trophy.greyObj_);
			Scene.SceneMgr.Instance.addSceneObject(trophy.trophyObj_);
			return trophy;
		}

		public static Trophy CreateTrophy3(Vector2 pos, bool acquired, Limbo.LimboMgr limboMgrRef, Scene.SceneType sceneType, Scene.ZGroup zOffset)
		{
			return CreateTrophy3(pos, acquired, limboMgrRef, sceneType, zOffset, true);
		}

		/// <summary>
		/// Same as CreateTrophy1, but with the yellow star and the Trophy3Acquire burst.
		/// </summary>
		public static Trophy CreateTrophy3(Vector2 pos, bool acquired, Limbo.LimboMgr limboMgrRef, Scene.SceneType sceneType, Scene.ZGroup zOffset, bool fadeIn)
		{
			Trophy trophy = new Trophy();
			trophy.acquired_ = acquired;

			trophy.greyObj_ = new Gfx.GraphicSceneObject(TrophyGreyGfx, sceneType, 
				pos, zOffset);
			trophy.trophyObj_ = new Gfx.GraphicSceneObject(Trophy3Gfx, sceneType, pos, zOffset);
			trophy.zOffset_ = zOffset;
			trophy.limboMgrRef_ = limboMgrRef;
			trophy.sceneType_ = sceneType;
			trophy.acquireType_ = Trophy3Acquire;

			if(fadeIn)
			{
				trophy.greyObj_.setAlpha(0f);
				trophy.trophyObj_.setAlpha(0f);
			}
			else
			{
				trophy.greyObj_.setAlpha(1f);
				if(acquired)
				{
					trophy.trophyObj_.setAlpha(1f);
				}
			}

			Scene.SceneMgr.Instance.addSceneObject(trophy.greyObj_);
			Scene.SceneMgr.Instance.addSceneObject(trophy.trophyObj_);
			return trophy;
		}

		public static Trophy CreateShieldTrophy(Vector2 pos, bool acquired, Limbo.LimboMgr limboMgrRef, Scene.SceneType sceneType, Scene.ZGroup zOffset)
		{
			return CreateShieldTrophy(pos, acquired, limboMgrRef, sceneType, zOffset, true);
		}

		/// <summary>
		/// Uses the small green and grey stars, and adds a Shield whose outline is the large star
		/// shape, so the shield surrounds the smaller graphic.
		/// </summary>
		public static Trophy CreateShieldTrophy(Vector2 pos, bool acquired, Limbo.LimboMgr limboMgrRef, Scene.SceneType sceneType, Scene.ZGroup zOffset, bool fadeIn)
		{
			Trophy trophy = new Trophy();
			trophy.acquired_ = acquired;

			trophy.greyObj_ = new Gfx.GraphicSceneObject(Trophy4GreyGfx, sceneType, 
				pos, zOffset);
			trophy.trophyObj_ = new Gfx.GraphicSceneObject(Trophy4Gfx, sceneType, pos, zOffset);
			trophy.zOffset_ = zOffset;
			trophy.limboMgrRef_ = limboMgrRef;
			trophy.sceneType_ = sceneType;
			trophy.acquireType_ = Trophy4Acquire;

			if(fadeIn)
			{
				trophy.greyObj_.setAlpha(0f);
				trophy.trophyObj_.setAlpha(0f);
			}
			else
			{
				trophy.greyObj_.setAlpha(1f);
				if(acquired)
				{
					trophy.trophyObj_.setAlpha(1f);
				}
			}

			// Worked value: 0.5 * (0, 5) * (1 − cos 36°) ≈ 0.5 * 5 * 0.191 ≈ (0, 0.48). This
			// shifts every outline vertex about half a unit along +y.
			Vector2 shieldOffset = 0.5f * new Vector2(0, SMALL_STAR_LONG) * (1 - Mathf.Cos(Mathf.PI / 5));

			// A new list is built so the shared LARGE_STAR_SHAPE is never modified. Vector2 is a
			// struct, so each dist + shieldOffset is a fresh value.
			List<Vector2> shape = new List<Vector2>();
			foreach (Vector2 dist in LARGE_STAR_SHAPE)
			{
				shape.Add(dist + shieldOffset);
			}

			// The acquired flag is passed straight through here; later changes go through
			// setAcquired, which activates or deactivates the shield.
			trophy.shield_ = new Shield(pos, 
				shape,
				0,
				sceneType, 
				limboMgrRef, 
				zOffset, zOffset,
				true, true, false, 
				1,
				1,
				acquired,
				Base.SHIELD_GREEN, true);

			Scene.SceneMgr.Instance.addSceneObject(trophy.greyObj_);
			Scene.SceneMgr.Instance.addSceneObject(trophy.trophyObj_);
			return trophy;
		}

		/// <summary>
		/// Example: (2, 3, false, true) gives "2:3:False:True". bool.ToString writes
		/// "True"/"False", which bool.Parse in the getters below reads back.
		/// </summary>
		public static string ToTrophyStr(int prevTrophyCount, int nextTrophyCount, bool hadShieldTrophy, bool willHaveShieldTrophy)
		{
			string str = string.Empty;
			str = prevTrophyCount.ToString() + TROPHY_STRING_SEPERATOR[0];
			str = str + nextTrophyCount.ToString() + TROPHY_STRING_SEPERATOR[0];
			str = str + hadShieldTrophy.ToString() + TROPHY_STRING_SEPERATOR[0];
			str += willHaveShieldTrophy.ToString();
			return str;
		}

		public static int GetPrevTrophyCount(string trophyStr)
		{
			// Each getter splits the whole string again and takes one field by position. A string
			// with fewer than four fields throws IndexOutOfRangeException, and a non-numeric or
			// non-boolean field throws FormatException.
			string[] strings = trophyStr.Split(TROPHY_STRING_SEPERATOR, System.StringSplitOptions.None);
			int result = int.Parse(strings[0]);
			return result;
		}

		public static int GetNextTrophyCount(string trophyStr)
		{
			string[] strings = trophyStr.Split(TROPHY_STRING_SEPERATOR, System.StringSplitOptions.None);
			int result = int.Parse(strings[1]);
			return result;
		}

		public static bool GetHadShieldTrophy(string trophyStr)
		{
			string[] strings = trophyStr.Split(TROPHY_STRING_SEPERATOR, System.StringSplitOptions.None);
			bool result = bool.Parse(strings[2]);
			return result;
		}

		public static bool GetWillHaveShieldTrophy(string trophyStr)
		{
			string[] strings = trophyStr.Split(TROPHY_STRING_SEPERATOR, System.StringSplitOptions.None);
			bool result = bool.Parse(strings[3]);
			return result;
		}

		/// <summary>
		/// Every part gets the same offset, so the grey star, colored star and shield stay aligned.
		/// </summary>
		public void move(Vector2 dist)
		{
			greyObj_.move(dist);
			trophyObj_.move(dist);
			if(shield_ != null)
			{
				shield_.move(dist);
			}
		}

		public void moveTo(Vector2 pos)
		{
			greyObj_.moveTo(pos);
			trophyObj_.moveTo(pos);
			if(shield_ != null)
			{
				shield_.moveTo(pos);
			}
		}

		/// <summary>
		/// The colored star's alpha is only touched while acquired, so fading a group of trophies
		/// does not raise an unacquired star.
		/// </summary>
		public void setAlpha(float alpha)
		{
			greyObj_.setAlpha(alpha);
			if(acquired_)
			{
				trophyObj_.setAlpha(alpha);
			}
			if(shield_ != null)
			{
				shield_.setAlpha(alpha);
			}
		}

		public void setScale(float scale)
		{
			greyObj_.setScale(scale);
			trophyObj_.setScale(scale);
			if(shield_ != null)
			{
				shield_.setScale(scale);
			}
		}
		
		/// <summary>
		/// Read from the colored star; move and moveTo keep both stars at the same position.
		/// </summary>
		public Vector2 getPosition()
		{
			return trophyObj_.getPosition();
		}

		public float width_
		{
			get
			{
				// For a shield trophy the width is at least 2 * LARGE_STAR_LONG = 16, the span of
				// the large-star outline, even though the graphic is the smaller star.
				float trophyWidth = trophyObj_.width_;
				if(shield_ != null && trophyWidth < LARGE_STAR_LONG * 2)
				{
					trophyWidth = LARGE_STAR_LONG * 2;
				}
				return trophyWidth;
			}
		}

		public float height_
		{
			get
			{
				// For a shield trophy the height is at least TROPHY_SIZE ≈ 14.47, matching the
				// large-star outline.
				float trophyHeight = trophyObj_.height_;
				if(shield_ != null && trophyHeight < TROPHY_SIZE)
				{
					trophyHeight = TROPHY_SIZE;
				}
				return trophyHeight;
			}
		}

		public void setAcquired(bool acquired, bool fadeIn)
		{
			// Returns early when the state is unchanged, so repeated calls with the same value
			// never replay the burst or re-toggle the shield.
			if(acquired != acquired_)
			{
				acquired_ = acquired;

				if(shield_ != null)
				{
					if(acquired_)
					{
						shield_.activate();
					}
					else
					{
						shield_.deactivate();
					}
				}

				// Here fadeIn = false means show the star at once and play the particle burst when
				// acquired, or hide it at once when not.
				// With a fade-in, update() brings the alpha up instead, with no burst.
				if(!fadeIn && !acquired_)
				{
					trophyObj_.setAlpha(0);
				}
				else if(!fadeIn)
				{
					trophyObj_.setAlpha(1);
					Vector2 pos = getPosition();
					// A burst is built from this trophy's own acquire type and placed at the
					// star's position in the trophy's scene and layer. It is handed to
					// limboMgrRef_, the local gfx is freed, and the trophy keeps no reference to
					// it.
					Gfx.Graphic gfx = new Gfx.ParticleSystem(acquireType_);

					Gfx.GraphicSceneObject acquireAnim = new Gfx.GraphicSceneObject(gfx, sceneType_, pos, zOffset_);

					Scene.SceneMgr.Instance.addSceneObject(acquireAnim);
					limboMgrRef_.sendFinishableObj(acquireAnim);
					gfx.free();
				}
			}
		}

		public bool getAcquired()
		{
			return acquired_;
		}

		public void update(float elapsedTime)
		{
			// The shield is advanced first, on the same elapsed time as the fade.
			if(shield_ != null)
			{
				shield_.update(elapsedTime);
			}

			//update the alphas of the trophies
			//the grey one is always visible, but increases in alpha
			//the trophy is only visible if acquired, and will only increase in alpha if visible
			float currAlpha = greyObj_.getAlpha();
			// At FADE_IN_SPD 0.5 per second, a star starting at alpha 0 reaches 1 after two
			// seconds of elapsed time.
			currAlpha += elapsedTime * FADE_IN_SPD;
			greyObj_.setAlpha(currAlpha);

			if(acquired_)
			{
				currAlpha = trophyObj_.getAlpha();
				currAlpha += elapsedTime * FADE_IN_SPD;
				trophyObj_.setAlpha(currAlpha);
			}
		}

		/* Util.IFreeable interface
		 */
		public void free()
		{
			// The two stars are always freed. The shield is nulled after freeing, so the null
			// checks in the other methods skip it if they are called later.
			greyObj_.free();
			trophyObj_.free();
			if(shield_ != null)
			{
				shield_.free();
				shield_ = null;
			}
		}
	}
}
