/*
 * Drives an orthographic Unity camera for one viewport. It keeps the view rectangle vField_ in
 * game coordinates, where y grows downward, maps it to a letterboxed pixel rectangle on the
 * screen, and follows viewport resizes. move and moveTo clamp the unshaken center vPos_ to bounds_
 * and then add the position shaker's offset, and updateGraphics applies both shakers each frame.
 * The Unity objects and shakers are only created in game mode, so methods that use them need that
 * mode.
 */
using Math;
using UnityEngine;
using Util;

//Class that controls the Unity camera
namespace Scene
{
    public class Camera
    {
        private const float SHAKE_TIME = 0.1f;
        private const int SHAKE_COUNT = 6;
        /// <summary>
        /// Tolerance so float noise at a bound does not trigger a clamp.
        /// </summary>
        private const float BORDER_MARGIN = 1e-06f;

        internal Viewport vPort_;

        /// <summary>
        /// Center without the shake offset; vField_ may be displaced from it by the shaker.
        /// </summary>
        internal Vector2 vPos_ = new Vector2();
        internal AABBox vField_ = new AABBox();
        internal AABBox bounds_;

        private PositionShaker positionShaker_;
        private RotationShaker rotationShaker_;

        GameObject unityCamObj_;
        UnityEngine.Camera unityCam_;

        public Camera(Viewport vPort) : this(vPort, AABBox.UNLIMITED)
        { }

        public Camera(Viewport vPort, AABBox bounds)
        {
            vPort_ = vPort;
            vField_ = vPort_.type_.dims_;
            vPos_ = vField_.center_;

            bounds_ = bounds;

            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                unityCamObj_ = new GameObject(vPort_.type_.name_ + "Camera", typeof(UnityEngine.Camera));
                unityCam_ = unityCamObj_.GetComponent<UnityEngine.Camera>();
                if(vPort.type_ == ViewportType.COVER)
                {
                    unityCamObj_.AddComponent<GUILayer>();
                }
                unityCam_.backgroundColor = vPort_.bgColor_;
                unityCam_.orthographic = true;
                unityCam_.cullingMask = vPort_.type_.sceneType_.cullingMask_;
                unityCam_.useOcclusionCulling = false;
                // A transparent background skips clearing, so whatever was already drawn stays
                // behind this camera.
                unityCam_.clearFlags = vPort_.bgColor_.a > 0 ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;
                // Starts disabled until show enables it.
                unityCam_.enabled = false;

                unityCam_.transform.position = new Vector3(vField_.center_.x, vField_.center_.y, 10).RoundCopy();
                // Rotating 180° about y and 180° about z equals 180° about x, so the camera faces
                // -z from z=10 and screen y is flipped to match the downward game y.
                unityCam_.transform.eulerAngles = new Vector3(0f, 180f, 180f);

                positionShaker_ = new PositionShaker(vPos_, SHAKE_TIME, SHAKE_COUNT);
                rotationShaker_ = new RotationShaker(unityCam_.transform.eulerAngles.z, SHAKE_TIME, SHAKE_COUNT);
            }
            ///Converts the reference points to the ones used by Unity
            setCameraPixelRect(vField_);
            vPort_.type_.addResizeListener(onViewportResize);
        }

