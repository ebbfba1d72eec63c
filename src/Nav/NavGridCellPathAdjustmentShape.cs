/*
 * Applies a path adjustment over the cells covered by a collision shape. The constructor clones
 * the shape and takes its position as pos_. updateAdjustment moves the clone to pos_ before asking
 * the grid which cells it covers, so move and moveTo shift the covered area. Registration with
 * cells happens only while enabled.
 */
namespace Nav
{
    using Collision;
    using UnityEngine;

    public class NavGridCellPathAdjustmentShape : NavGridCellPathAdjustment
    {
        internal CollisionShape shape_;

        public NavGridCellPathAdjustmentShape(NavGrid grid, CollisionShape shape, float weight, float weightModifier, bool inclusive, params NavGridGoalObject[] layers) : base(grid, shape.getPosition(), weight, weightModifier, inclusive, layers)
        {
            this.shape_ = shape.Clone() as CollisionShape;
            this.updateAdjustment();
        }

        protected override void updateAdjustment()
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
                        cell.removePathAdjustmentObject(this);
                    }
                    this.cells_.Clear();
                }
                // The grid's returned list replaces cells_ rather than refilling it.
                this.cells_ = this.grid_.getCellsInShape(this.shape_);
                if (this.enabled_)
                {
                    int count = this.cells_.Count;
                    for (int j = 0; j < count; j++)
                    {
                        NavGridCell cell = this.cells_[j];
                        cell.attachPathAdjustmentObject(this);
                    }
                }
            }
        }
    }
}
