/*
 * Holds one grid cell's search data for one goal layer and exposes it read-only: g_, toGoal_ and
 * horizontal_. g_ starts at float.MaxValue, so a cell that no search sets keeps that value.
 */
namespace Nav
{
    public class NavGridCellPathInfo
    {
        internal bool horizontal_;
        internal NavGridCell toGoal_;
        internal float g_ = float.MaxValue;
        public const float MIN_WALLED_OFF_G_VALUE = 350000f;

        internal NavGridCellPathInfo()
        {
        }

        public float getG()
        {
            return this.g_;
        }

        public bool isHorizontal()
        {
            return this.horizontal_;
        }

        public NavGridCell getCellToGoal()
        {
            return this.toGoal_;
        }
    }
}
