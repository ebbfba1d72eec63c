/*
 * Applies a path adjustment over a grid-aligned area shape at pos_. updateAdjustment unregisters
 * from the previous cells and refills the reused cells_ list from the grid for area_ at pos_. It
 * registers with those cells only while enabled, and each register or unregister dirties the grid.
 */
namespace Nav
{
    using UnityEngine;

    public class NavGridCellPathAdjustmentArea : NavGridCellPathAdjustment
    {
        internal NavGridCellObjectAreaType area_;

        /// <summary>
        /// area_ must be set before updateAdjustment runs, since the base constructor leaves the
        /// cell set empty.
        /// </summary>
        public NavGridCellPathAdjustmentArea(NavGrid grid, Vector2 pos, NavGridCellObjectAreaType area, float weight, float weightModifier, bool inclusive, params NavGridGoalObject[] layers) : base(grid, pos, weight, weightModifier, inclusive, layers)
        {
            this.area_ = area;
            this.updateAdjustment();
        }

        protected override void updateAdjustment()
        {
            if (this.grid_ != null)
            {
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
                this.grid_.getCellsInArea(this.pos_, this.area_, ref this.cells_);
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
