/*
 * Projectile behaviors that a CombatProjectile drives through init, a per-frame update and free.
 * Each one reads positions from the projectile's trackers and places scene objects in the COMBAT
 * scene. BehaviorDrain stretches a beam between target and shooter for a fixed time.
 * BehaviorInstant lands and dies at once, BehaviorPersistent waits at the target, and
 * BehaviorTrack flies toward it. They end a projectile with forceDeath rather than freeing it, and
 * pass scene objects that are still visible to the LimboMgr. GetLoadableParams fills fields by
 * name, and Clone makes per-projectile copies through the copy constructors.
 */
using System;
using System.Collections.Generic;
using Util;
using GameUtil;
using Gfx;
using Scene;
using Collision;
using Loading;
using UnityEngine;

namespace Game
{
	public class BehaviorDrain : Behavior
	{
		/// <summary>
		/// Lifetime in seconds, compared against currTime_ in update.
		/// </summary>
		private static readonly float LIFE_TIME = 5.0f;
		/// <summary>
		/// Start of the beam, which is the target position, refreshed every update.
		/// </summary>
		private Vector2 target_ = new Vector2();
		/// <summary>
		/// End of the beam, which is the shooter position, refreshed every update.
		/// </summary>
		private Vector2 end_ = new Vector2();
		private Color color_;
		private float minRate_;
		private float maxRate_;
		private float scaleTime_;
		
		private float currTime_;
		private DrainBeam drainObj_;
		
		private BehaviorDrain() : base() {}
		public BehaviorDrain(
			Color color, 
			float minRate,
			float maxRate,
			float scaleTime) : base()
		{
			this.color_ = color;
			this.minRate_ = minRate;
			this.maxRate_ = maxRate;
			this.scaleTime_ = scaleTime;
			this.currTime_ = 0.0f;
		}
		/// <summary>
		/// A clone copies the beam settings but not currTime_, so its lifetime starts at zero. When
		/// the source already owns a beam, the clone builds and registers its own DrainBeam rather
		/// than sharing the source's one.
		/// </summary>
		protected BehaviorDrain(BehaviorDrain o) : base(o)
		{
			this.color_ = o.color_;
			this.minRate_ = o.minRate_;
			this.maxRate_ = o.maxRate_;
			this.scaleTime_ = o.scaleTime_;
			
			if (o.drainObj_ != null)
			{
				this.end_ = proj_.getShooterPos();
				this.target_ = proj_.getTargetPos();
				this.drainObj_ = new DrainBeam(this.color_,
						this.minRate_, this.maxRate_, this.scaleTime_,
						SceneType.COMBAT,
						this.target_, this.end_, ZGroup.PARTICLES);
				SceneMgr.Instance.addSceneObject(this.drainObj_);
			}
		}
		
		/// <summary>
		/// Loadable setters here bind to this class's fields by name.
		/// </summary>
		private static List<Loadable> GetLoadableParams()
		{
			// Defaults apply when the data gives no value: a green beam, emission rate 15 to 45
			// and scale time 3. Each callback writes the private field named in its string, so
			// renaming a field also needs the string changed.
			List<Loadable> list = new List<Loadable>();
			list.Add(LoadableColor.CreateInstance("BeamColor", Color.green,
				LoadableUtil.SetVarByNameCallback<BehaviorDrain, Color>(
					"color_")));
			list.Add(LoadableFloat.CreateInstance("BeamMinEmitionRate", 15.0f,
			 	LoadableUtil.SetVarByNameCallback<BehaviorDrain, float>(
			 		"minRate_")));
			list.Add(LoadableFloat.CreateInstance("BeamMaxEmitionRate", 45.0f,
			 	LoadableUtil.SetVarByNameCallback<BehaviorDrain, float>(
			 		"maxRate_")));
			list.Add(LoadableFloat.CreateInstance("BeamScaleTime", 3.0f,
			 	LoadableUtil.SetVarByNameCallback<BehaviorDrain, float>(
			 		"scaleTime_")));
			return list;
		}
		
		/// <summary>
		/// Both positions are re-read every frame, so the beam follows a moving shooter and target.
		/// The projectile itself is held on the target.
		/// </summary>
		public override void update(float elapsedTime)
		{
			this.currTime_ += elapsedTime;
			
			this.target_ = proj_.getTargetPos();
			this.end_ = proj_.getShooterPos();
			proj_.moveTo(this.target_);
			
			// drainObj_ is created by init (or by the copy constructor), so update must not run
			// before one of them.
			this.drainObj_.setStartPos(this.target_);
			this.drainObj_.setEndPos(this.end_);
			this.drainObj_.update(elapsedTime);

			// The test is strictly greater. With 0.5 s steps currTime_ is exactly 5.0 after ten
			// updates, so death comes on the eleventh update at 5.5.
			if (this.currTime_ > LIFE_TIME)
			{
				proj_.forceDeath();
			}
		}
		
