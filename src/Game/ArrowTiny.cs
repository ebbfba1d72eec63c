/*
 * Draws a small animated arrow made of a vector triangle and two shield outlines, placed next to a
 * position and facing a given direction. Each frame, update moves the arrow out and back along
 * that direction on a repeating 2.5 s cycle and fades it in. When close is called, the cycle
 * restarts from the arrow's own time offset. The arrow then fades out partway through the next
 * outward move. shouldClose reports when that phase allows a clean close. move and moveTo shift
 * the whole group, and free releases the scene object and the shields.
 */
using UnityEngine;
using System.Collections.Generic;

using Scene;
using Gfx;
using Util;
using Limbo;
using Math;

using Vector2Util = Math.Vector2Util;

namespace Game
{
    public class ArrowTiny : IUpdated, IFreeable
    {
        private static readonly float ARROW_MOVE_TIME = 0.66667f;
        private static readonly float ARROW_WAIT_TIME = 1.83333f;

        private static readonly float ARROW_MOVE = 4f;

        private static readonly float ARROW_FADE_TIME = 0.5f;

        private static readonly int ARROW_SHIELD_QTY = 2;

        private static readonly float ARROW_THICKNESS = 1f;
        private static readonly Color ARROW_COLOR = Base.SHIELD_GREEN;
        /// <summary>
        /// Triangle with its tip on +y and its base at y = -2. It is shared by the fill graphic and
        /// by every shield outline.
        /// </summary>
        private static readonly List<Vector2> ArrowPoints = ListUtil.Create(
            new Vector2(0f, 3f),
            new Vector2(5f, -2f),
            new Vector2(-5f, -2f)
        );

        private static readonly Graphic ArrowGfx = CreateArrowGfx();

        private bool fadeIn_;
        private bool finishMove_;
        private float currTime_;
        private float timeOffset_;

        private Vector2 pos_;
        private Vector2 startPos_;
        private Vector2 arrowPos_;
        private Vector2 dir_;

        private GraphicSceneObject arrowObj_;
        private List<Shield> shieldObjs_ = new List<Shield>();

        /// <summary>
        /// The arrow starts at position + offset, pushed 2 units further along direction, and fully
        /// transparent. timeOffset seeds currTime_ so several arrows can run out of phase with each
        /// other.
        /// </summary>
        public ArrowTiny(Vector2 position, Vector2 offset, Vector2 direction, SceneType sceneType, float timeOffset)
        {
            fadeIn_ = true;
            currTime_ = timeOffset;
            timeOffset_ = timeOffset;
            pos_ = position;
            startPos_ = pos_+offset+direction*2f;
            arrowPos_ = startPos_;
            dir_ = direction;
            finishMove_ = false;

            // The art points along +y, so the direction's orientation is shifted by -90 to turn
            // the tip onto dir_.
            var arrowOrient = -90f + Vector2Util.GetOrientation(dir_);

            arrowObj_ = new GraphicSceneObject(ArrowGfx, sceneType, startPos_, ZGroup.OVERLAY, 0);
            SceneMgr.Instance.addSceneObject(arrowObj_);
            arrowObj_.setOrientation(arrowOrient);
            arrowObj_.setAlpha(0f);

            var limboMgr = GameMgr.Instance.getLimboMgr();

            // Each shield's start time is staggered by HALO_PERIOD / ARROW_SHIELD_QTY. With two
            // shields, the second one runs half a period behind the first.
            for (int i = 0; i < ARROW_SHIELD_QTY; ++i)
            {
                Shield shield = new Shield(startPos_, ArrowPoints,
                    timeOffset + Shield.HALO_WAIT_TIME + 0.125f
                    + i * Shield.HALO_PERIOD/ARROW_SHIELD_QTY,
                    sceneType, limboMgr,
                    ZGroup.OVERLAY, ZGroup.OVERLAY,
                    true, false, false, 1.5f,
                    ARROW_THICKNESS, true, ARROW_COLOR);

                shield.setOrientation(arrowOrient);
                shieldObjs_.Add(shield);
            }
        }

