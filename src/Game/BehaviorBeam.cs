/*
 * Drives a beam projectile made of two parts: a rectangle from the shooter outward that serves as
 * the projectile's collision shape, and a tiled line graphic that fades in. init measures the
 * direction, takes the beam length from the projectile's RNG stat snapshot given length_, builds
 * the shape and graphic, and adds the graphic at zero alpha. update re-aims both each frame and
 * kills the projectile once duration_ has elapsed. free hands the graphic to the limbo manager to
 * fade out over 0.25 seconds.
 */
using Loading;
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

namespace Game {
	public class BehaviorBeam : Behavior {
		/// <summary>
		/// A single polygon shared by all beams; every call resets, orients and places it before
		/// passing it to setShape.
		/// </summary>
		static readonly Collision.CollisionPoly Rect = new Collision.CollisionPoly (0.0f, 0.0f, 0.0f, 0.0f, false);

		static readonly float FADE_IN_TIME = 0.2f;
		
		UnityEngine.Color color_;
		float length_;
		float effLength_;
		float duration_;
		
		Gfx.GraphicSceneObject sceneObj_;
		
		float currTime_;
		
		UnityEngine.Vector2 start_;
		UnityEngine.Vector2 end_;

		private BehaviorBeam() {
		}
		
		public BehaviorBeam(float beamLength, UnityEngine.Color beamColor, float duration) {
			color_ = beamColor;
			length_ = beamLength;
			duration_ = duration;
		}
		
		/// <summary>
		/// Copies the configuration and a clone of the scene object; currTime_ and the endpoints
		/// keep their defaults in the copy until init sets them.
		/// </summary>
		protected BehaviorBeam(BehaviorBeam o) : base(o) {
			color_ = o.color_;
			length_ = o.length_;
			duration_ = o.duration_;
			effLength_ = o.effLength_;
			
			if (o.sceneObj_ != null) {
				sceneObj_ = o.sceneObj_.Clone() as Gfx.GraphicSceneObject;
			}
		}

		private static List<Loadable> GetLoadableParams() {
			var p = new List<Loadable>();
			p.Add (LoadableColor.CreateInstance (
				"BeamColor", UnityEngine.Color.black, 
				Loading.LoadableUtil.SetVarByNameCallback<BehaviorBeam, UnityEngine.Color>("color_")
			));
			p.Add (LoadableFloat.CreateInstance (
				"BeamLength", 100f, 
				Loading.LoadableUtil.SetVarByNameCallback<BehaviorBeam, float>("length_")
			));
			p.Add (LoadableFloat.CreateInstance (
				"BeamDuration", 0.5f, 
				Loading.LoadableUtil.SetVarByNameCallback<BehaviorBeam, float>("duration_")
			));
			return p;
		}
		
		public override void update(float elapsedTime) {
			currTime_ += elapsedTime;
			start_ = proj_.shooterTgt_.getTargetPos();
			end_ = proj_.target_.getTargetPos();
			end_.x -= start_.x;
			end_.y -= start_.y;
			float effLength = end_.magnitude;
			end_.Normalize();
			// A zero offset stays zero after Normalize, so x is forced to 1 to give a direction
			// along positive x.
			if (effLength == 0.0f) {
				end_.x = 1.0f;
			}
			float orientation = Math.Vector2Util.GetOrientation(end_);
			
			// The rectangle runs from 0 to the beam length along its axis and 2.5 to each side,
			// then is rotated and moved to the shooter.
			Rect.reset(0.0f, effLength_, -2.5f, 2.5f, false);
			Rect.setOrientation(orientation);
			Rect.moveTo(start_);
			
			proj_.setShape(Rect);
			
			// Negative orientations are wrapped for the scene object; for example, -90 becomes
			// 270.
			if (orientation < 0f) {
				orientation += 360;
			}
			
			sceneObj_.setOrientation(orientation);
			sceneObj_.moveTo(start_);
			// Alpha ramps up over FADE_IN_TIME: at 0.1 s it is 0.5, and after 0.2 s the ratio goes
			// above 1.
			sceneObj_.setAlpha(currTime_ / FADE_IN_TIME);
			
			// Duration is measured from init, where currTime_ is reset to zero.
			if (currTime_ >= duration_) {
				proj_.forceDeath ();
			}
		}

		public override void init() {
			currTime_ = 0f;
			start_ = proj_.shooterTgt_.getTargetPos();
			end_ = proj_.target_.getTargetPos();
			end_.x -= start_.x;
			end_.y -= start_.y;
			effLength_ = end_.magnitude;
			end_.Normalize();
			if (effLength_ == 0.0f) {
				end_.x = 1.0f;
			}
			float orientation = Math.Vector2Util.GetOrientationRad(end_);
			effLength_ = proj_.statSnapshot_.getValue(StatType.RNG, length_);
			
			Rect.reset(0.0f, effLength_, -2.5f, 2.5f, false);
			Rect.setOrientation(orientation);
			Rect.moveTo(start_);
			
			proj_.setShape(Rect);
			
			if (orientation < 0f) {
				orientation += 360;
			}
			
			// A line from the origin to the beam length on x; the scene object's orientation and
			// position point it from the shooter.
			List<UnityEngine.Vector2> verts =  Util.ListUtil.Create (Math.Vector2Util.ZERO, 
			                                     new UnityEngine.Vector2 (effLength_, 0.0f));
			var graphic = new Gfx.TiledGraphic (verts, Gfx.TiledGraphic.FAKE_AA_MATERIAL, 1.5f, color_);
			sceneObj_ = 
				new Gfx.GraphicSceneObject(graphic, 
				                           Scene.SceneType.COMBAT, start_, 
				                           Scene.ZGroup.TOWERS, 
				                           start_.y);
			sceneObj_.setOrientation(orientation);
			// Starts invisible so that update's fade-in begins at zero.
			sceneObj_.setAlpha(0.0f);
			
			Scene.SceneMgr.Instance.addSceneObject(sceneObj_);
		}
		
		public override object Clone() {
			return new BehaviorBeam(this);
		}

		public override void free() {
			if (sceneObj_ != null) {
				var limboMgr = GameMgr.Instance.getLimboMgr();
				limboMgr.sendFadableObj(sceneObj_, 0.25f);
				// Cleared so that a second free does nothing.
				sceneObj_ = null;
			}
		}
	}
}
