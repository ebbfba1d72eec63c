/*
 * Adds a decaying back-and-forth angle offset on top of a base rotation. shake starts or extends a
 * run of swings, update advances it by elapsed time, and getRotation returns the base plus the
 * current offset. rotate and setRotation change only the base.
 */
using Math;
using UnityEngine;

namespace Util {
	public class RotationShaker {
		public const float DEFAULT_SHAKE_TIME = 0.125f;
		public const int DEFAULT_SHAKE_COUNT = 4;
		
		private float rotation_;
		private float magnitude_;
		private float shakeTime_;
		private float timeLeft_;
		private int shakeCount_;
		private int shakesLeft_;

		private float offset_;
		private float clockwise_;
		private float spd_;

		public RotationShaker(float rotationDeg) : this(rotationDeg, DEFAULT_SHAKE_TIME, DEFAULT_SHAKE_COUNT) { }
		public RotationShaker(float rotationDeg, float shakeTime) : this(rotationDeg, shakeTime, DEFAULT_SHAKE_COUNT) { }
		public RotationShaker(float rotationDeg, float shakeTime, int shakeCount) {
			rotation_ = rotationDeg;
			shakeTime_ = shakeTime;
			shakeCount_ = shakeCount;
		}

		public void shake(float magnitude) {
			// A weaker shake never lowers the magnitude of a shake already running.
			if (magnitude > magnitude_) {
				magnitude_ = magnitude;
			}

			// While a shake is active only the swing count restarts; direction, speed and position
			// carry on.
			if (shakesLeft_ > 0) {
				shakesLeft_ = shakeCount_;
			} else {
				clockwise_ = RandomMgr.Instance.randBoolean() ? 1 : -1;
				offset_ = 0;
				shakesLeft_ = shakeCount_;
				// The first swing covers half the magnitude, from rest to one side, in one
				// shakeTime.
				spd_ = magnitude_ * 0.5f / shakeTime_;
				timeLeft_ = shakeTime_;
			}
		}

		public void update(float elapsedTime) {
			if (timeLeft_ > 0) {
				// A large step can pass several swing ends, so the loop spends the elapsed time
				// one segment at a time.
				while (elapsedTime > 0) {
					if (timeLeft_ > elapsedTime) {
						offset_ += clockwise_ * spd_ * elapsedTime;
						timeLeft_ -= elapsedTime;
						elapsedTime = 0;

					} else {
						offset_ += clockwise_ * spd_ * timeLeft_;
						elapsedTime -= timeLeft_;
						if (shakesLeft_ > 1) {
							// Divides by the old count before decrementing, which scales the
							// magnitude by (n-1)/n. With magnitude 8 and 4 shakes, the offset goes
							// 0, 4, -2, 2, 0.
							magnitude_ = magnitude_ / shakesLeft_ * (--shakesLeft_);
							clockwise_ *= -1f;
							spd_ = magnitude_ / shakeTime_;
							timeLeft_ = shakeTime_;

						} else if (shakesLeft_ == 1) {
							// The last swing runs from wherever the offset is back to zero.
							magnitude_ = Mathf.Abs(offset_);
							clockwise_ *= -1f;
							spd_ = magnitude_ / shakeTime_;
							timeLeft_ = shakeTime_;
							shakesLeft_--;

						} else {
							// After that return swing the shake ends, and the offset is set to
							// exactly zero.
							timeLeft_ = 0;
							offset_ = 0;
							break;
						}
					}
				}
			}
		}

		public float getOffset() {
			return offset_;
		}

		public float getOriginalRotation() {
			return rotation_;
		}

		public float getRotation() {
			return rotation_ + offset_;
		}

		public void rotate(float angleDeg) {
			rotation_ += angleDeg;
		}

		public void setRotation(float angleDeg) {
			rotation_ = angleDeg;
		}
	}
}