        private void setCameraPixelRect(AABBox pixelRect)
        {
            //Vertical invert. Internally Unity coordinates goes from bottom to top. We work from top to bottom
            //Bottom and top are switched because of the invert
            float swap = ViewportType.DEFAULT_DIMS.height_ - pixelRect.t_;
            // With a default height of 540, a rect from t=0 to b=100 becomes t=440 to b=540 in
            // Unity's upward pixel space.
            pixelRect.t_ = ViewportType.DEFAULT_DIMS.height_ - pixelRect.b_;
            pixelRect.b_ = swap;

            float hRatio = Screen.width / ViewportType.DEFAULT_DIMS.width_;
            float vRatio = Screen.height / ViewportType.DEFAULT_DIMS.height_;
            // Fits the default size inside the screen by the smaller ratio and centers it. For
            // 960x540 on a 1920x1200 screen the ratio is 2, with a 60-pixel offset at top and
            // bottom.
            float fitRatio = Mathf.Min(hRatio, vRatio);

            Vector2 usedResolutionOffset = new Vector2((Screen.width - ViewportType.DEFAULT_DIMS.width_ * fitRatio) / 2, (Screen.height - ViewportType.DEFAULT_DIMS.height_ * fitRatio) / 2);

            pixelRect.scaleFromOrigin(fitRatio);
            pixelRect.floor();
            pixelRect.move(usedResolutionOffset);
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                unityCam_.pixelRect = (Rect)pixelRect;
                unityCam_.orthographicSize = vField_.height_ / 2;
            }
            ///End of transformation
        }

        private void onViewportResize(AABBox newDims, bool triggered)
        {
            if (triggered)
            {
                // Keeps the current center, takes the new size, then reapplies the pixel rect and
                // the bounds. Notifications that are not triggered are ignored.
                Vector2 center = vField_.center_;
                vField_ = newDims;
                vField_.moveTo(center);

                setCameraPixelRect(newDims);
                clampToBounds();
            }
        }

        public void shake(float magnitude)
        {
            positionShaker_.shake(magnitude);
            // Rotation shakes at half the position magnitude.
            rotationShaker_.shake(magnitude * 0.5f);
        }

        public void move(Vector2 dist)
        {
            // Starts from the unshaken center so shake offsets never build up in the stored
            // position.
            vField_.moveTo(vPos_);
            vField_.move(dist);
            clampToBounds();
            vPos_ = vField_.center_;

            // The shake offset is added after vPos_ is saved, so it only affects the displayed
            // view.
            vField_.move(positionShaker_.getOffset());
            unityCam_.transform.position = new Vector3(vField_.center_.x, vField_.center_.y, 10).RoundCopy();
        }

        public void moveTo(Vector2 pos)
        {
            vField_.moveTo(pos);
            clampToBounds();
            vPos_ = vField_.center_;

            vField_.move(positionShaker_.getOffset());
            unityCam_.transform.position = new Vector3(vField_.center_.x, vField_.center_.y, 10).RoundCopy();
        }

        public Vector2 getPosition()
        {
            return vField_.center_;
        }

        public AABBox getView()
        {
            return vField_;
        }

        internal void show()
        {
            unityCam_.enabled = true;
        }

        internal void hide()
        {
            unityCam_.enabled = false;
        }

        internal void refreshCamOnTop()
        {
            if(unityCam_.enabled)
            {
                unityCam_.enabled = false;
                unityCam_.enabled = true;
            }
        }

        internal void clampToBounds()
        {
            Vector2 clamped;
            // Each axis moves at most one edge back inside. If the view is wider than the bounds,
            // the left or top edge wins because it is tested first. Bounds l 0 with view l -5
            // gives a shift of +5.
            if (vField_.l_ < bounds_.l_ - BORDER_MARGIN)
            {
                clamped.x = bounds_.l_ - vField_.l_;
            }
            else if (vField_.r_ > bounds_.r_ + BORDER_MARGIN)
            {
                clamped.x = bounds_.r_ - vField_.r_;
            }
            else
            {
                clamped.x = 0f;
            }

            if (vField_.t_ < bounds_.t_ - BORDER_MARGIN)
            {
                clamped.y = bounds_.t_ - vField_.t_;
            }
            else if (vField_.b_ > bounds_.b_ + BORDER_MARGIN)
            {
                clamped.y = bounds_.b_ - vField_.b_;
            }
            else
            {
                clamped.y = 0f;
            }

            vField_.move(clamped);
            // Moves the position shaker to the clamped view so its position follows it.
            positionShaker_.moveTo(vField_.center_);
            unityCam_.transform.position = new Vector3(vField_.center_.x, vField_.center_.y, 10).FloorCopy();
        }

        internal void updateGraphics(float elapsedTime)
        {
            positionShaker_.update(elapsedTime);
            rotationShaker_.update(elapsedTime);

            // The view follows the shaker's position each frame.
            vField_.moveTo(positionShaker_.getPosition());
            unityCam_.transform.position = new Vector3(vField_.center_.x, vField_.center_.y, 10).RoundCopy();

            Vector3 rot = unityCam_.transform.eulerAngles;
            rot.z = rotationShaker_.getRotation();
            unityCam_.transform.eulerAngles = rot;
        }

        public float getFarClippingPlane()
        {
            return unityCam_.farClipPlane;
        }
    }
}
