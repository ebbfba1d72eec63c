/*
 * Shows a pointer that slides toward a rectangle on the overlay to draw the eye to it, plus a
 * four-way variant built from small arrows. Arrow's constructor picks which side of the anchor to
 * approach from. It then places a hidden arrow graphic and four shields at a start point and
 * registers the graphic with the scene manager. update slides and fades the arrow in until close
 * or its lifetime switches it to fading out, and doneUpdating reports when that fade reaches zero
 * so the owner can call free. Arrow4Way forwards moves and updates to its four parts and retries
 * close on each update until all four agree.
 */
using System.Collections.Generic;
using UnityEngine;
using Scene;
using Gfx;
using Limbo;
using Util;
using Math;

namespace Game
{
    public class Arrow : IUIUpdatedConditional, IUpdatedConditional, IUIHoverListener, IUpdated, IFreeable
    {
        /// <summary>
        /// Full distance between the start point and the target edge; the side tests use half of it
        /// (25) both as the probe offset and as the divisor of the edge distances.
        /// </summary>
        private static readonly float ARROW_OFFSET = 50;
        /// <summary>
        /// Seconds the slide takes to cover ARROW_MAX_MOVE; after that the arrow bobs around that
        /// distance.
        /// </summary>
        private static readonly float ARROW_MOVE_TIME = 0.5f;
        /// <summary>
        /// Slide length toward the anchor; because it is 15 less than ARROW_OFFSET, the arrow stops
        /// 15 units short of the anchor edge.
        /// </summary>
        private static readonly float ARROW_MAX_MOVE = 35f;
        /// <summary>
        /// Seconds for alpha to rise from 0 to 1 while fading in; fading out also lowers alpha by 1
        /// over this time.
        /// </summary>
        private static readonly float ARROW_FADE_TIME = 0.5f;
        /// <summary>
        /// Static probe boxes with their extents swapped, one for left/right and one for
        /// top/bottom; every constructor call re-centers them with moveTo, so they are shared
        /// state.
        /// </summary>
        private static AABBox ArrowBoundsVert = new AABBox(-20, 20, -11, 11);
        private static AABBox ArrowBoundsHorz = new AABBox(-11, 11, -20, 20);

        /// <summary>
        /// The same triangle outline feeds the arrow graphic and every shield, so all of them draw
        /// one shape.
        /// </summary>
        private static List<Vector2> ArrowPoints = ListUtil.Create(new Vector2(0, 9),
            new Vector2(15, -6), new Vector2(-15, -6));

        /// <summary>
        /// One static graphic is given to every arrow's scene object; GetArrowGfx hands out clones
        /// instead.
        /// </summary>
        private static Graphic ArrowGfx = new VectorArt(ArrowPoints, Base.SHIELD_YELLOW, 0, ColorUtil.LightenedCopy(Base.SHIELD_YELLOW));

        /// <summary>
        /// True while sliding in; close clears it, which switches update to the fade-out branch and
        /// lets doneUpdating finish.
        /// </summary>
        private bool fadeIn_;
        private float currTime_, lifeTime_;
        private Vector2 startPos_;
        private Vector2 arrowPos_;
        /// <summary>
        /// dir_ is a unit axis vector pointing from the arrow toward the anchor; arrowPos_ serves
        /// as scratch while sides are tested, then holds the current position.
        /// </summary>
        private Vector2 dir_;
        private GraphicSceneObject arrowObj_;
        private List<Shield> shieldObjs_ = new List<Shield>();



