/*
 * Weights the grid cells covered by an arbitrary collision shape. The shape passed in and the one
 * handed out both go through Clone. updateShape moves the stored shape to pos_, detaches from the
 * old cells, takes the grid's cells for the shape, and attaches to them when enabled.
 */
namespace Nav
{
    using Collision;
    using UnityEngine;

    public class NavGridCellObjectShape : NavGridCellObject
    {
        private CollisionShape shape_;

        public NavGridCellObjectShape(NavGrid grid, CollisionShape shape) : this(grid, shape, DEFAULT_WEIGHT, DEFAULT_WEIGHT_MODIFIER)
        {
        }

        public NavGridCellObjectShape(NavGrid grid, CollisionShape shape, float weight, float weightModifier)
        {
            this.grid_ = grid;
            this.enabled_ = true;
            this.moveWeight_ = weight;
            this.moveWeightModifier_ = weightModifier;
            // pos_ starts at the shape's own position. move and moveTo later shift the stored
            // shape to follow pos_.
            this.pos_ = shape.getPosition();
            this.shape_ = (CollisionShape) shape.Clone();
            this.updateShape();
        }

        public static NavGridCellObjectShape CreateObstacle(NavGrid grid, CollisionShape shape)
        {
            return new NavGridCellObjectShape(grid, shape, OBSTACLE_WEIGHT, OBSTACLE_WEIGHT_MODIFIER);
        }

        public CollisionShape getShape()
        {
            return (CollisionShape) this.shape_.Clone();
        }

        protected override void updateShape()
        {
            if (this.grid_ != null)
            {
                this.shape_.moveTo(this.pos_);
                if (this.cells_.Count > 0)
                {
                    int count = this.cells_.Count;
                    for (int i = 0; i < count; i++)
                    {
                        NavGridCell cell = this.cells_[i];
                        cell.removeCellObject(this);
                    }
                }
                // Replaces cells_ with the list the grid returns instead of refilling the old one.
                this.cells_ = this.grid_.getCellsInShape(this.shape_);
                if (this.enabled_)
                {
                    int count = this.cells_.Count;
                    for (int j = 0; j < count; j++)
                    {
                        NavGridCell cell = this.cells_[j];
                        cell.attachCellObject(this);
                    }
                }
            }
        }

        /// <summary>
        /// The position follows the new shape, discarding any earlier move.
        /// </summary>
        public void setShape(CollisionShape shape)
        {
            this.shape_ = (CollisionShape) shape.Clone();
            this.pos_ = this.shape_.getPosition();
            this.updateShape();
        }
    }
}