        private static Graphic CreateArrowGfx()
        {
            return new VectorArt(
            ArrowPoints, ARROW_COLOR, ARROW_THICKNESS,
            ColorUtil.CreateColor(ARROW_COLOR, 0.5f));
        }

        /// <summary>
        /// pos_, startPos_ and arrowPos_ all shift by the same amount, so the offset from the
        /// anchor and the motion in progress both stay the same.
        /// </summary>
        public void move(Vector2 dist)
        {
            pos_ += dist;
            startPos_ += dist;
            arrowPos_ += dist;

            arrowObj_.moveTo(arrowPos_);

            foreach (var s in shieldObjs_)
            {
                s.moveTo(arrowPos_);
            }
        }

        public void moveTo(Vector2 pos)
        {
            move(pos-pos_);
        }

        public void update(float elapsedTime)
        {
            currTime_ += elapsedTime;

            foreach (var s in shieldObjs_)
            {
                s.update(elapsedTime);
            }

            // The cycle lasts 0.66667 + 1.83333 = 2.5 s: a move phase followed by a rest at
            // startPos_.
            float totalCycleTime = ARROW_MOVE_TIME + ARROW_WAIT_TIME;
            float movCurrTime = currTime_ % totalCycleTime;
            if (movCurrTime < ARROW_MOVE_TIME)
            {
                float movePerc = movCurrTime/ARROW_MOVE_TIME;
                // sin(pi * perc) rises from 0 to 1 and falls back, so the arrow goes out and
                // returns. For example, at perc 0.5 it sits 4 units along dir_. Max keeps the
                // distance from going negative.
                float moveDist = Mathf.Max(0f, ARROW_MOVE*Mathf.Sin(Mathf.PI*movePerc));
                arrowPos_ = startPos_+dir_*moveDist;

                // Control fade
                if (finishMove_ && movePerc > 0.5f)
                {
                    // After close, the fade-out starts only once the arrow is on its way back in
                    // the move phase.
                    fadeIn_ = false;
                }
            }
            else
            {
                arrowPos_ = startPos_;
            }

            if (fadeIn_)
            {
                float alpha = arrowObj_.getAlpha();
                alpha += elapsedTime/ARROW_FADE_TIME;
                arrowObj_.setAlpha(alpha);
                arrowObj_.setVisible(true);

                // The scene objects are repositioned only in this branch, so while fading out the
                // arrow and shields stay where they last were.
                arrowObj_.moveTo(arrowPos_);

                foreach (var s in shieldObjs_)
                {
                    s.setAlpha(alpha);
                    s.moveTo(arrowPos_);
                }
            }
            else
            {
                float alpha = arrowObj_.getAlpha();
                alpha -= elapsedTime/ARROW_FADE_TIME;
                arrowObj_.setAlpha(alpha);

                // The shields follow the fading alpha only once the arrow's alpha is below 1.
                if (alpha < 1f)
                {
                    foreach (var s in shieldObjs_)
                    {
                        s.setAlpha(alpha);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only during the second half of the move phase, between 0.333 s and 0.667 s
        /// into the cycle. It is true while the arrow heads out or rests.
        /// </summary>
        public bool shouldClose()
        {
            float totalCycleTime = ARROW_MOVE_TIME + ARROW_WAIT_TIME;
            float movCurrTime = currTime_ % totalCycleTime;

            return movCurrTime < ARROW_MOVE_TIME*0.5f
                || movCurrTime > ARROW_MOVE_TIME;
        }

        public void close()
        {
            // Restarting at timeOffset_ puts the arrow at the start of a move phase with fading
            // still on. The fade-out then triggers halfway through that move.
            currTime_ = timeOffset_;
            finishMove_ = true;
        }

        public void free()
        {
            arrowObj_.free();
            ListUtil.ClearAndFree(shieldObjs_);
        }
    }
}