        public Arrow(AABBox anchorBounds, SceneType sceneType, WindowPositions positions, float lifeTime, LimboMgr limboMgr)
        {
            lifeTime_ = lifeTime;

            AABBox overlayBounds = ViewportType.OVERLAY.getDims();

            float offset = ARROW_OFFSET * 0.5f;

            // Gaps between each anchor edge and the matching overlay edge; disTop is anchor top
            // minus overlay top, so all four are positive while the anchor lies inside the overlay
            // with y growing toward the bottom.
            float disLeft = anchorBounds.l_ - overlayBounds.l_;
            float disRight = overlayBounds.r_ - anchorBounds.r_;
            float disTop = anchorBounds.t_ - overlayBounds.t_;
            float disBottom = overlayBounds.b_ - anchorBounds.b_;
            
            // check left
            arrowPos_.x = anchorBounds.l_ - offset;
            // A side is allowed only if the window positions permit it and a probe box centred
            // half an offset outside that edge fits wholly inside the overlay.
            arrowPos_.y = anchorBounds.center_.y;
            ArrowBoundsHorz.moveTo(arrowPos_);
            bool canLeft = positions.canLeft() && overlayBounds.contains(ArrowBoundsHorz);
            // check right
            arrowPos_.x = anchorBounds.r_ + offset;
            ArrowBoundsHorz.moveTo(arrowPos_);
            bool canRight = positions.canRight() && overlayBounds.contains(ArrowBoundsHorz);
            // check top
            arrowPos_.x = anchorBounds.center_.x;
            arrowPos_.y = anchorBounds.t_ - offset;
            ArrowBoundsVert.moveTo(arrowPos_);
            bool canTop = positions.canTop() && overlayBounds.contains(ArrowBoundsVert);
            // check bottom
            arrowPos_.y = anchorBounds.b_ + offset;
            ArrowBoundsVert.moveTo(arrowPos_);
            bool canBottom = positions.canBottom() && overlayBounds.contains(ArrowBoundsVert);
            

            // Each gap measured in 25-unit steps, so 1 means exactly enough room for the probe; a
            // 100-unit gap gives 4.
            float leftMult = disLeft / offset;
            float rightMult = disRight / offset;
            float topMult = disTop / offset;
            float bottomMult = disBottom / offset;

            // First pass, tried in the order left, right, top, bottom: take a side with more than
            // one step of room whose opposite side is nearly flush with the overlay (under 0.35,
            // or 8.75 units). For example, an anchor 100 from the left edge and 5 from the right
            // gives leftMult 4 and rightMult 0.2, so the arrow comes in from the left.
            if (canLeft && leftMult > 1 && rightMult < 0.35)
            {
                arrowPos_.x = anchorBounds.l_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = 1;
                dir_.y = 0;
            }
            else if (canRight && rightMult > 1 && leftMult < 0.35)
            {
                arrowPos_.x = anchorBounds.r_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = -1;
                dir_.y = 0;
            }
            else if (canTop && topMult > 1 && bottomMult < 0.35)
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.t_;
                dir_.x = 0;
                dir_.y = 1;
            }
            else if (canBottom && bottomMult > 1 && topMult < 0.35)
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.b_;
                dir_.x = 0;
                dir_.y = -1;
            }
            else if (canTop && topMult >= 1 && (topMult > bottomMult || !canBottom))
            {   
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.t_;
                dir_.x = 0;
                dir_.y = 1;
            }
            else if (canBottom && bottomMult >= 1)
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.b_;
                dir_.x = 0;
                dir_.y = -1;
            }
            else if (canLeft && leftMult >= 1 && (leftMult > rightMult || !canRight))
            {
                arrowPos_.x = anchorBounds.l_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = 1;
                dir_.y = 0;
            }
            else if (canRight && rightMult >= 1)
            {
                arrowPos_.x = anchorBounds.r_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = -1;
                dir_.y = 0;
            }
            else if (leftMult > rightMult && leftMult > topMult && leftMult > bottomMult)
            {
                arrowPos_.x = anchorBounds.l_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = 1;
                dir_.y = 0;
            }
            else if (rightMult > topMult && rightMult > bottomMult)
            {
                arrowPos_.x = anchorBounds.r_;
                arrowPos_.y = anchorBounds.center_.y;
                dir_.x = -1;
                dir_.y = 0;
            }
            else if (topMult > bottomMult)
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.t_;
                dir_.x = 0;
                dir_.y = 1;
            }
            else
            {
                arrowPos_.x = anchorBounds.center_.x;
                arrowPos_.y = anchorBounds.b_;
                dir_.x = 0;
                dir_.y = -1;
            }

            // The start point sits ARROW_OFFSET back from the chosen edge, against dir_; a top
            // edge at y 300 gives a start at y 250.
            startPos_.x = arrowPos_.x - ARROW_OFFSET * dir_.x;
            startPos_.y = arrowPos_.y - ARROW_OFFSET * dir_.y;

            arrowObj_ = new GraphicSceneObject(ArrowGfx, sceneType, startPos_, ZGroup.OVERLAY, int.MaxValue - 1);
            // Created at alpha 0 so nothing shows before the first update. The rotation is -90
            // plus dir_'s angle, the same value addShield uses, so the shields line up with the
            // arrow.
            arrowObj_.setAlpha(0);
            arrowObj_.setOrientation(-90 + Vector2Util.GetOrientation(dir_));
            SceneMgr.Instance.addSceneObject(arrowObj_);

            // The four shields share the start point and differ only in the delay value passed to
            // Shield; update and free walk all of them together.
            addShield(startPos_, 2f, sceneType, limboMgr);
            addShield(startPos_, 2.5f, sceneType, limboMgr);
            addShield(startPos_, 4.5f, sceneType, limboMgr);
            addShield(startPos_, 5f, sceneType, limboMgr);

            currTime_ = 0;
            fadeIn_ = true;
        }

        /// <summary>
        /// Hands out ArrowGfx.Clone() rather than the shared static instance.
        /// </summary>
        public static Graphic GetArrowGfx()
        {
            return ArrowGfx.Clone() as Graphic;
        }

        /// <summary>
        /// Must run after dir_ is set, because it reads dir_ for the shield rotation; each shield
        /// is kept in shieldObjs_ for per-frame updates and free.
        /// </summary>
        private void addShield(Vector2 pos, float delay, SceneType sceneType, LimboMgr limboMgr)
        {
            Shield shield = new Shield(pos, ArrowPoints, delay, sceneType, limboMgr, ZGroup.OVERLAY, ZGroup.OVERLAY,
                true, false, false, 1.5f, 1.5f, true, Base.SHIELD_YELLOW);

            shield.setOrientation(-90 + Vector2Util.GetOrientation(dir_));

            shieldObjs_.Add(shield);
        }

        /// <summary>
        /// When the lifetime expires, close runs inside this same call, so this frame already takes
        /// the fade-out branch below. Shields are updated every frame in both phases.
        /// </summary>
        public void update(float elapsedTime)
        {
            currTime_ += elapsedTime;
            if (currTime_ >= lifeTime_)
            {
                close();
            }

            foreach (Shield shield in shieldObjs_)
            {
                shield.update(elapsedTime);
            }

            if (fadeIn_)
            {
                // Slide distance grows linearly with time, so 0.25 s gives 17.5. Past 0.5 s it is
                // held at 35 plus a sine bob of amplitude 5.
                float moveDist = (currTime_ / ARROW_MOVE_TIME) * ARROW_MAX_MOVE;
                if (moveDist > ARROW_MAX_MOVE)
                {
                    moveDist = ARROW_MAX_MOVE + Mathf.Sin((currTime_ - ARROW_MOVE_TIME) * 3) * 5;
                }

                arrowPos_ = startPos_ + dir_ * moveDist;

                // Alpha climbs linearly and reaches 1 at 0.5 s; the shields copy the arrow's alpha
                // and position.
                float alpha = currTime_ / ARROW_FADE_TIME;

                arrowObj_.setAlpha(alpha);
                arrowObj_.setVisible(true);
                arrowObj_.moveTo(arrowPos_);

                foreach (Shield shield in shieldObjs_)
                {
                    shield.setAlpha(alpha);
                    shield.moveTo(arrowPos_);
                }
            }
            else
            {
                // Fade-out starts from the last alpha set and drops 2 per second, while the
                // shields go to zero alpha at once.
                float alpha = arrowObj_.getAlpha();
                alpha -= elapsedTime / ARROW_FADE_TIME;
                arrowObj_.setAlpha(alpha);

                foreach (Shield shield in shieldObjs_)
                {
                    shield.setAlpha(0);
                }
            }
        }

        /// <summary>
        /// Stays false for the whole fade-in, however long it runs; once closed, it turns true when
        /// the arrow's alpha reaches zero or below.
        /// </summary>
        public bool doneUpdating()
        {
            if (fadeIn_)
            {
                return false;
            }

            return arrowObj_.getAlpha() <= 0;
        }

        public void close()
        {
            fadeIn_ = false;
        }

        public void fakeHover(Vector2 pos)
        {
        }

        /// <summary>
        /// Releases the arrow's scene object and passes the shield list to ListUtil.ClearAndFree.
        /// </summary>
        public void free()
        {
            arrowObj_.free();

            ListUtil.ClearAndFree(shieldObjs_);
        }
    }

    /// <summary>
    /// Groups four ArrowTiny pieces around a box and treats them as one unit for moving, updating,
    /// closing and freeing.
    /// </summary>
    public class Arrow4Way : IUpdated, IFreeable
    {
        private Vector2 pos_;
        private ArrowTiny top_;
        private ArrowTiny right_;
        private ArrowTiny bottom_;
        private ArrowTiny left_;
        private bool bufferedClose_;

        public Arrow4Way(AABBox bounds, SceneType sceneType)
        {
            // pos_ tracks the group centre so moveTo can turn an absolute target into a shared
            // delta.
            pos_ = bounds.center_;
            
            // Each piece starts at the box centre, offset by half the box height or width along
            // its own axis, with a direction on that axis; the last argument differs for each
            // piece.
            top_ = new ArrowTiny(bounds.center_, Vector2Util.NEG_UNIT_Y * bounds.height_ * 0.5f, Vector2Util.NEG_UNIT_Y, sceneType, 0 - 0.05f);
            right_ = new ArrowTiny(bounds.center_, Vector2Util.UNIT_X * bounds.width_ * 0.5f, Vector2Util.UNIT_X, sceneType, 0 - 0.2f);
            bottom_ = new ArrowTiny(bounds.center_, Vector2Util.UNIT_Y * bounds.height_ * 0.5f, Vector2Util.UNIT_Y, sceneType, 0 - 0.35f);
            left_ = new ArrowTiny(bounds.center_, Vector2Util.NEG_UNIT_X * bounds.width_ * 0.5f, Vector2Util.NEG_UNIT_X, sceneType, 0 - 0.5f);

            bufferedClose_ = false;
        }
        
        #region IUpdated implementation

        /// <summary>
        /// Shifts pos_ and every piece by the same delta, so their layout is kept.
        /// </summary>
        public void move(Vector2 dist)
        {
            pos_ += dist;

            top_.move(dist);
            right_.move(dist);
            bottom_.move(dist);
            left_.move(dist);
        }

        /// <summary>
        /// With pos_ at (10,10) and a target of (15,10), every piece moves by (5,0).
        /// </summary>
        public void moveTo(Vector2 pos)
        {
            move(pos - pos_);
        }

        /// <summary>
        /// A deferred close is retried after the pieces update, so it takes effect on the first
        /// frame when all four allow it.
        /// </summary>
        public void update(float elapsedTime)
        {
            top_.update(elapsedTime);
            right_.update(elapsedTime);
            bottom_.update(elapsedTime);
            left_.update(elapsedTime);

            if (bufferedClose_)
            {
                close();
            }
        }

        /// <summary>
        /// Closes the pieces only when all four report shouldClose. Otherwise bufferedClose_ stays
        /// set so update keeps retrying, and it is cleared once the close goes through.
        /// </summary>
        public void close()
        {
            bool shouldClose = top_.shouldClose() && right_.shouldClose() && bottom_.shouldClose() && left_.shouldClose();

            if (shouldClose)
            {
                top_.close();
                right_.close();
                bottom_.close();
                left_.close();
            }

            bufferedClose_ = !shouldClose;
        }
        #endregion

        public void free()
        {
            top_.free();
            right_.free();
            bottom_.free();
            left_.free();
        }
    }
}
