/*
 * Collects shared drawing values for tower bodies, range circles, selection boxes, rally rays and
 * success or failure feedback as static readonly fields, set once when the class is first used so
 * every drawing site reads the same values.
 */
using UnityEngine;
using Util;

namespace Game
{
    public class Constants
    {
        // Draw Constants
        public static readonly Color TOWER_INNER_COLOR = ColorUtil.CreateColor(0x593F3FFFu);
        public static readonly Color TOWER_RIM_COLOR = ColorUtil.CLEAR;
        public static readonly int RANGE_RIM_WIDTH = 0;
        /// <summary>
        /// Both range alphas lie between 0 and 1, and the rim value is higher than the fill value.
        /// </summary>
        public static readonly float RANGE_RIM_ALPHA = 0.5f;
        public static readonly float RANGE_INNER_ALPHA = 0.35f;

        public static readonly int SELECT_BORDER_WIDTH = 1;
        public static readonly float SELECT_BORDER_ALPHA = 0.65f;
        public static readonly float SELECT_FILL_ALPHA = 0.5f;

        public static readonly Color RALLY_RAY_COLOR = ColorUtil.BLACK;
        public static readonly float RALLY_RAY_ALPHA = 1.0f;
        public static readonly int RALLY_RAY_WIDTH = 1;

        public static readonly Color SUCCESS_COLOR = ColorUtil.GREEN;
        public static readonly Color FAILURE_COLOR = ColorUtil.RED;
    }
}
