/*
 * Abstract base for choosing a target. It keeps a position, and subclasses supply a stat-driven
 * target search, validity checks, a tracker for the choice and range overlay graphics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Collision;
using GameUtil;
using Gfx;
using Math;
using Scene;
using Util;

namespace Game
{
    public abstract class Targeter : ITracker, ICloneable, IFreeable
    {
        protected Vector2 pos_ = new Vector2();

        public Targeter()
        {
        }

        /// <summary>
        /// Only moves the stored position; subclasses with a collision shape override this and
        /// moveTo to move the shape too.
        /// </summary>
        public virtual void move(Vector2 dist)
        {
            pos_ += dist;
        }

        public virtual void moveTo(Vector2 pos)
        {
            pos_ = pos;
        }

        public Vector2 getPosition()
        {
            return pos_;
        }

        public abstract ITracker getTracker();

        public abstract Vector2 getTargetPos();

        public abstract bool isTracking(ITrackable tgt);

        public abstract bool isTrackingSame(ITracker o);

        public abstract void updateTarget(IStat stats);

        public abstract bool hasValidTarget();

        public abstract List<GraphicSceneObject> getRngOverlay(IStat stats);

        public abstract object Clone();

        public abstract void free();
    }
}
