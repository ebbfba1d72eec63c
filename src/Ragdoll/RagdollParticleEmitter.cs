using UnityEngine;
using Math;
using Collision;

/**
@mainpage RagdollMgr Documentation
@section intro_sec Introduction
Documentation can be found in RagdollMgr.cs.
*/
namespace Ragdoll
{
	/**
	 * Class containing the information necessary to emit all particles.
	 */
	public abstract class RagdollParticleEmitter
	{
		/// <summary>Position offset from the particle object's (center) position.</summary>
		protected Vector2 pos_;
		/// <summary>Rotation offset from the particle object's rotation.</summary>
		protected float angle_;
		/// <summary>Multiplier to the size of the spawn area and the speed of the particles (relative to 1.0).</summary>
		protected float scale_ = 1;

		/// <summary>
		/// The emitter's position and angle are offsets from its particle object.
		/// </summary>
		public RagdollParticleEmitter() { }

		public void move(Vector2 dist) {
			this.pos_ += dist;
		}
		public void moveTo(Vector2 pos) {
			this.pos_ = pos;
		}
		public Vector2 getPosition() {
			return this.pos_;
		}
		public void rotate(float angle) {
			this.angle_ += angle;
		}
		public void rotateTo(float angle) {
			this.angle_ = angle;
		}

		/// <summary>
		/// Each call may return a new value, as the circle emitter draws a random speed.
		/// </summary>
		public abstract float getSpeed();
		public void setScale(float scale) {
			this.scale_ = scale;
		}
		public float getScale() {
			return this.scale_;
		}
		/**
		 * Create one single general particle instance to be added onto the particle object.
		 *
		 * lifeTime: the time (seconds) until the particle death counting from creation.
		 *
		 * killTime: the fade out time (seconds) of the particle to its death.
		 * killTime must not be inconsistent with the life time.
		 * For example, to give it 20% of fade out time before its death,
		 * lifeTime * 0.8 + killTime must equal to the total lifeTime.
		 *
		 * @param lifeTime The lifetime of the particle.
		 * @param killTime The amount of time to kill the particle with current actions.
		 * @return A new particle created.
		 */
		internal abstract RagdollParticle emit(float lifeTime, float killTime);
		/// <summary>
		/// Subclasses return a new emitter from their settings; position, angle and scale are not
		/// passed over.
		/// </summary>
		public abstract object Clone();
	}
}
