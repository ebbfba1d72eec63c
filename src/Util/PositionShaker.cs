using UnityEngine;

namespace Util {
    //---------------------------------------------------------------------
    public class PositionShaker {
        public const float  DEFAULT_SHAKE_TIME = 0.125f;
        public const int    DEFAULT_SHAKE_COUNT = 4;

        public PositionShaker( Vector2 pos ) : this( pos, DEFAULT_SHAKE_TIME ) { }
        public PositionShaker( Vector2 pos, float shakeTime ) : this( pos, shakeTime, DEFAULT_SHAKE_COUNT ) { }
        /// <summary>
        /// shakeTime is used as a divisor for speed, so it must be greater than zero.
        /// </summary>
        public PositionShaker( Vector2 pos, float shakeTime, int shakeCount ) {
            pos_        = pos;
            shakeTime_  = shakeTime;
            shakeCount_ = shakeCount;
        }

        /// <summary>
        /// Stars a shake. The new magnitude is always taken if it is greater than the old magnitude, regardless
        /// of whether a previous shake is currently active. If this is called on an active shake with a lesser
        /// magnitude than the currently applied one, it will be ignored.
        /// </summary>
        /// <param name="magnitude"></param>
        public void shake( float magnitude) {
            // A larger magnitude always wins. When idle (no shakes left), any magnitude replaces
            // the old one.
            if( magnitude > magnitude_ || 0 >= shakesLeft_ ) {
                magnitude_ = magnitude;
            }

            // During an active shake only the remaining count resets; direction, speed and the
            // current segment continue. When idle, a new shake starts from zero offset.
            if( 0f < shakesLeft_ ) {
                shakesLeft_ = shakeCount_;
            }
            else {
                angle_ = Math.RandomMgr.Instance.randFloatUpto( 360f );
                dir_.x = 1f; dir_.y = 0f;
                dir_ = Math.Vector2Util.RotateCopy( dir_, angle_ );

                offset_.x   = 0f; offset_.y = 0f;
                shakesLeft_ = shakeCount_;
                // The first segment travels magnitude in shakeTime. Example: magnitude 8 with
                // shakeTime 0.125 gives speed 64 per second.
                spd_        = magnitude_ / shakeTime_;
                timeLeft_   = shakeTime_;
            }
        }

        /// <summary>
        /// Move this object forward a certain number of seconds of time, calculate what the current shake offset is
        /// </summary>
        public void update( float elapsedTime ) {
            if( 0f < timeLeft_ ) {
                // The loop spends elapsedTime across segment boundaries, so one long frame can
                // finish several segments.
                while( 0f < elapsedTime ) {
                    if( timeLeft_ > elapsedTime ) {
                        offset_     += dir_ * spd_ * elapsedTime;
                        timeLeft_   -= elapsedTime;
                        elapsedTime = 0f;
                    }
                    else {
                        offset_     += dir_ * spd_ * timeLeft_;
                        elapsedTime -= timeLeft_;

                        if( shakesLeft_ > 1 ) {
                            // shakesLeft_ on the left is read before the decrement, so magnitude
                            // shrinks linearly. With count 4 and magnitude M: 3M/4, then M/2, then
                            // M/4.
                            magnitude_  = magnitude_ / shakesLeft_ * ( --shakesLeft_ );
                            // Turning 90 to 270 degrees from the last angle keeps the next target
                            // away from the previous direction.
                            angle_      += 90f + Math.RandomMgr.Instance.randFloatUpto( 180f );
                            dir_.x      = magnitude_; dir_.y = 0f;
                            dir_        = Math.Vector2Util.RotateCopy( dir_, angle_ );
                            // dir_ becomes the path from the current offset to the new target.
                            // Speed is set so that this path takes exactly shakeTime.
                            dir_.x      -= offset_.x;
                            dir_.y      -= offset_.y;
                            spd_        = dir_.magnitude / shakeTime_;
                            dir_.Normalize();
                            timeLeft_   = shakeTime_;
                        }
                        else if( 1 == shakesLeft_ ) {
                            // The final segment's target is built from the current offset's length
                            // and orientation.
                            magnitude_  = offset_.magnitude;
                            angle_      = -Math.Vector2Util.GetOrientation( offset_ );
                            dir_.x      = magnitude_; dir_.y = 0f;
                            dir_        = Math.Vector2Util.RotateCopy( dir_, angle_ );
                            dir_.x      -= offset_.x;
                            dir_.y      -= offset_.y;
                            spd_        = dir_.magnitude / shakeTime_;
                            dir_.Normalize();
                            timeLeft_   = shakeTime_;
                            --shakesLeft_;
                        }
                        else {
                            // The offset snaps to zero and timeLeft_ stays 0, so later updates do
                            // nothing until shake is called again.
                            timeLeft_   = 0f;
                            offset_.x   = 0f;
                            offset_.y   = 0f;
                            break;
                        }
                   }
                }
            }
        }

        /// <summary>
        /// Returns the currently calculated shake offset
        /// </summary>
        public Vector2 getOffset() {
            return offset_;
        }

        /// <summary>
        /// Returns the base position of the shaker, without the current shake offset applied
        /// </summary>
        /// <returns></returns>
        public Vector2 getOriginalPosition() {
            return pos_;
        }

        /// <summary>
        /// Returns the position of the object, which has been moved to its current shake offset
        /// </summary>
        /// <returns></returns>
        public Vector2 getPosition() {
            // The offset is applied on read; pos_ itself never includes the shake.
            return pos_ + offset_;
        }

        /// <summary>
        /// Moves the PositionShaker by the provided amount.
        /// 
        /// If you want to move the object that owns the shaker and have it live continue shaking, this
        /// will be necessary as it is the most efficient way to move the object
        /// </summary>
        /// <param name="dist"></param>
        public void move( Vector2 dist ) {
            // Only the base moves, so an active shake continues around the new position.
            pos_ += dist;
        }

        /// <summary>
        /// Moves the shaker's original position to the provided position, preserving the shake's offset
        /// </summary>
        /// <param name="pos"></param>
        public void moveTo( Vector2 pos ) {
            pos_ = pos;
        }





        /// <summary>
        /// The current offset being applied from the PositionShaker's base position (due to shaking)
        /// </summary>
        private Vector2 offset_ = new Vector2();
        /// <summary>
        /// The base position of whatever object the PositionShaker is affecting
        /// </summary>
        private Vector2 pos_;
        /// <summary>
        /// The magnitude of the shake calculated above, which is the total distance an offset will travel in any direction from its base position
        /// </summary>
        private float   magnitude_;
        /// <summary>
        /// The total length of time it will take for a single shake
        /// </summary>
        private float   shakeTime_;
        /// <summary>
        /// The remaining amount of time for the current shake
        /// </summary>
        private float   timeLeft_;
        /// <summary>
        /// The number of distinct shakes to be produced for this shake event
        /// </summary>
        private int     shakeCount_;
        /// <summary>
        /// The remaining number of shakes for the currently active shake event
        /// </summary>
        private int     shakesLeft_;
        /// <summary>
        /// The speed that the current shaking is being applied at
        /// </summary>
        private float   spd_;
        /// <summary>
        /// The current angle that the shaking is being applied at
        /// </summary>
        private float   angle_;
        /// <summary>
        /// The current direction that the shake is being applied at
        /// </summary>
        private Vector2 dir_ = new Vector2();
    }
}
