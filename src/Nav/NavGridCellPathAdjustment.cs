/*
 * Base for objects that change path costs only for selected goal layers, leaving the cells' own
 * weight alone. A subclass's updateAdjustment registers the object on the cells it covers, and
 * each cell later reads moveWeight_, moveWeightModifier_, inclusive_ and layers_ in
 * adjustPathCellWeight. enable, disable, move and moveTo update state and then rerun
 * updateAdjustment. free unregisters the object from each of its cells.
 */
namespace Nav
{
    using Collision;
    using System.Collections.Generic;
    using UnityEngine;
    using Util;

    public abstract class NavGridCellPathAdjustment : IFreeable
    {
        protected List<NavGridCell> cells_ = new List<NavGridCell>();
        protected Vector2 pos_;
        protected NavGrid grid_;
        protected bool enabled_;
        internal float moveWeight_;
        internal float moveWeightModifier_;
        /// <summary>
        /// When true, the adjustment applies only to the goal layers in layers_. When false, it
        /// applies to every other layer.
        /// </summary>
        internal bool inclusive_;
        /// <summary>
        /// Goal objects whose layer_ values are compared with the layer being costed, copied from
        /// the params array into a new list.
        /// </summary>
        internal List<NavGridGoalObject> layers_;

        /// <summary>
        /// Doesn't gather cells. Each subclass constructor calls updateAdjustment once its own
        /// shape field is set, because updateAdjustment needs that field.
        /// </summary>
        internal NavGridCellPathAdjustment(NavGrid grid, Vector2 pos, float weight, float weightModifier, bool inclusive, params NavGridGoalObject[] layers)
        {
            this.grid_ = grid;
            this.enabled_ = true;
            this.moveWeight_ = weight;
            this.moveWeightModifier_ = weightModifier;
            this.pos_ = pos;
            this.inclusive_ = inclusive;
            this.layers_ = new List<NavGridGoalObject>(layers);
        }

        public void enable()
        {
            if (!this.enabled_)
            {
                this.enabled_ = true;
                this.updateAdjustment();
            }
        }

        public void disable()
        {
            if (this.enabled_)
            {
                this.enabled_ = false;
                this.updateAdjustment();
            }
        }

        public bool isEnabled()
        {
            return this.enabled_;
        }

        /// <summary>
        /// Unlike in NavGridCellObject, no cell is told here. The new value is read the next time a
        /// cell runs adjustPathCellWeight.
        /// </summary>
        protected void setMoveWeight(float weight)
        {
            this.moveWeight_ = weight;
        }

        protected void setMoveWeightModifier(float weightModifier)
        {
            this.moveWeightModifier_ = weightModifier;
        }

        public List<NavGridCell> getCells()
        {
            return new List<NavGridCell>(this.cells_);
        }

        public void move(Vector2 dist)
        {
            this.pos_ += dist;
            this.updateAdjustment();
        }

        public void moveTo(Vector2 pos)
        {
            this.pos_ = pos;
            this.updateAdjustment();
        }

        public Vector2 getPosition()
        {
            return this.pos_;
        }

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

        public virtual void free()
        {
            int count = this.cells_.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCell cell = this.cells_[i];
                cell.removePathAdjustmentObject(this);
            }
            this.cells_.Clear();
        }

        protected abstract void updateAdjustment();
    }
}