		/// <summary>
		/// Positions are read from proj_ here rather than in the constructor, because the
		/// projectile links itself to this behavior just before calling init.
		/// </summary>
		public override void init() 
		{
			this.end_ = proj_.getShooterPos();
			this.target_ = proj_.getTargetPos();
			this.drainObj_ = new DrainBeam(this.color_,
					this.minRate_, this.maxRate_, this.scaleTime_,
					SceneType.COMBAT,
					this.target_, this.end_, ZGroup.PARTICLES);
			SceneMgr.Instance.addSceneObject(this.drainObj_);
			this.currTime_ = 0.0f;
		}
		
		public override System.Object Clone()
		{
			return new BehaviorDrain(this);
		}

		/// <summary>
		/// finish is called before the beam is handed to the LimboMgr. The field is then cleared,
		/// so a second free does nothing.
		/// </summary>
		public override void free() 
		{ 
			if (drainObj_ != null)
			{
				Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
				this.drainObj_.finish();
				limboMgr.sendUpdatedObj(this.drainObj_);
				this.drainObj_ = null;
			}
		}
	}
	
	/// <summary>
	/// Moves the projectile onto the target and kills it on its first update, leaving only an
	/// optional one-shot graphic behind.
	/// </summary>
	public class BehaviorInstant : Behavior
	{
		private Gfx.Graphic gfx_;
		private Vector2 pos_;
		
		public BehaviorInstant() : base()
		{
			this.gfx_ = null;
		}
		public BehaviorInstant(
			Gfx.Graphic graphic) : base()
		{
			// The graphic is cloned, so the caller's instance is never the one that free releases.
			this.gfx_ = graphic.Clone() as Gfx.Graphic;
		}
		
