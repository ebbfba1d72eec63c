using UnityEngine;
using Scene;
using Collision;
using Gfx;
using Math;
using Util;
/**
@mainpage RagdollMgr Documentation

@section intro_sec Introduction

The RagdollMgr is a singleton class that takes care of everything related with the RagdollParticles.
This means not could you use regular particles but also create force fields and barriers for them to collide with.
There are predefined classes for easy access to particle emitters. It has multiple GraphicLevels to improve the number
of particles on screen while maintaining a good performance.
*/
namespace Ragdoll {
	/**
	 * A particle manager used to control all RAGDOLL particles and their behaviours.
	 */
	public class RagdollMgr : SceneObject {
		/// <summary>
		/// Lower bound for push forces; no code here reads it.
		/// </summary>
		private const float MIN_PUSH_FORCE = 20f;
		/// <summary>
		/// Speed above which a push stops adding linearly: the excess past max(speed, 250) is
		/// square-rooted. It also sets the thickness of the wall graphics.
		/// </summary>
		private const float SPD_ATTENUATION_LIMIT = 250f;
		/// <summary>The default shader used for rendering.</summary>
		private static UnityEngine.Shader DEFAULT_SHADER = UnityEngine.Shader.Find("Sprites/Default");

		/// <summary>The singleton instance of a global {@link RagdollMgr}.</summary>
		public static readonly RagdollMgr Instance = new RagdollMgr();
		
		// for checking shape collision
		private Collision.CollisionPoint currParticleShape_ = new Collision.CollisionPoint(Math.Vector2Util.ZERO);
		/// <summary>Holds all the dynamic external shapes as obstacles that the particles should collide with.</summary>
		private Collision.CollisionTree<RagdollObstacleShape> shapeObstacleTree_ = new Collision.CollisionTree<RagdollObstacleShape>(false);
		/// <summary>
		/// The particle currently handled by onCollision, set just before the collision tree query
		/// so the callback needs no closure.
		/// </summary>
		RagdollParticle currParticle_;
		/// <summary>Holds the current collision axis between particle and obstacle.</summary>
		private Vector2 axis_;
		/// <summary>Holds the current particle position.</summary>
		private Vector2 pos_;
		/// <summary>
		/// Default until setBounds is called, so the constructor builds its walls and places their
		/// graphics from an all-default box.
		/// </summary>
		private AABBox bounds_;
		/// <summary>Holds all RAGDOLL magnets that interact with the emitted particles.</summary>
		private RagdollMagnet magnets_ = new RagdollMagnet();
		/// <summary>Holds all static and hard shapes that the emitted particles collide with.</summary>
		private RagdollObstacleAABB obstacles_ = new RagdollObstacleAABB();
		/// <summary>Holds all emitted particles objects.</summary>
		private RagdollParticleObject objects_ = RagdollParticleObject.DUMMY;
		/// <summary>
		/// Chooses the soft and hard particle caps used in updateGraphics.
		/// </summary>
		internal RagdollGraphicLevel graphicLvl_ = RagdollGraphicLevel.MID;
		/// <summary>The UV coordinates of each vertex from the quads for graphics.</summary>
		private Vector2[] uvs_ = new Vector2[0];
		/// <summary>The colors of each vertex from the quads for graphics.</summary>
		private UnityEngine.Color32[] colors_ = new UnityEngine.Color32[0];
		/// <summary>The vertex coordinates of each vertex from the quads.</summary>
		private Vector3[] vertices_ = new Vector3[0];
		/// <summary>The vertex indices of each triangle from the quads.</summary>
		private int[] indices_ = new int[0];
		/// <summary>The walls surrounding the particles' area.</summary>
		private RagdollObstacle lWall_, rWall_, tWall_, bWall_;
		/// <summary>The graphic of the left and right walls.</summary>
		private VectorArt sideWallArt_;
		/// <summary>The graphic of the top and bottom walls.</summary>
		private VectorArt topWallArt_;
		/// <summary>The visible walls surrounding the particles' area.</summary>
		private GraphicSceneObject lWallObj_, rWallObj_, tWallObj_, bWallObj_;
		/// <summary>The GameObject used to render the particles.</summary>
		internal GameObject gameObj_;
		/// <summary>The Mesh used to render the particles.</summary>
		private Mesh mesh_;

