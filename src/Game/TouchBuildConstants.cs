/*
 * Holds shared values for touch building: a short delay, a movement threshold, a fixed drag offset
 * and one overlay box for each tower footprint size.
 */
using System.Collections.Generic;
using UnityEngine;
using Nav;
using Math;

namespace Game
{
    internal static class TouchBuildConstants
    {
        internal static readonly float MISSCLICK_DELAY = .1f;
        internal static readonly float INITIAL_DIST_MOVED_THRESHOLD = 5f;
        internal static readonly Vector2 TOUCH_DRAG_OFFSET = new Vector2(0f, -40f);

        /// <summary>
        /// The overlay boxes are built from 1.5, 2.5 and 3.5 cells. The 1x1 values also add 6 and
        /// 4, giving 54 and 52 for a cell size of 32.
        /// </summary>
        internal static readonly Dictionary<NavGridCellObjectAreaType, AABBox> OverlayBounds = CreateOverlayBounds();
        private static Dictionary<NavGridCellObjectAreaType, AABBox> CreateOverlayBounds()
        {
            Dictionary<NavGridCellObjectAreaType, AABBox> newDictionary = new Dictionary<NavGridCellObjectAreaType, AABBox>();
            newDictionary.Add(NavGridCellObjectAreaType.ONE_BY_ONE, new AABBox(Game.GRID_CELL_SIZE * 1.5f + 6f, Game.GRID_CELL_SIZE * 1.5f + 4f));
            newDictionary.Add(NavGridCellObjectAreaType.TWO_BY_TWO, new AABBox(Game.GRID_CELL_SIZE * 2.5f, Game.GRID_CELL_SIZE * 2.5f));
            newDictionary.Add(NavGridCellObjectAreaType.THREE_BY_THREE, new AABBox(Game.GRID_CELL_SIZE * 3.5f, Game.GRID_CELL_SIZE * 3.5f));
            return newDictionary;
        }
    }
}
