/*
 * Draws a tower's outline and its shadow as two scene objects, makes the outline bob on a sine
 * wave or spin, and reports points along the outline's perimeter. Each constructor turns the
 * config's point list into per-edge unit directions and lengths, which getPosOnShape later walks
 * to turn a distance into a point on the outline. The level-based constructor shares outline and
 * shadow graphics through two static caches keyed by type, level and color, and CreateShapeGraphic
 * fills the same caches and hands out clones. update has to run every frame to advance the timer
 * that drives sway, rotation and the low-point flag.
 */
using Gfx;
using Math;
using Scene;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
	// basic shape on the battlefield
	public class TowerShapeVector : TowerShape
	{
		/// <summary>
		/// Outline graphics shared by every instance with the same key; the shown code only adds
		/// entries, and free leaves them in place.
		/// </summary>
		private static readonly Dictionary<double, Graphic> ExistingShapes = new Dictionary<double, Graphic>();

		/// <summary>
		/// Shadow graphics stored under the same keys as ExistingShapes; both are always added
		/// together, so a key found in one is read from the other.
		/// </summary>
		private static readonly Dictionary<double, Graphic> ExistingShadows = new Dictionary<double, Graphic>();

		private static readonly double TYPE_SHIFT = (double)int.MaxValue;

		/// <summary>
		/// Spaces levels one TYPE_SHIFT apart for each enum member, so the level term lands above
		/// every type term.
		/// </summary>
		private static readonly double LVL_SHIFT = TYPE_SHIFT * CustomEnum<TowerShapeVectorType>.SIZE.val_;


		private TowerShapeVectorType type_;

		private Vector2 pos_;

		private Vector2 offset_;

		private ZGroup zOffset_;

		/// <summary>
		/// Outline vertices relative to pos_, in drawing order.
		/// </summary>
		private List<Vector2> points_ = new List<Vector2>();

		/// <summary>
		/// dirs_[i] and dists_[i] describe the edge from points_[i] to the next point, with the
		/// last edge wrapping back to the first point.
		/// </summary>
		private List<Vector2> dirs_ = new List<Vector2>();

		private List<float> dists_ = new List<float>();

		private GraphicSceneObject shapeObj_;

		private GraphicSceneObject shadowObj_;

		/// <summary>
		/// Sum of dists_, the full perimeter used to wrap distances in getPosOnShape.
		/// </summary>
		private float shapeLength_;

		private float currTime_;

		private float prevHeight_;

		/// <summary>
		/// True only for the update in which the sway height rises through PUSH_THRESHOLD.
		/// </summary>
		private bool atLowPoint_;

		private float alpha_;

		private bool followShape_;

		private bool rotate_;

		/// <summary>
		/// Turns per time unit: 0.25 * 360 gives 90 degrees per unit of elapsed time.
		/// </summary>
		private static readonly float ROTATE_SPD = 0.25f;

		/// <summary>
		/// Builds its own graphics from the given scale, width and scene type without touching the
		/// static caches.
		/// </summary>
		public TowerShapeVector(Vector2 pos, TowerShapeVectorType type, float scale, float width, Color color, SceneType sType)
		{
			this.type_ = null;
			this.pos_.x = pos.x;
			this.pos_.y = pos.y;
			this.points_ = type.shapeConfig_.getPoints(scale);
			this.shapeLength_ = 0f;
			for (int i = 0; i < this.points_.Count; i++)
			{
				Vector2 start = this.points_[i];
				// The modulo closes the polygon: with four points, edge 3 runs from points_[3]
				// back to points_[0].
				Vector2 end = this.points_[(i + 1) % this.points_.Count];
				Vector2 dir = end - start;
				float magnitude = dir.magnitude;
				dir.Normalize();
				this.dirs_.Add(dir);
				this.dists_.Add(magnitude);
				this.shapeLength_ += magnitude;
			}
			TiledGraphic graphic = new TiledGraphic(this.points_, TiledGraphic.FAKE_AA_MATERIAL, width, color);
			VectorArt shadowGraphic = new VectorArt(this.points_, true, ColorUtil.CreateColor(color, 0.2f), width);
			this.shapeObj_ = new GraphicSceneObject(graphic, sType, this.pos_, ZGroup.TOWERS, pos.y);
			this.shadowObj_ = new GraphicSceneObject(shadowGraphic, sType, this.pos_, ZGroup.TOWERS_SHADOW, pos.y);
			SceneMgr.Instance.addSceneObject(this.shapeObj_);
			graphic.free();
			shadowGraphic.free();
			this.offset_ = this.pos_;
			this.shadowObj_.moveTo(this.offset_);
			this.offset_.y += TowerShape.SHAPE_OFFSET.y;
			this.shapeObj_.moveTo(this.offset_);
			this.currTime_ = 0f;
			this.followShape_ = true;
			this.rotate_ = false;
		}

		internal TowerShapeVector(Vector2 pos, TowerShapeVectorType type, int lvl, Color color, bool followShape, bool rotate) : this(pos, type, lvl, color, followShape, rotate, null)
		{
		}

		internal TowerShapeVector(Vector2 pos, TowerShapeVectorType type, int lvl, Color color, bool followShape, bool rotate, ZGroup zOffset)
		{
			this.type_ = type;
			this.pos_ = pos;
			this.followShape_ = followShape;
			this.rotate_ = rotate;
			if (zOffset == null)
			{
				zOffset = ZGroup.TOWERS;
			}
			this.zOffset_ = zOffset;
			float shapeRadius = TowerShape.GetShapeRadius(lvl);
			this.points_ = type.shapeConfig_.getPoints(shapeRadius);
			this.shapeLength_ = 0f;
			for (int i = 0; i < this.points_.Count; i++)
			{
				Vector2 start = this.points_[i];
				Vector2 end = this.points_[(i + 1) % this.points_.Count];
				Vector2 dir = end - start;
				float magnitude = dir.magnitude;
				dir.Normalize();
				this.dirs_.Add(dir);
				this.dists_.Add(magnitude);
				this.shapeLength_ += magnitude;
			}
			// Example: type val 2, level 1 and color c give 2 * int.MaxValue + 1 * LVL_SHIFT +
			// ToARGB(c).
			double key = (double)type.val_ * TowerShapeVector.TYPE_SHIFT + (double)lvl * TowerShapeVector.LVL_SHIFT + ColorUtil.ToARGB(color);
			Graphic graphic;
			Graphic shadowGraphic;
			// On a hit, every tower with this key draws from the same Graphic instances.
			if (TowerShapeVector.ExistingShapes.ContainsKey(key))
			{
				graphic = TowerShapeVector.ExistingShapes[key];
				shadowGraphic = TowerShapeVector.ExistingShadows[key];
			}
			else
			{
				graphic = new TiledGraphic(this.points_, TiledGraphic.FAKE_AA_MATERIAL, TowerShape.LINE_WIDTH, color);
				TowerShapeVector.ExistingShapes.Add(key, graphic);
				// The shadow is a recolored clone of the shared blur graphic, not an
				// outline-shaped one.
				shadowGraphic = (TowerMgr.TowerBlur.Clone() as Graphic);
				shadowGraphic.setColor(color);
				TowerShapeVector.ExistingShadows.Add(key, shadowGraphic);
			}
			this.shapeObj_ = new GraphicSceneObject(graphic, SceneType.COMBAT, this.pos_, this.zOffset_, pos.y);
			SceneMgr.Instance.addSceneObject(this.shapeObj_);
			this.shadowObj_ = new GraphicSceneObject(shadowGraphic, SceneType.COMBAT, this.pos_, ZGroup.TOWERS_SHADOW, pos.y);
			SceneMgr.Instance.addSceneObject(this.shadowObj_);
			// The shadow stays at pos while the outline sits SHAPE_OFFSET.y above it.
			this.offset_ = pos;
			this.shadowObj_.moveTo(this.offset_);
			this.offset_.y += TowerShape.SHAPE_OFFSET.y;
			this.shapeObj_.moveTo(this.offset_);
			this.currTime_ = 0f;
			this.prevHeight_ = 0f;
			this.atLowPoint_ = false;
			// Sets the outline to full alpha and the shadow to 0.65.
			this.setAlpha(1f);
		}

		/// <summary>
		/// The scene objects are cloned and registered anew and the lists are copied into fresh
		/// lists, so freeing one copy leaves the other drawable.
		/// </summary>
		private TowerShapeVector(TowerShapeVector o)
		{
			this.type_ = o.type_;
			this.pos_.x = o.pos_.x;
			this.pos_.y = o.pos_.y;
			this.offset_.x = o.offset_.x;
			this.offset_.y = o.offset_.y;
			this.zOffset_ = o.zOffset_;
			this.shapeObj_ = (o.shapeObj_.Clone() as GraphicSceneObject);
			this.shadowObj_ = (o.shadowObj_.Clone() as GraphicSceneObject);
			SceneMgr.Instance.addSceneObject(this.shapeObj_);
			SceneMgr.Instance.addSceneObject(this.shadowObj_);
			this.points_.AddRange(o.points_);
			this.dirs_.AddRange(o.dirs_);
			this.dists_.AddRange(o.dists_);
			this.shapeLength_ = o.shapeLength_;
			this.currTime_ = o.currTime_;
			this.prevHeight_ = o.prevHeight_;
			this.atLowPoint_ = o.atLowPoint_;
			this.alpha_ = o.alpha_;
			this.followShape_ = o.followShape_;
			this.rotate_ = o.rotate_;
		}

		public static Graphic CreateShapeGraphic(TowerShapeVectorType type, Color color)
		{
			// With no level term this equals the level 0 key from the constructor, which matches
			// the GetShapeRadius(0) points built below.
			double key = (double)type.val_ * TowerShapeVector.TYPE_SHIFT + (double)ColorUtil.ToARGB(color);
			Graphic graphic;
			if (TowerShapeVector.ExistingShapes.ContainsKey(key))
			{
				graphic = TowerShapeVector.ExistingShapes[key];
				// The caller gets a clone, so changing or freeing it leaves the cached graphic
				// untouched.
				graphic = (graphic.Clone() as Graphic);
			}
			else
			{
				float shapeRadius = TowerShape.GetShapeRadius(0);
				List<Vector2> points = type.shapeConfig_.getPoints(shapeRadius);
				graphic = new TiledGraphic(points, TiledGraphic.FAKE_AA_MATERIAL, TowerShape.LINE_WIDTH, color);
				TowerShapeVector.ExistingShapes.Add(key, graphic);
				Graphic shadowGraphic = TowerMgr.TowerBlur.Clone() as Graphic;
				shadowGraphic.setColor(color);
				TowerShapeVector.ExistingShadows.Add(key, shadowGraphic);
				graphic = (graphic.Clone() as Graphic);
			}
			return graphic;
		}

		public override void setRotate(bool rotate)
		{
			this.rotate_ = rotate;
			// Resetting the timer restarts rotation at 0 degrees and also restarts the sway phase.
			this.currTime_ = 0f;
			this.shadowObj_.setOrientation(0f);
			this.shapeObj_.setOrientation(0f);
		}

		public override bool getRotate()
		{
			return this.rotate_;
		}

		public override bool getFollowShape()
		{
			return this.followShape_;
		}

		public override void setFollowShape(bool follow)
		{
			this.followShape_ = follow;
		}

		public override void move(Vector2 dist)
		{
			this.pos_ += dist;
			this.shapeObj_.move(dist);
			this.shadowObj_.move(dist);
			// Depth follows the new y position for both objects.
			this.shadowObj_.setZIndex(this.pos_.y);
			this.shapeObj_.setZIndex(this.pos_.y);
		}

		public override void moveTo(Vector2 pos)
		{
			Vector2 dist = pos - this.pos_;
			// Going through move keeps the z index in step with the position.
			this.move(dist);
		}

		public override Vector2 getPosition()
		{
			return this.pos_;
		}

		public override float getAlpha()
		{
			return this.alpha_;
		}

		public override void setAlpha(float alpha)
		{
			this.alpha_ = alpha;
			// Only the upper bound is clamped; values below 1 pass through unchanged.
			if (this.alpha_ > 1f)
			{
				this.alpha_ = 1f;
			}
			this.shapeObj_.setAlpha(this.alpha_);
			this.shadowObj_.setAlpha(this.alpha_ * 0.65f);
		}

		public override void update(float elapsedTime)
		{
			this.currTime_ += elapsedTime;
			if (this.rotate_)
			{
				// Example: after 2 time units, 2 * 0.25 * 360 gives 720 degrees, two full turns.
				float angle = this.currTime_ * TowerShapeVector.ROTATE_SPD * 360f;
				this.offset_.x = this.pos_.x + TowerShape.SHAPE_OFFSET.x;
				this.offset_.y = this.pos_.y;
				this.shadowObj_.moveTo(this.offset_);
				this.shadowObj_.setOrientation(angle);
				this.offset_.y += TowerShape.SHAPE_OFFSET.y;
				this.shapeObj_.moveTo(this.offset_);
				this.shapeObj_.setOrientation(angle);
			}
			else
			{
				float height = Mathf.Sin(this.currTime_ * TowerShape.SHAPE_SPEED) * TowerShape.SWAY_RANGE;
				// Only an upward crossing counts: the previous height was below the threshold and
				// the current one is at or above it.
				if (height >= TowerShape.PUSH_THRESHOLD && this.prevHeight_ < TowerShape.PUSH_THRESHOLD)
				{
					this.atLowPoint_ = true;
				}
				else
				{
					this.atLowPoint_ = false;
				}
				this.prevHeight_ = height;
				this.offset_.x = this.pos_.x + TowerShape.SHAPE_OFFSET.x;
				this.offset_.y = this.pos_.y;
				this.shadowObj_.moveTo(this.offset_);
				// Only the outline bobs; the shadow stays on the ground.
				this.offset_.y += TowerShape.SHAPE_OFFSET.y + height;
				this.shapeObj_.moveTo(this.offset_);
			}
		}

		public override bool isAtLowPoint()
		{
			return this.atLowPoint_;
		}

		public override float getShapeLength()
		{
			return this.shapeLength_;
		}

		public override Vector2 getPosOnShape(float dist)
		{
			// Uses the same formula as update, so returned points follow the drawn outline; while
			// rotating no sway is applied.
			float sway = Mathf.Sin(this.currTime_ * TowerShape.SHAPE_SPEED) * TowerShape.SWAY_RANGE;
			if (this.rotate_)
			{
				sway = 0f;
			}
			if (this.followShape_)
			{
				// Example: with edge lengths 3, 4 and 5 (perimeter 12), dist 14 leaves 2, giving 2
				// units along edge 0; dist 5 skips edge 0 and lands 2 units along edge 1.
				float remaining = dist % this.shapeLength_;
				int segment = 0;
				float segmentLength = this.dists_[segment];
				// The walk relies on remaining being below shapeLength_. A negative dist stays negative
				// after the modulo and stops on segment 0.
				while (remaining >= segmentLength)
				{
					remaining -= segmentLength;
					segment++;
					segmentLength = this.dists_[segment];
				}
				Vector2 segmentStart = this.points_[segment];
				Vector2 direction = this.dirs_[segment];
				Vector2 value = segmentStart + direction * remaining;
				if (this.rotate_)
				{
					float degrees = this.currTime_ * TowerShapeVector.ROTATE_SPD * 360f;
					// Rotates about the shape's own origin before it is moved to the tower
					// position, matching the orientation set in update.
					value = Vector2Util.RotateCopy(value, degrees);
				}
				value.x += this.pos_.x + TowerShape.SHAPE_OFFSET.x;
				value.y += this.pos_.y + TowerShape.SHAPE_OFFSET.y + sway;
				return value;
			}
			// Without following the shape, the outline's center, including sway, is returned.
			Vector2 result;
			result.x = this.pos_.x + TowerShape.SHAPE_OFFSET.x;
			result.y = this.pos_.y + TowerShape.SHAPE_OFFSET.y + sway;
			return result;
		}

		public override object Clone()
		{
			return new TowerShapeVector(this);
		}

		public override void free()
		{
			// Releases both scene objects; graphics held in the static caches remain.
			this.shapeObj_.free();
			this.shadowObj_.free();
		}
	}
}