		/// <summary>
		/// Mesh and renderer are created only in game mode, so mesh_ stays null elsewhere and
		/// render must not run there.
		/// </summary>
		private RagdollMgr() : base(SceneType.COMBAT, ZGroup.PARTICLES) {
			if (EditorUtilWrapper.IN_GAME_MODE) {
				gameObj_ = new GameObject("RagdollMgr", typeof (MeshRenderer), typeof (MeshFilter));
				Renderer r = gameObj_.GetComponent<Renderer>();
				MeshFilter mf = gameObj_.GetComponent<MeshFilter>();
				mesh_ = mf.mesh;
				r.material = new Material(DEFAULT_SHADER);
				r.material.mainTexture = ColorUtil.GetColorTexture(ColorUtil.WHITE);
				r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				r.receiveShadows = false;
				setGameObjRef(gameObj_);
			}
			// Each wall is a box reaching to float.MinValue or float.MaxValue on the outward
			// sides, so a particle that passes an edge is still inside a wall and is pushed back.
			AABBox b = new AABBox(float.MinValue, bounds_.l_, float.MinValue, float.MaxValue);
			lWall_ = this.createRagdollObstacle(b);
			b.reset(bounds_.r_, float.MaxValue, float.MinValue, float.MaxValue);
			rWall_ = this.createRagdollObstacle(b);
			b.reset(float.MinValue, float.MaxValue, float.MinValue, bounds_.t_);
			tWall_ = this.createRagdollObstacle(b);
			b.reset(float.MinValue, float.MaxValue, bounds_.b_, float.MaxValue);
			bWall_ = this.createRagdollObstacle(b);
			
			// Side walls are 2 * 250 wide and 2000 tall, top walls the reverse; each is centred
			// half its thickness outside the bounds edge, so the inner face lies on the edge.
			sideWallArt_ = new VectorArt(-SPD_ATTENUATION_LIMIT, SPD_ATTENUATION_LIMIT, -1000f, 1000f, ColorUtil.CLEAR, 0f, ColorUtil.BLACK);
			topWallArt_ = new VectorArt(-1000f, 1000f, -SPD_ATTENUATION_LIMIT, SPD_ATTENUATION_LIMIT, ColorUtil.CLEAR, 0f, ColorUtil.BLACK);
			lWallObj_ = new GraphicSceneObject(sideWallArt_, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.BORDERS);
			rWallObj_ = new GraphicSceneObject(sideWallArt_, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.BORDERS);
			tWallObj_ = new GraphicSceneObject(topWallArt_, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.BORDERS);
			bWallObj_ = new GraphicSceneObject(topWallArt_, SceneType.COMBAT, Vector2Util.ZERO, ZGroup.BORDERS);
			SceneMgr.Instance.addSceneObject(lWallObj_);
			SceneMgr.Instance.addSceneObject(rWallObj_);
			SceneMgr.Instance.addSceneObject(tWallObj_);
			SceneMgr.Instance.addSceneObject(bWallObj_);
			Vector2 m = new Vector2(bounds_.l_ - sideWallArt_.width_ * 0.5f, bounds_.center_.y);
			lWallObj_.moveTo(m);
			m.x = bounds_.r_ + sideWallArt_.width_ * 0.5f;
			rWallObj_.moveTo(m);
			m.x = bounds_.center_.x;
			m.y = bounds_.t_ - topWallArt_.height_ * 0.5f;
			tWallObj_.moveTo(m);
			m.y = bounds_.b_ + topWallArt_.height_ * 0.5f;
			bWallObj_.moveTo(m);

			// The manager adds itself to the scene last, after the wall graphics.
			SceneMgr.Instance.addSceneObject(this);
		}
		/**
		 * Sets the level at which all particles will be rendered.
		 *
		 * @param level The level of graphics of the RAGDOLL particles.
		 * @see RagdollGraphicLevel
		 */
		public void setGraphicLevel(RagdollGraphicLevel level) {
			this.graphicLvl_ = level;
		}
		/**
		 * Gets the level at which all particles will be rendered.
		 *
		 * @return The level of graphics used to render the RAGDOLL particles.
		 * @see RagdollGraphicLevel
		 */
		public RagdollGraphicLevel getGraphicLevel() {
			return this.graphicLvl_;
		}
		/**
		 * Sets the bounds of the area where the particles can move.
		 *
		 * @param bounds The bounds of the new area of effect.
		 * @param sceneType The scene the particles should belong to.
		 */
		public void setBounds(AABBox bounds, SceneType sceneType) {
			// A null zGroup keeps the walls' current depth group.
			this.setBounds(bounds, sceneType, null, true);
		}
		/**
		 * Sets the bounds of the area where the particles can move.
		 *
		 * @param bounds The bounds of the new area of effect.
		 * @param sceneType The scene the particles should belong to.
		 * @param zGroup The depth group the particles should belong to.
		 */
		public void setBounds(AABBox bounds, SceneType sceneType, ZGroup zGroup) {
			this.setBounds(bounds, sceneType, zGroup, true);
		}
		/**
		 * Sets the bounds of the area where the particles can move.
		 *
		 * @param bounds The bounds of the new area of effect.
		 * @param sceneType The scene the particles should belong to.
		 * @param zGroup The depth group the particles should belong to.
		 * @param showBounds The flag to set visibility of the bounds.
		 */
		public void setBounds(AABBox bounds, SceneType sceneType, ZGroup zGroup, bool showBounds) {
			this.bounds_ = bounds;
			this.setSceneType(sceneType);
			// The old walls must be unlinked before new ones are added, or the previous edges
			// would keep colliding.
			this.lWall_.free();
			this.rWall_.free();
			this.tWall_.free();
			this.bWall_.free();
			AABBox b = new AABBox(float.MinValue, this.bounds_.l_, float.MinValue, float.MaxValue);
			this.lWall_ = this.createRagdollObstacle(b);
			b.reset(this.bounds_.r_, float.MaxValue, float.MinValue, float.MaxValue);
			this.rWall_ = this.createRagdollObstacle(b);
			b.reset(float.MinValue, float.MaxValue, float.MinValue, this.bounds_.t_);
			this.tWall_ = this.createRagdollObstacle(b);
			b.reset(float.MinValue, float.MaxValue, this.bounds_.b_, float.MaxValue);
			this.bWall_ = this.createRagdollObstacle(b);
			// The y comes from the bounds argument, which was just copied into bounds_, so both
			// give the same value.
			Vector2 m = new Vector2(this.bounds_.l_ - this.sideWallArt_.width_ * 0.5f, bounds.center_.y);
			this.lWallObj_.moveTo(m);
			m.x = this.bounds_.r_ + this.sideWallArt_.width_ * 0.5f;
			this.rWallObj_.moveTo(m);
			m.x = this.bounds_.center_.x;
			m.y = this.bounds_.t_ - this.topWallArt_.height_ * 0.5f;
			this.tWallObj_.moveTo(m);
			m.y = this.bounds_.b_ + this.topWallArt_.height_ * 0.5f; 
			this.bWallObj_.moveTo(m);
			// Only the wall graphics change depth group; the particle mesh keeps its own.
			if (zGroup != null) {
				this.lWallObj_.setZGroup(zGroup);
				this.rWallObj_.setZGroup(zGroup);
				this.tWallObj_.setZGroup(zGroup);
				this.bWallObj_.setZGroup(zGroup);
			}
			this.lWallObj_.setVisible(showBounds);
			this.rWallObj_.setVisible(showBounds);
			this.tWallObj_.setVisible(showBounds);
			this.bWallObj_.setVisible(showBounds);
		}
		/**
		 * Gets the RAGDOLL area of effect.
		 *
		 * @return The bounds of the area of effect.
		 */
		public AABBox getBounds() {
			return this.bounds_;
		}
		/**
		 * Checks if a given position is inside the area of effect.
		 *
		 * @param pos The global x and y value to check against.
		 * @return Whether the position is inside the bounds or not.
		 */
		public bool insideBounds(Vector2 pos) {
			return this.bounds_.containsPos(pos);
		}
		/**
		 * Collision check with the RAGDOLL bounds.
		 *
		 * @param bounds The AABB you want to check against the bounds.
		 * @return Whether the rect collided with the bounds or not.
		 */
		public bool collidesWithBounds(AABBox bounds) {
			// Requires an overlap of more than 1 unit on every axis; touching or grazing edges
			// count as no collision. Top is the smaller y, bottom the larger.
			return bounds_.r_ - bounds.l_ > 1f && bounds.r_ - bounds_.l_ > 1f && bounds_.b_ - bounds.t_ > 1f && bounds.b_ - bounds_.t_ > 1f;
		}
		/**
		 * Creates a new RAGDOLL magnet.
		 *
		 * @param pos The global x and y position of the magnet on the screen.
		 * @param radius The radius of the magnet's area of effect.
		 * @param force The magnet's force that it applied to the particles.
		 * @return The RAGDOLL magnet that was created.
		 */
		public RagdollMagnet createRagdollMagnet(Vector2 pos, float radius, float force) {
			RagdollMagnet r = new RagdollMagnet(pos, radius, force);
			// Lists are circular with a sentinel head; adding before the head appends at the tail.
			this.magnets_.addBefore(r);
			return r;
		}
		/**
		 * Creates a new RAGDOLL obstacle.
		 *
		 * @param bounds The bounds coordinates of the obstacle.
		 * @return The RAGDOLL obstacle that was created.
		 */
		public RagdollObstacle createRagdollObstacle(AABBox bounds) {
			RagdollObstacleAABB r = new RagdollObstacleAABB(bounds);
			this.obstacles_.addBefore(r);
			return r;
		}
		/**
		 * Creates a new RAGDOLL obstacle.
		 *
		 * @param shape The shape of the obstacle.
		 * @return The RAGDOLL obstacle that was created.
		 */
		public RagdollObstacle createRagdollObstacle(CollisionShape shape) {
			RagdollObstacleShape r = new RagdollObstacleShape(shape);
			// Shape obstacles sit in a collision tree rather than the box list, so they are
			// queried by overlap instead of scanned.
			this.shapeObstacleTree_.addObject(r);
			return r;
		}
		/**
		 * Creates a new RAGDOLL particle generator for emission from the specified object.
		 *
		 * The created generator will, by default, be placed at [x, y] = [0, 0] local to the particle manager.
		 *
		 * @param type The type of particle to be generated.
		 * @return The generator that was created.
		 * @see RagdollParticleType
		 */
		public RagdollParticleObject createRagdollParticleObject(RagdollParticleType type) {
			return this.createRagdollParticleObject(type, default(Vector2));
		}
		/**
		 * Creates a new RAGDOLL particle generator for emission from the specified object.
		 *
		 * @param type The type of particle to be generated.
		 * @param pos The position of the particle object.
		 * @return The generator that was created.
		 * @see RagdollParticleType
		 */
		public RagdollParticleObject createRagdollParticleObject(RagdollParticleType type, Vector2 pos) {
			RagdollParticleObject p = new RagdollParticleObject(type, this, pos);
			this.objects_.addBefore(p);
			return p;
		}
		/**
		 * Push particles away from a certain position. Only particles within the specified radius will be affected.
		 *
		 * @param pos The position to push particles away from.
		 * @param radius Particles within this radius will be pushed away from the position.
		 * @param force The force to push the particles away with.
		 */
		public void applyForcePush(Vector2 pos, float radius, float force) {
			// A 180 degree cone takes the branch without any angle check, so the push acts in
			// every direction.
			this.applyForcePush(pos, radius, force, 0, 180);
		}
		/**
		 * Push particles away from a certain position by a certain cone degree and angle.
		 *
		 * @param pos The position to push particles away from.
		 * @param radius Particles within this radius will be pushed away from the position.
		 * @param force The force to push the particles away with.
		 * @param coneDir The cone direction between 0 and 360 degrees.
		 * @param coneAngle The degree of cone angle between 0 and 180 degrees.
		 */
		public void applyForcePush(Vector2 pos, float radius, float force, float coneDir, float coneAngle) {
			// Distances are compared squared to avoid a square root for particles out of range.
			float r = radius * radius;
			if (coneAngle < 180) {
				// Brings negative directions into [0, 360); for example -90 becomes 270.
				coneDir = (coneDir + 360) % 360;
				for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				// Particle lists end at null and start after a head node.
				for (RagdollParticle p = obj.particles_.next_; p != null; p = p.next_) {
						this.axis_ = p.pos_ - pos;
						float m = this.axis_.x * this.axis_.x + this.axis_.y * this.axis_.y;
						bool b = r > m;
						if (b) {
							float angleToPart = Mathf.Atan2(this.axis_.y, this.axis_.x);
							angleToPart *= Mathf.Rad2Deg;
							angleToPart = (angleToPart + 360) % 360;
							// Folds the difference to the shortest arc in [0, 180]; for example
							// 350 against 10 gives 340 and then 20.
							float angle = angleToPart - coneDir;
							if (angle < 0)
								angle = -angle;
							if (angle > 180)
								angle = 360 - angle;
							if (angle < coneAngle) {
								// Force falls linearly with squared distance, from the full force
								// at the centre to 0 at the radius; at half the radius it is 0.75
								// * force.
								float l = (1 - m / r) * force;
								// A particle exactly on the centre keeps a zero axis and gets no
								// push instead of a division by zero.
								if (m != 0f) {
									float s = Mathf.Sqrt(m);
									this.axis_ /= s;
								}
								// Velocity is rebuilt from direction times speed, the push is
								// added, and the result is split back into speed and unit
								// direction.
								p.dir_ = p.dir_ * p.speed_ + this.axis_ * l;
								float t = p.dir_.magnitude;
								// Damps large pushes: speed 100 pushed to 350 becomes 250 +
								// sqrt(350 - 250) = 260. Slowing down and speeds up to 250 are
								// left untouched.
								if (t > p.speed_ && t > SPD_ATTENUATION_LIMIT) {
									float minVal = Mathf.Max(p.speed_, SPD_ATTENUATION_LIMIT);
									t = minVal + Mathf.Sqrt(t - minVal);
								}
								p.speed_ = t;
								p.dir_.Normalize();
							}
						}
					}
				}
			} else {
				for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				for (RagdollParticle p = obj.particles_.next_; p != null; p = p.next_) {
						this.axis_ = p.pos_ - pos;
						float m = this.axis_.sqrMagnitude;
						bool b = r > m;
						if (b) {
							float l = (1 - m / r) * force;
							if (m != 0f) {
								float s = Mathf.Sqrt(m);
								this.axis_ /= s;
							}
							p.dir_ = p.dir_ * p.speed_ + this.axis_ * l;
							float t = p.dir_.magnitude;
							if (t > p.speed_ && t > SPD_ATTENUATION_LIMIT) {
								float minVal = Mathf.Max(p.speed_, SPD_ATTENUATION_LIMIT);
								t = minVal + Mathf.Sqrt(t - minVal);
							}
							p.speed_ = t;
							p.dir_.Normalize();
						}
					}
				}
			}
		}
		/**
		 * Push particles away from a certain area. Only particles inside the shape will be affected.
		 *
		 * @param shape The area to push particles away from.
		 * @param force The force to push the particles away with.
		 */
		public void applyForcePush(Math.IArea shape, float force) {
			// The falloff uses the area's radius, so a particle inside the area but further out
			// than that radius gets a negative factor and is pulled in.
			float r = shape.getRadius();
			float r2 = r * r;
			pos_ = shape.getPosition();
			for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				for (RagdollParticle p = obj.particles_.next_; p != null; p = p.next_) {
					bool contains = shape.containsPos(p.pos_);
					if (contains) {
						this.axis_ = p.pos_ - pos_;
						float m = this.axis_.sqrMagnitude;
						// A particle on the area's position normalises to a zero axis and only
						// keeps its current velocity.
						this.axis_.Normalize();
						float l = (1 - m / r2) * force;
						p.dir_ = p.dir_ * p.speed_ + this.axis_ * l;
						float t = p.dir_.magnitude;
						if (t > p.speed_ && t > SPD_ATTENUATION_LIMIT) {
							float minVal = Mathf.Max(p.speed_, SPD_ATTENUATION_LIMIT);
							t = minVal + Mathf.Sqrt(t - minVal);
						}
						p.speed_ = t;
						p.dir_.Normalize();
					}
				}
			}
		}
		/**
		 * Updates the state of every particle. This includes removing dead particles, checking for
		 * collisions with obstacles, checking magnet pulls, adjusting positions due to gravity, etc.
		 *
		 * @param elapsedTime The time elapsed since the last frame in seconds.
		 */
		public void updateGraphics(float elapsedTime) {
			// Per-object updates come before collisions and magnets, so those act on the positions
			// after this frame's movement.
			for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				obj.updateGraphics(elapsedTime);
				for (RagdollParticle p = obj.particles_.next_; p != null; p = p.next_) {
					this.collideWithObstacles(p);
					this.collideWithShapes(p);
					this.handleMagnets(p, elapsedTime);
				}
			}
			// remove particles over hardLimit
			int total = this.getTotalParticles();
			// Over the hard cap, particles already fading out are removed first, then objects with
			// the least duration left give up the rest.
			int removeCount = total - this.graphicLvl_.hardLimit_;
			if (removeCount > 0) {
				// Total is reduced ahead of despawning, so the soft-limit pass below uses the
				// count after removal.
				total -= removeCount;
				// check despawn fadingOut particles
				removeCount = this.despawnFadingOutParticles(removeCount);
				while (removeCount > 0) {
					RagdollParticleObject nextObj = this.getNextParticleObjectToFinish();
					removeCount = nextObj.despawnParticles(removeCount);
				}
			}
			// fade out particles more than softLimit
			int totalFo = this.getTotalParticlesFadingOut();
			int totalO = total - totalFo;
			// Only solid particles count toward the soft cap; the excess is faded out instead of
			// removed at once.
			int removeInterval = totalO - this.graphicLvl_.softLimit_;
			while (removeInterval > 0) {
				RagdollParticleObject nextObj = this.getNextParticleObjectToFinishWithSolidParticles();
				removeInterval = nextObj.fadeParticlesOut(removeInterval);
			}
		}
		/**
		 * Despawn particles from the objects until zero or more particles specified are despawned.
		 */
		private int despawnFadingOutParticles(int particlesToDespawn) {
			// Takes fading particles from the object with the least duration left until enough are
			// removed or none remain, and returns how many are still owed.
			for (RagdollParticleObject nextObj = this.getNextParticleObjectWithFadingOutParticles(); nextObj != null && particlesToDespawn > 0; particlesToDespawn = nextObj.despawnFadingOutParticles(particlesToDespawn), nextObj = this.getNextParticleObjectWithFadingOutParticles());
			return particlesToDespawn;
		}
		/**
		 * Gets the next particle object to kill, based on its kill time.
		 * 
		 * @return The next particle object to kill.
		 */
		private RagdollParticleObject getNextParticleObjectToFinish() {
			float lowest = float.MaxValue;
			RagdollParticleObject result = null;
			for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				// Objects without particles are skipped, and the least duration left is chosen;
				// null is returned when no object qualifies.
				if (obj.particleCount_ > 0) {
					float left = obj.getDurationLeft();
					// must avoid particles that hasn't been assigned any duration
					if (left < lowest) {
						lowest = left;
						result = obj;
					}
				}
			}
			return result;
		}
		/**
		 * Gets the next particle object with fading out particles to kill, based on its kill time.
		 * 
		 * @return The next particle object to kill.
		 */
		private RagdollParticleObject getNextParticleObjectWithFadingOutParticles() {
			float lowest = float.MaxValue;
			RagdollParticleObject result = null;
			for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				if (obj.particlesFadingOut_ > 0) {
					float left = obj.getDurationLeft();
					// must avoid particles that hasn't been assigned any duration
					if (left < lowest) {
						lowest = left;
						result = obj;
					}
				}
			}
			return result;
		}
		/**
		 * Gets the next particle object with solid particles to kill, based on its kill time.
		 * 
		 * @return The next particle object to kill.
		 */
		private RagdollParticleObject getNextParticleObjectToFinishWithSolidParticles() {
			float lowest = float.MaxValue;
			RagdollParticleObject result = null;
			for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				// Only objects that still have a particle not fading out can be asked to fade
				// more.
				if (obj.particleCount_ > obj.particlesFadingOut_) {
					float left = obj.getDurationLeft();
					// must avoid particles that hasn't been assigned any duration
					if (left < lowest) {
						lowest = left;
						result = obj;
					}
				}
			}
			return result;
		}
		/**
		 * Checks whether the particle is colliding with the obstacles. If so adjusts the particle's
		 * movement accourdingly so that it does not get inside the obstacles.
		 *
		 * The obstacles' collision shapes should be rects for all RAGDOLL obstacles.
		 *
		 * @param particle The particle to check for collisions.
		 * @see RagdollParticle
		 */
		private void collideWithObstacles(RagdollParticle particle) {
			for (RagdollObstacleAABB obs = this.obstacles_.next_; obs != this.obstacles_; obs = obs.next_) {
					// Strict comparisons: a particle exactly on an edge is not inside.
					if (particle.pos_.x > obs.bounds_.l_ && particle.pos_.x < obs.bounds_.r_ && particle.pos_.y > obs.bounds_.t_ && particle.pos_.y < obs.bounds_.b_) {
						// determine which axis the particle is closer to the collision point
						float xDepth = particle.pos_.x < obs.bounds_.center_.x ? particle.pos_.x - obs.bounds_.l_ : obs.bounds_.r_ - particle.pos_.x;
						float yDepth = particle.pos_.y < obs.bounds_.center_.y ? particle.pos_.y - obs.bounds_.t_ : obs.bounds_.b_ - particle.pos_.y;
						if (xDepth < yDepth) {
							// avoid the particle to go deeper into the bounds from the x-axis
							this.axis_.x = 1;
							this.axis_.y = 0;
							// Subtracting twice the component mirrors it, and only when it points
							// into the box, so a particle already leaving is not turned back.
							float doubleDirX = particle.dir_.x * 2f;
							if (particle.pos_.x < obs.bounds_.center_.x) {
								if (doubleDirX > 0f) {
									particle.dir_.x -= doubleDirX;
								}
								this.axis_.x *= -xDepth;
							} else { // closer to right edge
								if (doubleDirX < 0f) {
									particle.dir_.x -= doubleDirX;
								}
								this.axis_.x *= xDepth;
							}
							// The correction goes into force_ for the particle's own update to
							// apply, so overlaps with several boxes add up.
							particle.force_.x += this.axis_.x;
						} else {
							// avoid the particle to go deeper into the bounds from the y-axis
							this.axis_.x = 0;
							this.axis_.y = 1;
							float doubleDirY = particle.dir_.y * 2f;
							if (particle.pos_.y < obs.bounds_.center_.y) {
								if (doubleDirY > 0f) {
									particle.dir_.y -= doubleDirY;
								}
								this.axis_.y *= -yDepth;
							} else { // closer to the bottom edge
								if (doubleDirY < 0f) {
									particle.dir_.y -= doubleDirY;
								}
								this.axis_.y *= yDepth;
							}
							particle.force_.y += this.axis_.y;
						}
					}
			}
		}
		/**
		 * Checks whether the particle is colliding with the obstacles. If so adjusts the particle's
		 * movement accourdingly so that it does not get inside the obstacles.
		 *
		 * @param particle The particle to check for collisions.
		 * @see RagdollParticle
		 */
		private void collideWithShapes(RagdollParticle particle) {
			currParticle_ = particle;
			currParticleShape_.reset(particle.pos_);
			shapeObstacleTree_.onCollisions(currParticleShape_, onCollision);
		}
		// a separate function here due to delegate allocation performance (new Action)
		private void onCollision(RagdollObstacleShape obstacle) {
			float depth = obstacle.getOverlapWithShape(currParticleShape_, ref axis_);
			// Pushes slightly past the overlap so a particle is not left exactly on the surface.
			depth *= 1.000001f;
			float preDot = Vector2Util.Dot(currParticle_.dir_, axis_);
			float doubleDot = preDot * 2f;
			// The side is chosen by projecting both positions onto the collision axis and
			// comparing them.
			if (Vector2Util.Dot(currParticle_.pos_, axis_) < Vector2Util.Dot(obstacle.pos_, axis_)) {
				// closer to another point on the obstacle
				if (doubleDot > 0f) {
					currParticle_.dir_ -= doubleDot * axis_;
				}
				axis_ *= -depth;
			} else {
				// closer to this point on the obstacle
				if (doubleDot < 0f) {
					currParticle_.dir_ -= doubleDot * axis_;
				}
				axis_ *= depth;
			}
			// Shape corrections add to force_ just like the box obstacles.
			currParticle_.force_ += axis_;
		}
		/**
		 * Checks whether the particle is colliding with any of the magnets. If so calculates the
		 * force vector and adjusts the direction of the particle's movement accordingly.
		 *
		 * @param particle The particle to check for collisions.
		 * @param elapsedTime The time elapsed since the last frame in seconds.
		 * @see RagdollParticle
		 */
		private void handleMagnets(RagdollParticle particle, float elapsedTime) {
			for (RagdollMagnet m = this.magnets_.next_; m != this.magnets_; m = m.next_) {
				// find the angle of force
				this.axis_ = m.pos_ - particle.pos_;
				float sqrMag = this.axis_.sqrMagnitude;
				// check within the magnet's range
				if (sqrMag < m.rSqrd_) {
					if (sqrMag != 0f) {
						sqrMag = Mathf.Sqrt(sqrMag);
						this.axis_ /= sqrMag;
					}
					// The pull is scaled by elapsed time, unlike pushes, which act once.
					particle.dir_ = particle.dir_ * particle.speed_ + this.axis_ * m.force_ * elapsedTime;
					particle.speed_ = particle.dir_.magnitude;
					particle.dir_.Normalize();
					// Friction is skipped for the frame so the pull is not cancelled.
					particle.ignoreFriction_ = true;
				}
			}
		}
		/**
		 * Writes all particles of all particle objects into the mesh used for rendering.
		 */
		public override void render(int offsetX, int offsetY)
		{
			// Each particle is drawn as one triangle of three vertices.
			int total = this.getTotalParticles(), verticesTotal = total * 3;
			// Vertex buffers only grow; unused tail entries keep old data, but the index array is
			// sized exactly so those are never drawn.
			if (this.uvs_.Length < verticesTotal) {
				this.uvs_ = new Vector2[verticesTotal];
				this.colors_ = new UnityEngine.Color32[verticesTotal];
				this.vertices_ = new Vector3[verticesTotal];
			}
			if (this.indices_.Length != verticesTotal) {
				this.indices_ = new int[verticesTotal];
			}
			int offset = 0;
			for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				offset = obj.updateMeshAsTri(offset, uvs_, colors_, vertices_, indices_);
			}
			// Clear comes first so the new triangles are never checked against an older, shorter
			// vertex array.
			mesh_.Clear();
			mesh_.vertices = vertices_;
			mesh_.triangles = indices_;
			mesh_.uv = uvs_;
			mesh_.colors32 = colors_;
		}
		/**
		 * Gets the total number of particles alive from all particle objects.
		 * 
		 * @return The total number of particles.
		 */
		private int getTotalParticles() {
			int total = 0;
			for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				total += obj.particleCount_;
			}
			return total;
		}
		/**
		 * Gets the total number of fading out particles alive from all particle objects.
		 * 
		 * @return The total number of particles.
		 */
		private int getTotalParticlesFadingOut() {
			int total = 0;
			for (RagdollParticleObject obj = this.objects_.next_; obj != this.objects_; obj = obj.next_) {
				total += obj.particlesFadingOut_;
			}
			return total;
		}
		public override object Clone() {
			// Only one instance may exist.
			throw new System.Exception("Can't Clone RagdollMgr");
		}
	}
}
