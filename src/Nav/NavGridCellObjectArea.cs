/*
 * Weights the cells of a grid-aligned area shape placed at a position. updateShape detaches from
 * the old cells and asks the grid for the cells of shape_ at pos_, filling the reused cells_ list.
 * It attaches only when enabled, so a disabled object still tracks its coverage without adding
 * cost.
 */
namespace Nav
{
    using UnityEngine;

    public class NavGridCellObjectArea : NavGridCellObject
    {
        private NavGridCellObjectAreaType shape_;

        public NavGridCellObjectArea(NavGrid grid, Vector2 pos, NavGridCellObjectAreaType area) : this(grid, pos, area, DEFAULT_WEIGHT, DEFAULT_WEIGHT_MODIFIER)
        {
        }

        public NavGridCellObjectArea(NavGrid grid, Vector2 pos, NavGridCellObjectAreaType shape, float weight, float weightModifier)
        {
            this.grid_ = grid;
            this.enabled_ = true;
            this.moveWeight_ = weight;
            this.moveWeightModifier_ = weightModifier;
            this.pos_ = pos;
            this.shape_ = shape;
            this.updateShape();
        }

        /// <summary>
        /// Creates a single-cell obstacle whose obstacle weight and modifier saturate the cell it
        /// covers.
        /// </summary>
        public static NavGridCellObjectArea CreateObstacle(NavGrid grid, Vector2 pos)
        {
            return new NavGridCellObjectArea(grid, pos, NavGridCellObjectAreaType.ONE_BY_ONE, OBSTACLE_WEIGHT, OBSTACLE_WEIGHT_MODIFIER);
        }

        protected override void updateShape()
        {
            // Without a grid nothing is detached or gathered, and cells_ is left as it was.
            if (this.grid_ != null)
            {
                if (this.cells_.Count > 0)
                {
                    int count = this.cells_.Count;
                    for (int i = 0; i < count; i++)
                    {
                        NavGridCell cell = this.cells_[i];
                        cell.removeCellObject(this);
                    }
                    this.cells_.Clear();
                }
                this.grid_.getCellsInArea(this.pos_, this.shape_, ref this.cells_);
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

        public void setShape(NavGridCellObjectAreaType shape)
        {
            this.shape_ = shape;
            this.updateShape();
        }
    }
}
