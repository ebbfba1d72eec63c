/*
 * Shows a downward triangle that fades in while active and out while inactive. A second copy of it
 * repeatedly slides downward and fades. All instances share one static clock: UpdateArrowTime
 * advances it, and each instance's update reads the resulting phase. That call must happen each
 * frame so the sliding copies move, and in sync. free releases both scene objects.
 */
using UnityEngine;
using System.Collections.Generic;

using Scene;
using Gfx;
using Math;
using Util;
using Vector2Util = Math.Vector2Util;

namespace Game
{
    public class ArrowUpgrade : IUpdated, IFreeable
    {
        /// <summary>
        /// CURR_TIME and MOVE_TIME are static, so every ArrowUpgrade reads the same phase.
        /// </summary>
        private static float CURR_TIME = 0f;
        private static float MOVE_TIME = 0f;
        private static float FADE_IN_TIME = 0.5f;
        private static float FADE_OUT_TIME = 0.5f;

        private static float FADING_ARROW_WAIT_TIME = 0f;
        private static float FADING_ARROW_MOVE_TIME = 1.25f;
        private static float FADING_ARROW_PERIOD =
            FADING_ARROW_WAIT_TIME+FADING_ARROW_MOVE_TIME;

        private static Range FADING_ARROW_SCALE =
            new Range(1f, 1f);
        private static float FADING_ARROW_MOVE_SPD = 5f;

        /// <summary>
        /// The apex is at the origin and the base lies 5 units above it, so the triangle points
        /// down from pos.
        /// </summary>
        private static readonly List<Vector2> ARROW_POINTS = ListUtil.Create(
            new Vector2(0f, 0f),
            new Vector2(5f, 5f),
            new Vector2(-5f, 5f)
        );
        private static VectorArt ARROW_ART = new VectorArt(ARROW_POINTS, ColorUtil.CLEAR, 0f,
            Base.SHIELD_GREEN);

        private Vector2 pos_;
        private bool active_;

        private GraphicSceneObject arrow_;
        private GraphicSceneObject fadingArrow_;

        public ArrowUpgrade(Vector2 pos, SceneType sceneType)
        {
            pos_ = pos;
            active_ = false;

            // Both objects share one art and one spot. arrow_ starts transparent, and fadingArrow_
            // stays hidden until the first update.
            arrow_ = new GraphicSceneObject(ARROW_ART, sceneType, pos, ZGroup.BASE_BOTTOM, 1);
            fadingArrow_ = new GraphicSceneObject(ARROW_ART, sceneType, pos, ZGroup.BASE_BOTTOM, 1);

            SceneMgr.Instance.addSceneObject(arrow_);
            SceneMgr.Instance.addSceneObject(fadingArrow_);

            arrow_.setAlpha(0f);
            fadingArrow_.setVisible(false);
        }

        public static void UpdateArrowTime(float elapsedTime)
        {
            CURR_TIME += elapsedTime;
            // MOVE_TIME is the time into the current 1.25 s slide, for example 2.0 s total gives
            // 0.75.
            MOVE_TIME = CURR_TIME%FADING_ARROW_PERIOD;
        }

        public void move(Vector2 dist)
        {
            pos_ += dist;
            arrow_.move(dist);

            fadingArrow_.move(dist);
        }

        public void moveTo(Vector2 pos)
        {
            move(pos-pos_);
        }

        public void activate()
        {
            if (!active_)
            {
                active_ = true;
            }
        }

        public void deactivate()
        {
            active_ = false;
        }

        public void update(float elapsedTime)
        {
            float alpha = arrow_.getAlpha();

            if (active_)
            {
                alpha += elapsedTime/FADE_IN_TIME;
            }
            else
            {
                alpha -= elapsedTime/FADE_OUT_TIME;
            }
            // Fades take 0.5 s each way, and alpha is held within 0..1.
            alpha = Mathf.Clamp01(alpha);

            if (MOVE_TIME < FADING_ARROW_WAIT_TIME)
            {
                fadingArrow_.setVisible(false);
            }
            else
            {
                MOVE_TIME -= FADING_ARROW_WAIT_TIME;

                // movePerc goes from 0 to 1 over the slide. At 0.625 s the copy is 2.5 units below
                // pos_, at half the main arrow's alpha.
                float movePerc = MOVE_TIME/FADING_ARROW_MOVE_TIME;

                fadingArrow_.setVisible(true);
                fadingArrow_.moveTo(pos_+Vector2Util.NEG_UNIT_Y*FADING_ARROW_MOVE_SPD*movePerc);
                fadingArrow_.setAlpha((1f-movePerc)*alpha);
                fadingArrow_.setScale(FADING_ARROW_SCALE.getValue(movePerc));
            }

            arrow_.setAlpha(alpha);
        }

        public void free()
        {
            arrow_.free();
            fadingArrow_.free();
        }
    }
}
