/*
 * Base for objects that add movement cost to the grid cells they cover. A subclass's updateShape
 * decides which cells are covered and attaches the object to them. enable, disable, move and
 * moveTo change state and then call updateShape, and the weight setters ask each covered cell to
 * recompute. free detaches the object from its cells and empties cells_.
 */
namespace Nav
{
    using Collision;
    using System.Collections.Generic;
    using UnityEngine;
    using Util;

    public abstract class NavGridCellObject : IFreeable
    {
        protected List<NavGridCell> cells_ = new List<NavGridCell>();
        protected Vector2 pos_;
        protected NavGrid grid_;
        protected bool enabled_;
        internal float moveWeight_;
        internal float moveWeightModifier_;
        public const float DEFAULT_WEIGHT = 0f;
        public const float DEFAULT_WEIGHT_MODIFIER = 1f;
        /// <summary>
        /// NavGridCell compares against OBSTACLE_WEIGHT by exact equality to recognise an obstacle
        /// object, which then saturates every cell it is attached to.
        /// </summary>
        public const float OBSTACLE_WEIGHT = 1000f;
        public const float OBSTACLE_WEIGHT_MODIFIER = 1000f;

        internal NavGridCellObject()
        {
        }

        public void enable()
        {
            if (!this.enabled_)
            {
                this.enabled_ = true;
                this.updateShape();
            }
        }

        public void disable()
        {
            if (this.enabled_)
            {
                this.enabled_ = false;
                this.updateShape();
            }
        }

        public bool isEnabled()
        {
            return this.enabled_;
        }

        /// <summary>
        /// Cells rebuild their weight from their attached objects rather than applying a
        /// difference, so changing the value in place keeps every covered cell consistent.
        /// </summary>
        protected void setMoveWeight(float weight)
        {
            this.moveWeight_ = weight;
            int count = this.cells_.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCell cell = this.cells_[i];
                cell.updateCellWeight();
            }
        }

        protected void setMoveWeightModifier(float weightModifier)
        {
            this.moveWeightModifier_ = weightModifier;
            int count = this.cells_.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCell cell = this.cells_[i];
                cell.updateCellWeight();
            }
        }

        /// <summary>
        /// Returns a copy, so callers can't change the covered set.
        /// </summary>
        public List<NavGridCell> getCells()
        {
            return new List<NavGridCell>(this.cells_);
        }

        public void move(Vector2 dist)
        {
            this.pos_ += dist;
            this.updateShape();
        }

        public void moveTo(Vector2 pos)
        {
            this.pos_ = pos;
            this.updateShape();
        }

        public Vector2 getPosition()
        {
            return this.pos_;
        }

        /// <summary>
        /// Averages the covered cells' centres; cells at (0,0) and (2,0) give (1,0). With no cells
        /// it falls back to pos_.
        /// </summary>
        public Vector2 getAvgPosition()
        {
            int count = this.cells_.Count;
            if (count <= 0)
            {
                return this.pos_;
            }
            Vector2 v = new Vector2();
            for (int i = 0; i < count; i++)
            {
                v += this.cells_[i].getPosition();
            }
            return (v / count);
        }

        public List<CollisionShape> getCollisionShapes()
        {
            List<CollisionShape> list = new List<CollisionShape>();
            int count = this.cells_.Count;
            for (int i = 0; i < count; i++)
            {
                CollisionShape cellCollisionShape = this.cells_[i].getCollisionShape();
                list.Add(cellCollisionShape);
            }
            return list;
        }

        /// <summary>
        /// Detaches only from the current cells. A later move, or enable after disable, runs
        /// updateShape and attaches the object again.
        /// </summary>
        public virtual void free()
        {
            int count = this.cells_.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCell cell = this.cells_[i];
                cell.removeCellObject(this);
            }
            this.cells_.Clear();
        }

        protected abstract void updateShape();
    }
}
