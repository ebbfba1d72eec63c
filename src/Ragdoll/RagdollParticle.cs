using UnityEngine;

/**
@mainpage RagdollMgr Documentation
@section intro_sec Introduction
Documentation can be found in RagdollMgr.cs.
*/
namespace Ragdoll
{
	/**
	 * Class containing the basic information about a single particle.
	 */
	public class RagdollParticle {
		/// <summary>The pixel distance the graphic of a particle will stretch per speed in pixels.</summary>
		public const float GRAPHIC_STRETCH_SPEED = 65f;
		/// <summary>The next particle in the list.</summary>
		internal RagdollParticle next_;
		/// <summary>The time (in seconds) the particle should be faded out.</summary>
		internal float killTime_;
		/// <summary>The time (in seconds) the particle will live.</summary>
		internal float lifeTime_;
		/// <summary>The time (in seconds) the particle was killed, float.MaxValue if no death time is assigned.</summary>
		internal float deathTime_;
		/// <summary>The speed (px/s) of the particle.</summary>
		internal float speed_;
		/// <summary>The current position of the particle.</summary>
		internal Vector2 pos_;
		/// <summary>The direction of the particle.</summary>
		internal Vector2 dir_;
		/// <summary>The current force being applied on the particle.</summary>
		internal Vector2 force_;
		/// <summary>Setting this to true will turn off friction calculation for current timeStep.</summary>
		internal bool ignoreFriction_;

		/// <summary>Constructor.</summary>
		public RagdollParticle(float lifeTime, float killTime, Vector2 pos, Vector2 spd) {
			// The supplied speed vector is split into magnitude and unit direction; a zero vector
			// gives speed 0.
			this.lifeTime_ = lifeTime;
			this.killTime_ = killTime;
			// float.MaxValue marks that no death time has been given yet.
			this.deathTime_ = float.MaxValue;
			this.pos_ = pos;
			this.dir_ = spd;
			this.speed_ = this.dir_.magnitude;
			this.dir_.Normalize();
			this.force_.x = this.force_.y = 0f;
			this.ignoreFriction_ = false;
		}

		/// <summary>
		/// Leaves every field at its default, including deathTime_ 0 rather than float.MaxValue.
		/// </summary>
		public RagdollParticle()
		{
		}
	}
}