		protected BehaviorInstant(BehaviorInstant o) : base(o)
		{
			if (o.gfx_ != null)
			{
				this.gfx_ = o.gfx_.Clone() as Gfx.Graphic;
			}
			else
			{
				this.gfx_ = null;
			}
			this.pos_ = o.pos_;	
		}
		
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> list = new List<Loadable>();
			list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("Graphic",
				LoadableUtil.SetVarByNameCallback<BehaviorInstant, Gfx.Graphic>(
					"gfx_")));
			return list;
		}
		
		/// <summary>
		/// Each call spawns the graphic at the target with a z index equal to its y and gives it to
		/// the LimboMgr as finishable. It then kills the projectile, so this body normally runs
		/// once.
		/// </summary>
		public override void update(float elaspedTime)
		{
			this.pos_ = proj_.target_.getTargetPos();
			proj_.moveTo(this.pos_);
			if(this.gfx_ != null)
			{
				GraphicSceneObject gfxObj = new GraphicSceneObject(this.gfx_, SceneType.COMBAT, this.pos_, ZGroup.PARTICLES, this.pos_.y);
				SceneMgr.Instance.addSceneObject(gfxObj);
				Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
				limboMgr.sendFinishableObj(gfxObj);
			}
			proj_.forceDeath();
		}
		
		public override System.Object Clone()
		{
			return new BehaviorInstant(this);
		}

		/// <summary>
		/// gfx_ is released and nulled, so a repeated free skips it.
		/// </summary>
		public override void free() 
		{ 
			if (this.gfx_ != null)
			{
				this.gfx_.free();
				this.gfx_ = null;
			}
		}
	}
	
	/// <summary>
	/// Keeps the projectile at the target for duration_ seconds, optionally showing a graphic that
	/// is placed once in init.
	/// </summary>
	public class BehaviorPersistent : Behavior
	{
		private Gfx.Graphic gfx_;
		private Gfx.GraphicSceneObject sceneObj_;
		private float duration_;
		private float currTime_;
		private Vector2 pos_ = new Vector2();
		/// <summary>
		/// The constructors leave fadeOut_ false and fadeOutTime_ zero. Only loaded data gets the
		/// GetLoadableParams defaults of true and 1.0.
		/// </summary>
		private bool fadeOut_;
		private float fadeOutTime_;
		
		private BehaviorPersistent() : base() {}
		public BehaviorPersistent(
			float duration) : this(duration, null){}
		public BehaviorPersistent(
			float duration, 
			Gfx.Graphic graphic) : base()
		{
			if (graphic != null)
			{
				this.gfx_ = graphic.Clone() as Gfx.Graphic;
			}
			else
			{
				this.gfx_ = null;
			}
			this.duration_ = duration;
			this.currTime_ = 0.0f;
		}
		/// <summary>
		/// Unlike BehaviorDrain, the clone keeps currTime_, so elapsed time carries over. sceneObj_
		/// is not copied; init creates it.
		/// </summary>
		protected BehaviorPersistent(BehaviorPersistent o) : base(o)
		{
			if (o.gfx_ != null)
			{
				this.gfx_ = o.gfx_.Clone() as Gfx.Graphic;
			}
			else
			{
				this.gfx_ = null;
			}
			this.duration_ = o.duration_;
			this.currTime_ = o.currTime_;
			this.fadeOut_ = o.fadeOut_;
			this.fadeOutTime_ = o.fadeOutTime_;
		}
		
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> list = new List<Loadable>();
			list.Add(LoadableFloat.CreateInstance("Duration", 2.0f,
				LoadableUtil.SetVarByNameCallback<BehaviorPersistent, float>(
					"duration_")));
			list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("Graphic",
				LoadableUtil.SetVarByNameCallback<BehaviorPersistent,
						Gfx.Graphic>("gfx_")));
			list.Add(LoadableBool.CreateInstance("FadeOut", true,
				LoadableUtil.SetVarByNameCallback<BehaviorPersistent, bool>(
					"fadeOut_")));
			list.Add(LoadableFloat.CreateInstance("FadeOutTime", 1.0f,
				LoadableUtil.SetVarByNameCallback<BehaviorPersistent, float>(
					"fadeOutTime_")));
			return list;
		}
		
		public override void update(float elaspedTime)
		{
			this.currTime_ += elaspedTime;
			// With duration 2.0 and 0.5 s steps, death comes on the fourth update, when currTime_
			// reaches 2.0. The scene object is sent to limbo to fade over fadeOutTime_ or to
			// finish, and sceneObj_ is nulled so free will not release it as well.
			if (this.currTime_ >= this.duration_)
			{
				proj_.forceDeath();
				if (this.sceneObj_ != null)
				{
					Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
					if (this.fadeOut_)
					{
						limboMgr.sendFadableObj(
							this.sceneObj_,
							this.fadeOutTime_);
					}
					else
					{
						limboMgr.sendFinishableObj(this.sceneObj_);
					}
					this.sceneObj_ = null;
				}
			}
		}
		
		public override void init() 
		{ 
			// The position is set once, at init, and the z index follows the target's y.
			this.pos_ = proj_.target_.getTargetPos();
			proj_.moveTo(this.pos_);
			if(this.gfx_ != null)
			{
				this.sceneObj_= new GraphicSceneObject(gfx_, SceneType.COMBAT, 
					this.pos_, ZGroup.PARTICLES, this.pos_.y);
				SceneMgr.Instance.addSceneObject(this.sceneObj_);
			}
		}
		
		/// <summary>
		/// No descriptions are given; a fresh empty list is returned each call.
		/// </summary>
		public override List<Description> getDescriptions(IStat stats)
		{
			List<Description> descriptions = new List<Description>();
			return descriptions;
		}
		
		public override System.Object Clone()
		{
			BehaviorPersistent behavior = new BehaviorPersistent(this);
			return behavior;
		}

		/// <summary>
		/// sceneObj_ is non-null here only if the projectile was freed before duration_ ran out.
		/// </summary>
		public override void free() 
		{ 
			if (this.gfx_ != null)
			{
				this.gfx_.free();
			}
			
			if (this.sceneObj_ != null)
			{
				this.sceneObj_.free();
			}
		}
	}
	
	/// <summary>
	/// Moves the projectile toward its target at movSpd_ units per second and kills it on arrival,
	/// optionally turning the graphic to face the target.
	/// </summary>
	public class BehaviorTrack : Behavior
	{
		private GraphicSceneObject sceneObj_;
		private Vector2 pos_ = new Vector2();
		/// <summary>
		/// Holds the vector from the projectile to the target, then its unit direction after
		/// Normalize.
		/// </summary>
		private Vector2 dist_ = new Vector2();
		private float movSpd_;
		private bool orient_;
			
		private BehaviorTrack() : base() {}
		public BehaviorTrack(
			Gfx.Graphic graphic, 
			float moveSpeed) : this(graphic, moveSpeed, false){}
		public BehaviorTrack(
			Gfx.Graphic graphic, 
			float moveSpeed,
			bool orient) : base()
		{
			// The scene object is built up front and added to the scene only in init.
			this.sceneObj_= new GraphicSceneObject(graphic, SceneType.COMBAT, ZGroup.PARTICLES);
			this.movSpd_ = moveSpeed;
			this.orient_ = orient;
		}
		/// <summary>
		/// The scene object is cloned, so every projectile moves its own copy.
		/// </summary>
		private BehaviorTrack(BehaviorTrack o) : base(o)
		{
			this.movSpd_ = o.movSpd_;
			if (o.sceneObj_ != null)
			{
				this.sceneObj_ = o.sceneObj_.Clone() as GraphicSceneObject;
			}
			this.orient_ = o.orient_;
			this.pos_ = o.pos_;
			this.dist_ = o.dist_;
		}
		
		private static List<Loadable> GetLoadableParams()
		{
			List<Loadable> list = new List<Loadable>();
			list.Add(LoadableObject.CreateInstance<Gfx.Graphic>("Graphic",
				SetGraphic));
			list.Add(LoadableFloat.CreateInstance("MoveSpeed", 150.0f,
			 	LoadableUtil.SetVarByNameCallback<BehaviorTrack, float>(
			 		"movSpd_")));
			list.Add(LoadableBool.CreateInstance("Orient", true,
				LoadableUtil.SetVarByNameCallback<BehaviorTrack, bool>(
					"orient_")));
			return list;
		}
		/// <summary>
		/// Loader callback for Graphic. It builds the scene object from the loaded graphic without
		/// a z group and then frees the graphic, keeping only the scene object. A null value leaves
		/// sceneObj_ as it was.
		/// </summary>
		private static void SetGraphic(object target, Gfx.Graphic val)
		{
			if (val != null)
			{
				BehaviorTrack behavior = target as BehaviorTrack;
				behavior.sceneObj_ = new GraphicSceneObject(val, SceneType.COMBAT);
				val.free();	
			}
		}
		
		public override void update(float elaspedTime)
		{
			this.pos_ = proj_.getPosition();
			this.dist_ = proj_.target_.getTargetPos();
			this.dist_ -= this.pos_;
			if (this.orient_)
			{
				// Gives the angle in degrees from the +x axis. A target straight above (dist_ 0,1)
				// gives 90, and one to the left gives 180.
				float ang = Mathf.Atan2(this.dist_.y, this.dist_.x) * 180.0f / Mathf.PI;
				if (this.sceneObj_ != null)
				{
					this.sceneObj_.setOrientation(ang);
				}
				this.proj_.setOrientation(ang);
			}
			float distMag = this.dist_.magnitude;
			this.dist_.Normalize();
			
			// With movSpd_ 150 and 0.02 s the step is 3. If the target is 10 away the projectile
			// moves 3. If it is 2 away it moves the full 2 onto the target and is killed. At zero
			// distance the normalized direction is zero and the projectile dies where it is.
			if (distMag > this.movSpd_ * elaspedTime)
			{
				distMag = this.movSpd_ * elaspedTime;
			}
			else
			{
				proj_.forceDeath();
			}
			this.pos_ = this.pos_ + distMag * this.dist_;
			proj_.moveTo(this.pos_);
			if (this.sceneObj_ != null)
			{
				this.sceneObj_.moveTo(this.pos_);
				// The z group is set here and in init, since SetGraphic creates the object without
				// one. The z index follows y.
				this.sceneObj_.setZGroup(ZGroup.PARTICLES);
				this.sceneObj_.setZIndex(this.pos_.y);
			}
		}
		
		/// <summary>
		/// The projectile's current position is used, and orientation is set before the first
		/// update. restart is called before the scene object is added to the scene.
		/// </summary>
		public override void init()
		{
			if (this.sceneObj_ != null)
			{
				this.pos_ = proj_.getPosition();
				if (this.orient_)
				{
					this.dist_ = proj_.target_.getTargetPos();
					this.dist_ -= this.pos_;
					float ang = Mathf.Atan2(this.dist_.y, this.dist_.x) * 180.0f / Mathf.PI;
					this.sceneObj_.setOrientation(ang);
				}
				this.sceneObj_.moveTo(this.pos_);
				this.sceneObj_.setZGroup(ZGroup.PARTICLES);
				this.sceneObj_.setZIndex(this.pos_.y);
				this.sceneObj_.restart();
				SceneMgr.Instance.addSceneObject(this.sceneObj_);
			}
		}
		
		public override System.Object Clone()
		{
			BehaviorTrack behavior = new BehaviorTrack(this);
			return behavior;
		}

		/// <summary>
		/// If the object is still in the scene, it is handed to the LimboMgr to finish. Otherwise
		/// it is freed directly.
		/// </summary>
		public override void free() 
		{ 
			if (this.sceneObj_ != null && this.sceneObj_.inScene())
			{
				Limbo.LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
				limboMgr.sendFinishableObj(this.sceneObj_);
			}
			else if (this.sceneObj_ != null)
			{
				this.sceneObj_.free();
			}
		}
	}
}
