/*
 * Turns a comma-separated chain of cell directions into a list of steps plus the summed offset
 * they reach from a start cell. getRotation maps each step through the rotation angle's table,
 * keyed by the direction's val_, and re-sums the offsets for a rotated copy.
 */
namespace Nav
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    public class NavGridCellGatherer
    {
        private List<CellDirection> dirs_ = new List<CellDirection>();
        /// <summary>
        /// Total offset of all steps, i.e. the relative cell this gatherer reaches.
        /// </summary>
        internal int xDiff_;
        internal int yDiff_;

        public NavGridCellGatherer() : this(string.Empty)
        {
        }

        /// <summary>
        /// Each token is looked up through CellDirection.GetCellDirection. For example, "U,U"
        /// stores U twice and doubles U's offsets in xDiff_ and yDiff_. An empty description yields
        /// no steps and a zero offset.
        /// </summary>
        public NavGridCellGatherer(string description)
        {
            if (description != string.Empty)
            {
                string[] strArray = Regex.Split(description, ",");
                int length = strArray.Length;
                for (int i = 0; i < length; i++)
                {
                    string str = strArray[i];
                    CellDirection cellDirection = CellDirection.GetCellDirection(str);
                    this.xDiff_ += cellDirection.xDiff_;
                    this.yDiff_ += cellDirection.yDiff_;
                    this.dirs_.Add(cellDirection);
                }
            }
        }

        internal NavGridCellGatherer getRotation(NavGridRotationAngle rotationAngle)
        {
            NavGridCellGatherer gatherer = new NavGridCellGatherer();
            int count = this.dirs_.Count;
            for (int i = 0; i < count; i++)
            {
                CellDirection direction = this.dirs_[i];
                CellDirection rotated = rotationAngle.rotations_[direction.val_];
                gatherer.xDiff_ += rotated.xDiff_;
                gatherer.yDiff_ += rotated.yDiff_;
                gatherer.dirs_.Add(rotated);
            }
            return gatherer;
        }
    }
}
