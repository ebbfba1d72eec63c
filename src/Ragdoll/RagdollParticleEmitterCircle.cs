using UnityEngine;
using Math;
using Collision;
using Util;

/**
@mainpage RagdollMgr Documentation
@section intro_sec Introduction
Documentation can be found in RagdollMgr.cs.
*/
namespace Ragdoll
{
	/**
	 * Emitter that spawns particles inside a circle, moving away from its center.
	 */
	public class RagdollParticleEmitterCircle : RagdollParticleEmitter
	{
		/// <summary>Radius of the emittion circle.</summary>
		private float radius_;
		/// <summary>Scale of the speed of the emittion.</summary>
		private Range initialSpeed_;
		/// <summary>The output position of a particle.</summary>
		private Vector2 emitPos_;
		/// <summary>The output direction of a particle.</summary>
		private Vector2 emitSpd_;
		
		public RagdollParticleEmitterCircle(float radius, Range initialSpeed) {
			this.radius_ = radius;
			this.initialSpeed_ = initialSpeed;
		}

		public override float getSpeed() {
			// The random draw is independent of the one used for emitted particles.
			float rand = MathUtil.Rand();
			return this.initialSpeed_.getValue(rand) * scale_;
		}

		internal override RagdollParticle emit(float lifeTime, float killTime) {
			// Radial Distribution.
			float rDist = MathUtil.Rand();
			// The radius is scaled linearly by a uniform draw, so particles gather toward the
			// centre.
			float cDist = MathUtil.Rand() * this.radius_ * scale_;
			// Speed comes from its own draw, independent of the spawn distance.
			float iSpeed = this.initialSpeed_.getValue(rDist) * scale_;
			
			
			// Linear Distribution.
			float angleD = MathUtil.Rand() * 360f;
			float angleR = angleD * Mathf.Deg2Rad;
			
			float cosine = Mathf.Cos(angleR);
			float sine = Mathf.Sin(angleR);
			
			this.emitPos_.x = cosine * cDist + this.pos_.x;
			this.emitPos_.y = sine * cDist + this.pos_.y;
			// Particles move directly away from the centre at the same angle they were placed.
			this.emitSpd_.x = cosine * iSpeed;
			this.emitSpd_.y = sine * iSpeed;
			
			RagdollParticle part = new RagdollParticle(lifeTime, killTime, this.emitPos_, this.emitSpd_);
			return part;
		}

		public override object Clone()
		{
			// Only radius and speed range are copied; scale resets to 1 and position and angle to
			// zero.
			RagdollParticleEmitterCircle clone = new RagdollParticleEmitterCircle(radius_, initialSpeed_);
			return clone;
		}
	}
}
