/*
 * Keeps a rectangular grid of square navigation cells and, for each goal layer, a cost from every
 * cell toward that layer's goal cell. The constructor builds the cells in row-major order, links
 * each to its four neighbors and flags the border ring. Goal creation and removal add or drop one
 * NavGridCellPathInfo per cell and tell every registered path and listener. updatePaths then
 * refills every layer with a queue-driven relaxation outward from the goal that charges extra for
 * turns, and getDistanceFromGoal, isWalled and isWalledPos rerun it first when dirty_ is set.
 * hitObstacle walks the cells a segment crosses and reports any with obstacle weight.
 */
using Collision;
using Math;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Nav
{
    public class NavGrid
    {
        /// <summary>
        /// dims_ is the grid's outer box; after construction its l_ and t_ become minPosX_ and
        /// minPosY_, the origin that getCell and getCellsInShape measure cell indices from.
        /// </summary>
        internal AABBox dims_ = new AABBox();
        internal AABBox clampingDims_ = new AABBox();
        private Vector2 center_;
        private int rows_;
        private int cols_;
        /// <summary>
        /// Holds rows_ * cols_ cells in row-major order: row r, column c sits at index r * cols_ +
        /// c, with row 0 at the smallest y.
        /// </summary>
        private List<NavGridCell> cells_ = new List<NavGridCell>();
        private int cellCount_;
        private float minPosX_;
        private float minPosY_;
        /// <summary>
        /// Indexed by layer; createGoalObject and removeGoalObject keep layers_ equal to its count
        /// and each goal's layer_ equal to its index.
        /// </summary>
        private List<NavGridGoalObject> goals_ = new List<NavGridGoalObject>();
        /// <summary>
        /// Sentinel of a ring of paths linked by next_: iteration starts at paths_.next_ and stops
        /// on returning to paths_, and addBefore on the sentinel puts each new path in the ring so
        /// goal changes reach it.
        /// </summary>
        private NavGridPath paths_ = new NavGridPathCollisions();
        private List<INavGridGoalListener> goalListeners_ = new List<INavGridGoalListener>();
        /// <summary>
        /// Static scratch position shared by every NavGrid; the constructor, getCellsInArea and
        /// getAreaCenter overwrite it on each use.
        /// </summary>
        private static Vector2 CellPos;
        /// <summary>
        /// Starting g_ for every cell before a layer's search, so the first finite offer to a cell
        /// replaces it.
        /// </summary>
        private const float DEFAULT_G = float.MaxValue;
        /// <summary>
        /// Static list holding the obstacles wallsOff places for its trial run.
        /// </summary>
        private static List<NavGridCellObject> TempObstacles = new List<NavGridCellObject>();
        /// <summary>
        /// Set by dirty(); getDistanceFromGoal, isWalled and isWalledPos call updatePaths first
        /// when it is set, and updatePaths clears it.
        /// </summary>
        internal bool dirty_;
        /// <summary>
        /// Static sentinel head of the search queue. Cells are chained through next_,
        /// openCells_.next_ is the front and openCellsEnd_ the tail; a cell counts as queued when
        /// its next_ is non-null or it is the tail, which is the test used to avoid adding it
        /// twice.
        /// </summary>
        private static NavGridCell openCells_ = new NavGridCell();
        private static NavGridCell openCellsEnd_;
        private static Vector2 lastIntersection;
        internal float cellSize_;
        internal float halfSize_;
        /// <summary>
        /// cellExtents_ holds half the cell size on both axes and sizes cellShape_.
        /// </summary>
        internal Vector2 cellExtents_;
        /// <summary>
        /// One reusable square the size of a cell; getCellsInShape moves it onto each candidate
        /// cell before testing collision.
        /// </summary>
        private CollisionPoly cellShape_;

        internal int layers_ = 0;

        public NavGrid(float cellSize, int rowCount, int colCount) : this(cellSize, rowCount, colCount, new Vector2())
        {
        }

        /// <summary>
        /// Worked example: cellSize 2, 3 rows, 4 columns and center (0, 0) give minCorner (-4, -3),
        /// a first cell center of (-3, -2), and the cell at row 1, column 2 centered at (1, 0).
        /// </summary>
        public NavGrid(float cellSize, int rowCount, int colCount, Vector2 centerPos)
        {
            this.rows_ = rowCount;
            this.cols_ = colCount;
            this.cellSize_ = cellSize;
            this.halfSize_ = cellSize * 0.5f;
            this.cellExtents_.x = this.halfSize_;
            this.cellExtents_.y = this.cellExtents_.x;
            this.cellShape_ = new CollisionPoly(Vector2Util.ZERO, this.cellExtents_);
            // minCorner is the center moved back by half the grid's width and half its height.
            Vector2 minCorner = new Vector2(centerPos.x - colCount * this.halfSize_, centerPos.y - rowCount * this.halfSize_);
            this.center_.x = centerPos.x;
            this.center_.y = centerPos.y;
            // For now minPosX_ and minPosY_ are the first cell's center, which the loop below
            // offsets by whole cells to place each cell's center; they are replaced after the
            // loop.
            this.minPosX_ = minCorner.x + this.halfSize_;
            this.minPosY_ = minCorner.y + this.halfSize_;
            this.layers_ = 0;
            this.dims_.reset(minCorner.x, minCorner.x + cellSize * colCount, minCorner.y, minCorner.y + cellSize * rowCount);
            this.clampingDims_ = this.dims_;
            this.clampingDims_.scale(0.999999f);
            this.cellCount_ = this.rows_ * this.cols_;
            // Reserving capacity up front lets the loop add every cell without the list growing.
            this.cells_.Capacity = this.cellCount_;
            int cellIndex = 0;
            for (int i = 0; i < this.rows_; i++)
            {
                CellPos.y = this.minPosY_ + i * this.cellSize_;
                for (int j = 0; j < this.cols_; j++)
                {
                    CellPos.x = this.minPosX_ + j * this.cellSize_;
                    NavGridCell navGridCell = new NavGridCell(this, CellPos, j, i);
                    // Row i - 1 sits cols_ entries back, so up_ links to the cell with the next
                    // smaller y and down_ to the next larger; hitObstacle and updatePaths rely on
                    // this same pairing.
                    if (i > 0)
                    {
                        navGridCell.up_ = this.cells_[cellIndex - this.cols_];
                        navGridCell.up_.down_ = navGridCell;
                    }
                    // left_ is the previous cell in the same row; each link is set in both
                    // directions so later code can walk either way.
                    if (j > 0)
                    {
                        navGridCell.left_ = this.cells_[cellIndex - 1];
                        navGridCell.left_.right_ = navGridCell;
                    }
                    this.cells_.Add(navGridCell);
                    cellIndex++;
                }
            }
            // Walk the border from cells_[0]: right along row 0, down the last column, left along
            // the last row, then up column 0. Each step flags the cell it moves onto, so cells_[0]
            // is flagged only when the walk returns to it, and a 1x1 grid flags nothing.
            // updatePaths skips null checks on unflagged cells, so every cell lacking a neighbor
            // has to be flagged here.
            NavGridCell edgeCell = this.cells_[0];
            while (edgeCell.right_ != null)
            {
                edgeCell.right_.isEdge_ = true;
                edgeCell = edgeCell.right_;
            }
            while (edgeCell.down_ != null)
            {
                edgeCell.down_.isEdge_ = true;
                edgeCell = edgeCell.down_;
            }
            while (edgeCell.left_ != null)
            {
                edgeCell.left_.isEdge_ = true;
                edgeCell = edgeCell.left_;
            }
            while (edgeCell.up_ != null)
            {
                edgeCell.up_.isEdge_ = true;
                edgeCell = edgeCell.up_;
            }
            // From here on minPosX_ and minPosY_ are the box's l_ and t_ edges, which getCell,
            // getCellsInArea and getAreaCenter subtract before dividing by cellSize_.
            this.minPosX_ = this.dims_.l_;
            this.minPosY_ = this.dims_.t_;
            // layers_ is 0 here, so this only clears dirty_.
            updatePaths();
        }

        public Vector2 getCenter()
        {
            return this.center_;
        }

        public float getCellSize()
        {
            return this.cellSize_;
        }

        public int getColumns()
        {
            return this.cols_;
        }

        public int getRows()
        {
            return this.rows_;
        }

        public AABBox getBounds()
        {
            return this.dims_;
        }

        public bool isInBounds(Vector2 pos)
        {
            return this.dims_.containsPos(pos);
        }

        /// <summary>
        /// Each path is added to paths_ so it receives addGoal and removeGoal calls as goals
        /// change.
        /// </summary>
        public NavGridPath createPath(Vector2 startPos, int startGoal, bool allowWalling, float minimumMoveRatio)
        {
            NavGridPathCollisions navGridPathCollisions = new NavGridPathCollisions(startPos, startGoal, this, allowWalling, minimumMoveRatio);
            this.paths_.addBefore(navGridPathCollisions);
            return navGridPathCollisions;
        }

        /// <summary>
        /// Registered in paths_ the same way as createPath, but as a NavGridPathNoCollisions.
        /// </summary>
        public NavGridPath createPathIgnoreCollisions(Vector2 startPos, int startGoal)
        {
            NavGridPathNoCollisions navGridPathNoCollisions = new NavGridPathNoCollisions(startPos, startGoal, this);
            this.paths_.addBefore(navGridPathNoCollisions);
            return navGridPathNoCollisions;
        }

        public NavGridNoWallObject createNoWallObject(Vector2 pos)
        {
            return new NavGridNoWallObject(pos, this);
        }

        /// <summary>
        /// Inserts the new goal just before the first precedable goal already present, or at the
        /// end if there is none. Example: with goals [A, B, C] where only B and C are precedable,
        /// the new goal lands at index 1, B and C move to layers 2 and 3, and layers_ becomes 4.
        /// </summary>
        public NavGridGoalObject createGoalObject(Vector2 pos, bool precedable)
        {
            NavGridGoalObject navGridGoalObject = new NavGridGoalObject(pos, precedable, this);
            int i;
            for (i = 0; i < this.layers_; i++)
            {
                NavGridGoalObject otherGoal = this.goals_[i];
                if (otherGoal.precedable_)
                {
                    break;
                }
            }

            this.goals_.Insert(i, navGridGoalObject);
            navGridGoalObject.layer_ = i;
            this.layers_++;

            for (i++; i < this.layers_; i++)
            {
                NavGridGoalObject otherGoal = this.goals_[i];
                otherGoal.layer_++;
            }
            // Each cell gets one more path info appended instead of one inserted at the new layer;
            // updatePaths below resets and recomputes every layer, so only the count has to match
            // layers_.
            for (int j = 0; j < this.cellCount_; j++)
            {
                NavGridCell navGridCell = this.cells_[j];
                navGridCell.pathInfos_.Add(new NavGridCellPathInfo());
            }
            // Paths and then listeners are told the new goal's layer before the costs are
            // recomputed.
            for (NavGridPath navGridPath = this.paths_.next_; navGridPath != this.paths_; navGridPath = navGridPath.next_)
            {
                navGridPath.addGoal(navGridGoalObject.layer_);
            }
            int count = this.goalListeners_.Count;
            for (int k = 0; k < count; k++)
            {
                INavGridGoalListener navGridGoalListener = this.goalListeners_[k];
                navGridGoalListener.onGoalAdded(navGridGoalObject.layer_);
            }
            updatePaths();
            return navGridGoalObject;
        }

        /// <summary>
        /// goalObject must be in goals_; otherwise IndexOf gives -1 and RemoveAt throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal void removeGoalObject(NavGridGoalObject goalObject)
        {
            this.layers_--;
            int goalIndex = this.goals_.IndexOf(goalObject);
            this.goals_.RemoveAt(goalIndex);
            // Each cell drops one path info through ListUtil.Pop so its count keeps matching
            // layers_; as in createGoalObject, updatePaths recomputes all layers afterwards.
            for (int i = 0; i < this.cellCount_; i++)
            {
                NavGridCell navGridCell = this.cells_[i];
                ListUtil.Pop<NavGridCellPathInfo>(navGridCell.pathInfos_);
            }
            for (NavGridPath navGridPath = this.paths_.next_; navGridPath != this.paths_; navGridPath = navGridPath.next_)
            {
                // Paths and listeners receive the removed goal's old index.
                navGridPath.removeGoal(goalIndex);
            }
            int count = this.goalListeners_.Count;
            for (int j = 0; j < count; j++)
            {
                INavGridGoalListener navGridGoalListener = this.goalListeners_[j];
                navGridGoalListener.onGoalRemoved(goalIndex);
            }
            // goalIndex is the removed goal's old index, which now holds the goal that followed it.
            // Every goal from there on moves down one layer.
            while (goalIndex < this.layers_)
            {
                NavGridGoalObject navGridGoalObject = this.goals_[goalIndex];
                navGridGoalObject.layer_--;
                goalIndex++;
            }
            updatePaths();
        }

        /// <summary>
        /// The goal's index in goals_, which equals its layer_, or -1 if it is not on this grid.
        /// </summary>
        internal int getGoalLayer(NavGridGoalObject goalObject)
        {
            return this.goals_.IndexOf(goalObject);
        }

        public int getNumberOfGoalLayers()
        {
            return this.goals_.Count;
        }

        public float getDistanceFromGoal(Vector2 pos)
        {
            return this.getDistanceFromGoal(pos, 0);
        }

        /// <summary>
        /// Cost from pos through every remaining goal, where currentGoal is the goal pos is heading
        /// for now. First the cost inside pos's cell: the straight-line offset from pos to the sum
        /// of the halfPos_ values of the cell and its toGoal_ cell, scaled by the cell's
        /// moveWeight_ per cell size, plus the cell's g_ for currentGoal. Then each later leg is
        /// added: the g_ of goal k's cell in layer k + 1.
        /// </summary>
        public float getDistanceFromGoal(Vector2 pos, int currentGoal)
        {
            if (this.dirty_)
            {
                this.updatePaths();
            }
            // pos must lie on the grid, because getCell returns null outside it and the result is
            // dereferenced directly.
            NavGridCell cell = this.getCell(pos);
            NavGridCellPathInfo navGridCellPathInfo = cell.pathInfos_[currentGoal];
            float dx = pos.x - navGridCellPathInfo.toGoal_.halfPos_.x - cell.halfPos_.x;
            float dy = pos.y - navGridCellPathInfo.toGoal_.halfPos_.y - cell.halfPos_.y;
            float cost = dx * dx + dy * dy;
            // Dividing by cellSize_ counts the distance in cells, so one cell width at weight 1
            // adds 1, the same units as g_.
            cost = Mathf.Sqrt(cost) * cell.moveWeight_ / this.cellSize_;
            cost += navGridCellPathInfo.g_;
            // Example: with 3 layers and currentGoal 0 the loop adds
            // goals_[0].cell_.pathInfos_[1].g_ and goals_[1].cell_.pathInfos_[2].g_, chaining goal
            // 0 to goal 1 to goal 2.
            int lastLayer = this.layers_ - 1;
            while (currentGoal < lastLayer)
            {
                NavGridGoalObject navGridGoalObject = this.goals_[currentGoal];
                currentGoal++;
                navGridCellPathInfo = navGridGoalObject.cell_.pathInfos_[currentGoal];
                cost += navGridCellPathInfo.g_;
            }
            return cost;
        }

        /// <summary>
        /// Listeners receive layer indexes from createGoalObject and removeGoalObject;
        /// removeGoalListener drops only the first matching entry.
        /// </summary>
        public void addGoalListener(INavGridGoalListener listener)
        {
            this.goalListeners_.Add(listener);
        }

        public void removeGoalListener(INavGridGoalListener listener)
        {
            this.goalListeners_.Remove(listener);
        }

        /// <summary>
        /// Example: with minPosX_ -4, minPosY_ -3 and cellSize_ 2, pos (1, 0) gives col floor(5 /
        /// 2) = 2 and row floor(3 / 2) = 1, so index 6 on a 4-column grid. Returns null off the
        /// grid.
        /// </summary>
        public NavGridCell getCell(Vector2 pos)
        {
            float offsetX = pos.x - this.minPosX_;
            float offsetY = pos.y - this.minPosY_;
            int col = Mathf.FloorToInt(offsetX / this.cellSize_);
            int row = Mathf.FloorToInt(offsetY / this.cellSize_);
            int index = row * this.cols_ + col;
            // The index test alone would let col -1 on row 1 wrap to the last cell of row 0, so
            // col is checked on its own; once col is in range, the index test covers the row
            // range.
            if (index < 0 || index >= this.cellCount_ || col >= this.cols_ || col < 0)
            {
                return null;
            }
            return this.cells_[index];
        }

        public NavGridCell getCell(int row, int col)
        {
            int index = row * this.cols_ + col;
            if (index < 0 || index >= this.cellCount_ || col >= this.cols_ || col < 0)
            {
                return null;
            }
            return this.cells_[index];
        }

        /// <summary>
        /// Returns a new list, so callers can reorder or trim it without touching cells_; the cell
        /// objects themselves are shared.
        /// </summary>
        public List<NavGridCell> getCells()
        {
            return new List<NavGridCell>(this.cells_);
        }

        public NavGridCell getGoalCell()
        {
            return this.getGoalCell(0);
        }

        /// <summary>
        /// goalIndex is a layer; an index outside goals_ throws from the list indexer.
        /// </summary>
        public NavGridCell getGoalCell(int goalIndex)
        {
            NavGridGoalObject navGridGoalObject = this.goals_[goalIndex];
            return navGridGoalObject.cell_;
        }

        /// <summary>
        /// One cell per goal in layer order; a cell holding two goals appears twice.
        /// </summary>
        public List<NavGridCell> getGoalCells()
        {
            List<NavGridCell> list = new List<NavGridCell>();
            int count = this.goals_.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridGoalObject navGridGoalObject = this.goals_[i];
                list.Add(navGridGoalObject.cell_);
            }
            return list;
        }

        /// <summary>
        /// Scans every cell and keeps those whose teleportLink_ is set.
        /// </summary>
        public List<NavGridCell> getLinkCells()
        {
            List<NavGridCell> list = new List<NavGridCell>();
            for (int i = 0; i < this.cellCount_; i++)
            {
                NavGridCell navGridCell = this.cells_[i];
                if (navGridCell.teleportLink_ != null)
                {
                    list.Add(navGridCell);
                }
            }
            return list;
        }

        /// <summary>
        /// Each gatherer names an offset in whole cells from pos, and the cell under pos plus that
        /// offset is appended to cellsOut, which is not cleared first. Offsets that land off the
        /// grid are skipped and make the result false, while the in-grid cells are still added.
        /// </summary>
        public bool getCellsInArea(Vector2 pos, NavGridCellObjectAreaType area, ref List<NavGridCell> cellsOut)
        {
            bool result = true;
            int count = area.cellGatherers_.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCellGatherer navGridCellGatherer = area.cellGatherers_[i];
                CellPos.x = pos.x + navGridCellGatherer.xDiff_ * this.cellSize_;
                CellPos.y = pos.y + navGridCellGatherer.yDiff_ * this.cellSize_;
                float offsetX = CellPos.x - this.minPosX_;
                float offsetY = CellPos.y - this.minPosY_;
                int col = Mathf.FloorToInt(offsetX / this.cellSize_);
                int row = Mathf.FloorToInt(offsetY / this.cellSize_);
                int index = row * this.cols_ + col;
                if (index < 0 || index >= this.cellCount_ || col >= this.cols_ || col < 0)
                {
                    result = false;
                }
                else
                {
                    NavGridCell item = this.cells_[index];
                    cellsOut.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Averages the centers of the cells each gatherer offset lands in, without bounds checks,
        /// so off-grid offsets still count. Example: minPosX_ 0, cellSize_ 2 and pos.x 3.1 with one
        /// zero offset give col 1 and center x 0 + 2 + 1 = 3. With no gatherers, pos is returned
        /// unchanged.
        /// </summary>
        public Vector2 getAreaCenter(Vector2 pos, NavGridCellObjectAreaType area)
        {
            Vector2 center;
            center = new Vector2();
            int count = area.cellGatherers_.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCellGatherer navGridCellGatherer = area.cellGatherers_[i];
                CellPos.x = pos.x + navGridCellGatherer.xDiff_ * this.cellSize_;
                CellPos.y = pos.y + navGridCellGatherer.yDiff_ * this.cellSize_;
                float offsetX = CellPos.x - this.minPosX_;
                float offsetY = CellPos.y - this.minPosY_;
                int col = Mathf.FloorToInt(offsetX / this.cellSize_);
                int row = Mathf.FloorToInt(offsetY / this.cellSize_);
                center.x += this.minPosX_ + col * this.cellSize_ + this.halfSize_;
                center.y += this.minPosY_ + row * this.cellSize_ + this.halfSize_;
            }
            if (count > 0)
            {
                center.x /= count;
                center.y /= count;
                return center;
            }
            return pos;
        }

        /// <summary>
        /// Tests only the cells inside the shape's bounding box, turned into row and column ranges
        /// and clamped to the grid, and keeps those whose cell square collides with the shape.
        /// Example: with dims_.l_ 0 and cellSize_ 1, bounds l_ 0.2 and r_ 2.5 give columns 0
        /// through 3; ceiling rounding adds column 3 past r_, and collidesWith decides whether it
        /// is kept.
        /// </summary>
        public List<NavGridCell> getCellsInShape(CollisionShape shape)
        {
            List<NavGridCell> list = new List<NavGridCell>();
            AABBox bounds = shape.getBounds();
            int lastRow = Mathf.CeilToInt((bounds.b_ - this.dims_.t_) / this.cellSize_);
            int lastCol = Mathf.CeilToInt((bounds.r_ - this.dims_.l_) / this.cellSize_);
            int i = Mathf.FloorToInt((bounds.t_ - this.dims_.t_) / this.cellSize_);
            int firstCol = Mathf.FloorToInt((bounds.l_ - this.dims_.l_) / this.cellSize_);
            // After clamping, a box wholly outside the grid leaves an empty row or column range,
            // so the list comes back empty.
            if (lastRow >= this.rows_)
            {
                lastRow = this.rows_ - 1;
            }
            if (lastCol >= this.cols_)
            {
                lastCol = this.cols_ - 1;
            }
            if (i < 0)
            {
                i = 0;
            }
            if (firstCol < 0)
            {
                firstCol = 0;
            }
            while (i <= lastRow)
            {
                int rowStart = i * this.cols_;
                for (int j = firstCol; j <= lastCol; j++)
                {
                    int index = rowStart + j;
                    NavGridCell navGridCell = this.cells_[index];
                    // cellShape_ is shared, so it is moved onto each cell before the test.
                    this.cellShape_.moveTo(navGridCell.pos_);
                    if (shape.collidesWith(this.cellShape_))
                    {
                        list.Add(navGridCell);
                    }
                }
                i++;
            }
            return list;
        }

        /// <summary>
        /// Only marks the costs stale; the next getDistanceFromGoal, isWalled or isWalledPos call
        /// recomputes them.
        /// </summary>
        internal void dirty()
        {
            this.dirty_ = true;
        }

        /// <summary>
        /// True when any cell holding a no-wall object (its noWallObjs_ sentinel has a next_ other
        /// than itself) has a g_ above MIN_WALLED_OFF_G_VALUE in any layer. Both loops stop at the
        /// first such cell.
        /// </summary>
        public bool isWalled()
        {
            if (this.dirty_)
            {
                this.updatePaths();
            }
            bool result = false;
            for (int i = 0; i < this.cellCount_; i++)
            {
                NavGridCell navGridCell = this.cells_[i];
                if (navGridCell.noWallObjs_.next_ != navGridCell.noWallObjs_)
                {
                    for (int j = 0; j < this.layers_; j++)
                    {
                        NavGridCellPathInfo navGridCellPathInfo = navGridCell.pathInfos_[j];
                        if (navGridCellPathInfo.g_ > NavGridCellPathInfo.MIN_WALLED_OFF_G_VALUE)
                        {
                            result = true;
                            break;
                        }
                    }
                    if (result)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        public bool isWalledPos(Vector2 pos)
        {
            return this.isWalledPos(pos, 0);
        }

        /// <summary>
        /// pos must be on the grid. An obstacle cell counts as walled whatever its cost; otherwise
        /// the cell's g_ for currentGoal is compared with &gt;=, where isWalled uses &gt;.
        /// </summary>
        public bool isWalledPos(Vector2 pos, int currentGoal)
        {
            if (this.dirty_)
            {
                this.updatePaths();
            }
            NavGridCell cell = this.getCell(pos);
            if (cell.isObstacle())
            {
                return true;
            }
            NavGridCellPathInfo navGridCellPathInfo = cell.pathInfos_[currentGoal];
            return navGridCellPathInfo.g_ >= NavGridCellPathInfo.MIN_WALLED_OFF_G_VALUE;
        }

        /// <summary>
        /// Tells whether turning obstacleCells into obstacles would wall off a cell holding a
        /// no-wall object. A candidate that holds one itself answers true at once. Otherwise each
        /// candidate gets an obstacle from NavGridCellObjectArea.CreateObstacle, costs are
        /// recomputed, the isWalled test runs, and the obstacles in TempObstacles go to
        /// ClearAndFree.
        /// </summary>
        public bool wallsOff(List<NavGridCell> obstacleCells)
        {
            int count = obstacleCells.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCell navGridCell = obstacleCells[i];
                if (navGridCell.noWallObjs_.next_ != navGridCell.noWallObjs_)
                {
                    return true;
                }
            }
            count = obstacleCells.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCell navGridCell = obstacleCells[i];
                NavGridCellObject item = NavGridCellObjectArea.CreateObstacle(this, navGridCell.pos_);
                TempObstacles.Add(item);
            }
            // Called directly rather than through dirty_, so the test below sees costs that
            // include the trial obstacles.
            updatePaths();
            bool result = false;
            for (int j = 0; j < this.cellCount_; j++)
            {
                NavGridCell cell = this.cells_[j];
                if (cell.noWallObjs_.next_ != cell.noWallObjs_)
                {
                    for (int k = 0; k < this.layers_; k++)
                    {
                        NavGridCellPathInfo navGridCellPathInfo = cell.pathInfos_[k];
                        if (navGridCellPathInfo.g_ > NavGridCellPathInfo.MIN_WALLED_OFF_G_VALUE)
                        {
                            result = true;
                            break;
                        }
                    }
                    if (result)
                    {
                        break;
                    }
                }
            }
            TempObstacles.ClearAndFree();
            return result;
        }

        /// <summary>
        /// Recomputes each layer independently. For each layer it resets all costs, seeds the
        /// goal's four neighbors with half the goal's adjusted move weight, then drains a FIFO
        /// queue: the front cell offers each neighbor its own g_ plus a straight or turning weight,
        /// and a neighbor whose g_ drops takes that cell as toGoal_ and is queued unless already
        /// queued. A cell can be queued again after leaving, so the costs settle only once no offer
        /// lowers any neighbor.
        /// </summary>
        public void updatePaths()
        {
            this.dirty_ = false;
            for (int currentLayer = 0; currentLayer < this.layers_; currentLayer++)
            {
                this.setPathInfosToLayer(currentLayer);
                // Pointing the tail back at the sentinel starts an empty queue; the previous
                // layer's loop ended only when openCells_.next_ was null.
                openCellsEnd_ = openCells_;
                NavGridGoalObject navGridGoalObject = this.goals_[currentLayer];
                NavGridCell navGridCell = navGridGoalObject.cell_;
                navGridCell.currPathInfo_.g_ = 0f;
                navGridCell.currPathInfo_.toGoal_ = navGridCell;
                // A cell's adjustedMoveWeight_ and adjustedDiagWeight_ are read only after
                // adjustPathCellWeight(currentLayer) has run on it, here for the goal and below
                // for each dequeued cell and its link.
                navGridCell.adjustPathCellWeight(currentLayer);
                // Example: a goal with adjusted move weight 1 gives each neighbor g_ 0.5; from a
                // neighbor of weight 1 reached vertically, the next cell up or down gets 1.5 and
                // the cells left and right get 0.5 plus its diagonal weight.
                float firstStepG = navGridCell.adjustedMoveWeight_ * 0.5f;
                // When the goal cell has a teleport link, seeding starts from the linked cell's
                // neighbors, and their toGoal_ points to that linked cell.
                if (navGridCell.teleportLink_ != null)
                {
                    navGridCell = navGridCell.teleportLink_;
                }
                // horizontal_ records the axis a cell was reached along; when that cell is
                // expanded it decides which neighbors get straightG and which get turnG.
                if (navGridCell.up_ != null)
                {
                    navGridCell.up_.currPathInfo_.g_ = firstStepG;
                    navGridCell.up_.currPathInfo_.horizontal_ = false;
                    navGridCell.up_.currPathInfo_.toGoal_ = navGridCell;
                    // Seeding appends without the queued test because the queue was just emptied.
                    openCellsEnd_.next_ = navGridCell.up_;
                    openCellsEnd_ = navGridCell.up_;
                }
                if (navGridCell.down_ != null)
                {
                    navGridCell.down_.currPathInfo_.g_ = firstStepG;
                    navGridCell.down_.currPathInfo_.horizontal_ = false;
                    navGridCell.down_.currPathInfo_.toGoal_ = navGridCell;
                    openCellsEnd_.next_ = navGridCell.down_;
                    openCellsEnd_ = navGridCell.down_;
                }
                if (navGridCell.left_ != null)
                {
                    navGridCell.left_.currPathInfo_.g_ = firstStepG;
                    navGridCell.left_.currPathInfo_.horizontal_ = true;
                    navGridCell.left_.currPathInfo_.toGoal_ = navGridCell;
                    openCellsEnd_.next_ = navGridCell.left_;
                    openCellsEnd_ = navGridCell.left_;
                }
                if (navGridCell.right_ != null)
                {
                    navGridCell.right_.currPathInfo_.g_ = firstStepG;
                    navGridCell.right_.currPathInfo_.horizontal_ = true;
                    navGridCell.right_.currPathInfo_.toGoal_ = navGridCell;
                    openCellsEnd_.next_ = navGridCell.right_;
                    openCellsEnd_ = navGridCell.right_;
                }
                // The front cell stays at the head while its neighbors are appended, and is
                // unlinked only at the end of the pass.
                while (openCells_.next_ != null)
                {
                    NavGridCell cell = openCells_.next_;
                    cell.adjustPathCellWeight(currentLayer);
                    float straightG;
                    float turnG;
                    if (cell.teleportLink_ == null)
                    {
                        // straightG is the cost of continuing on the axis the cell was reached along.
                        // turnG is the cost of turning onto the other axis.
                        straightG = cell.currPathInfo_.g_ + cell.adjustedMoveWeight_;
                        turnG = cell.currPathInfo_.g_ + cell.adjustedDiagWeight_;
                    }
                    else
                    {
                        // A cell marked isTeleportLinkStart_ leaves the queue without offering
                        // anything to its neighbors.
                        if (cell.isTeleportLinkStart_)
                        {
                            openCells_.next_ = openCells_.next_.next_;
                            cell.next_ = null;
                            continue;
                        }
                        // The search jumps to the linked cell: both offers are g_ plus the mean of
                        // the two cells' adjusted move weights, with no turn charge, and the
                        // linked cell's neighbors receive them. Example: g_ 2 with weights 1 and 3
                        // offers 4.
                        cell.teleportLink_.adjustPathCellWeight(currentLayer);
                        turnG = cell.currPathInfo_.g_ + (cell.teleportLink_.adjustedMoveWeight_ + cell.adjustedMoveWeight_) * 0.5f;
                        straightG = cell.currPathInfo_.g_ + (cell.teleportLink_.adjustedMoveWeight_ + cell.adjustedMoveWeight_) * 0.5f;
                        cell = cell.teleportLink_;
                    }
                    // Only edge cells can lack neighbors, so only this branch null-checks them;
                    // the constructor's border flags let the two branches below skip the checks.
                    if (cell.isEdge_)
                    {
                        // Reached horizontally: up and down are turns, and left and right carry on
                        // straight.
                        if (cell.currPathInfo_.horizontal_)
                        {
                            if (cell.up_ != null && cell.up_.currPathInfo_.g_ > turnG)
                            {
                                cell.up_.currPathInfo_.g_ = turnG;
                                cell.up_.currPathInfo_.toGoal_ = cell;
                                cell.up_.currPathInfo_.horizontal_ = false;
                                // Append only if not already queued; a cell that left the queue
                                // earlier has next_ null again and is re-queued with its lower
                                // cost.
                                if (cell.up_.next_ == null && cell.up_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = cell.up_;
                                    openCellsEnd_ = cell.up_;
                                }
                            }
                            if (cell.down_ != null && cell.down_.currPathInfo_.g_ > turnG)
                            {
                                cell.down_.currPathInfo_.g_ = turnG;
                                cell.down_.currPathInfo_.toGoal_ = cell;
                                cell.down_.currPathInfo_.horizontal_ = false;
                                if (cell.down_.next_ == null && cell.down_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = cell.down_;
                                    openCellsEnd_ = cell.down_;
                                }
                            }
                            if (cell.left_ != null && cell.left_.currPathInfo_.g_ > straightG)
                            {
                                cell.left_.currPathInfo_.g_ = straightG;
                                cell.left_.currPathInfo_.toGoal_ = cell;
                                cell.left_.currPathInfo_.horizontal_ = true;
                                if (cell.left_.next_ == null && cell.left_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = cell.left_;
                                    openCellsEnd_ = cell.left_;
                                }
                            }
                            if (cell.right_ != null && cell.right_.currPathInfo_.g_ > straightG)
                            {
                                cell.right_.currPathInfo_.g_ = straightG;
                                cell.right_.currPathInfo_.toGoal_ = cell;
                                cell.right_.currPathInfo_.horizontal_ = true;
                                if (cell.right_.next_ == null && cell.right_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = cell.right_;
                                    openCellsEnd_ = cell.right_;
                                }
                            }
                        }
                        else
                        {
                            // Reached vertically: up and down carry on straight, and left and
                            // right are turns.
                            if (cell.up_ != null && cell.up_.currPathInfo_.g_ > straightG)
                            {
                                cell.up_.currPathInfo_.g_ = straightG;
                                cell.up_.currPathInfo_.toGoal_ = cell;
                                cell.up_.currPathInfo_.horizontal_ = false;
                                if (cell.up_.next_ == null && cell.up_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = cell.up_;
                                    openCellsEnd_ = cell.up_;
                                }
                            }
                            if (cell.down_ != null && cell.down_.currPathInfo_.g_ > straightG)
                            {
                                cell.down_.currPathInfo_.g_ = straightG;
                                cell.down_.currPathInfo_.toGoal_ = cell;
                                cell.down_.currPathInfo_.horizontal_ = false;
                                if (cell.down_.next_ == null && cell.down_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = cell.down_;
                                    openCellsEnd_ = cell.down_;
                                }
                            }
                            if (cell.left_ != null && cell.left_.currPathInfo_.g_ > turnG)
                            {
                                cell.left_.currPathInfo_.g_ = turnG;
                                cell.left_.currPathInfo_.toGoal_ = cell;
                                cell.left_.currPathInfo_.horizontal_ = true;
                                if (cell.left_.next_ == null && cell.left_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = cell.left_;
                                    openCellsEnd_ = cell.left_;
                                }
                            }
                            if (cell.right_ != null && cell.right_.currPathInfo_.g_ > turnG)
                            {
                                cell.right_.currPathInfo_.g_ = turnG;
                                cell.right_.currPathInfo_.toGoal_ = cell;
                                cell.right_.currPathInfo_.horizontal_ = true;
                                if (cell.right_.next_ == null && cell.right_ != openCellsEnd_)
                                {
                                    openCellsEnd_.next_ = cell.right_;
                                    openCellsEnd_ = cell.right_;
                                }
                            }
                        }
                    }
                    else if (cell.currPathInfo_.horizontal_)
                    {
                        // Inner cells have all four neighbors, so the same offers are made without
                        // null checks.
                        if (cell.up_.currPathInfo_.g_ > turnG)
                        {
                            cell.up_.currPathInfo_.g_ = turnG;
                            cell.up_.currPathInfo_.toGoal_ = cell;
                            cell.up_.currPathInfo_.horizontal_ = false;
                            if (cell.up_.next_ == null && cell.up_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = cell.up_;
                                openCellsEnd_ = cell.up_;
                            }
                        }
                        if (cell.down_.currPathInfo_.g_ > turnG)
                        {
                            cell.down_.currPathInfo_.g_ = turnG;
                            cell.down_.currPathInfo_.toGoal_ = cell;
                            cell.down_.currPathInfo_.horizontal_ = false;
                            if (cell.down_.next_ == null && cell.down_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = cell.down_;
                                openCellsEnd_ = cell.down_;
                            }
                        }
                        if (cell.left_.currPathInfo_.g_ > straightG)
                        {
                            cell.left_.currPathInfo_.g_ = straightG;
                            cell.left_.currPathInfo_.toGoal_ = cell;
                            cell.left_.currPathInfo_.horizontal_ = true;
                            if (cell.left_.next_ == null && cell.left_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = cell.left_;
                                openCellsEnd_ = cell.left_;
                            }
                        }
                        if (cell.right_.currPathInfo_.g_ > straightG)
                        {
                            cell.right_.currPathInfo_.g_ = straightG;
                            cell.right_.currPathInfo_.toGoal_ = cell;
                            cell.right_.currPathInfo_.horizontal_ = true;
                            if (cell.right_.next_ == null && cell.right_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = cell.right_;
                                openCellsEnd_ = cell.right_;
                            }
                        }
                    }
                    else
                    {
                        if (cell.up_.currPathInfo_.g_ > straightG)
                        {
                            cell.up_.currPathInfo_.g_ = straightG;
                            cell.up_.currPathInfo_.toGoal_ = cell;
                            cell.up_.currPathInfo_.horizontal_ = false;
                            if (cell.up_.next_ == null && cell.up_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = cell.up_;
                                openCellsEnd_ = cell.up_;
                            }
                        }
                        if (cell.down_.currPathInfo_.g_ > straightG)
                        {
                            cell.down_.currPathInfo_.g_ = straightG;
                            cell.down_.currPathInfo_.toGoal_ = cell;
                            cell.down_.currPathInfo_.horizontal_ = false;
                            if (cell.down_.next_ == null && cell.down_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = cell.down_;
                                openCellsEnd_ = cell.down_;
                            }
                        }
                        if (cell.left_.currPathInfo_.g_ > turnG)
                        {
                            cell.left_.currPathInfo_.g_ = turnG;
                            cell.left_.currPathInfo_.toGoal_ = cell;
                            cell.left_.currPathInfo_.horizontal_ = true;
                            if (cell.left_.next_ == null && cell.left_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = cell.left_;
                                openCellsEnd_ = cell.left_;
                            }
                        }
                        if (cell.right_.currPathInfo_.g_ > turnG)
                        {
                            cell.right_.currPathInfo_.g_ = turnG;
                            cell.right_.currPathInfo_.toGoal_ = cell;
                            cell.right_.currPathInfo_.horizontal_ = true;
                            if (cell.right_.next_ == null && cell.right_ != openCellsEnd_)
                            {
                                openCellsEnd_.next_ = cell.right_;
                                openCellsEnd_ = cell.right_;
                            }
                        }
                    }

                    // Unlink the front cell; a null next_ marks it as no longer queued, so a later
                    // improvement can add it again.
                    openCells_.next_ = openCells_.next_.next_;
                    // In the teleport case cell now refers to the linked cell, so the dequeued
                    // cell is reached back through teleportLink_; this clears the dequeued cell
                    // when the two cells link to each other.
                    if (cell.teleportLink_ == null)
                    {
                        cell.next_ = null;
                    }
                    else
                    {
                        cell.teleportLink_.next_ = null;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the rows through down_ and each row through right_ from cells_[0], which visits
        /// every cell once. Each cell's currPathInfo_ is pointed at its info for layer, and that
        /// info's g_ is set to DEFAULT_G.
        /// </summary>
        private void setPathInfosToLayer(int layer)
        {
            NavGridCell rowStart = this.cells_[0];
            while (rowStart != null)
            {
                for (NavGridCell cell = rowStart; cell != null; cell = cell.right_)
                {
                    cell.currPathInfo_ = cell.pathInfos_[layer];
                    cell.currPathInfo_.g_ = NavGrid.DEFAULT_G;
                }
                rowStart = rowStart.down_;
            }
        }

        /// <summary>
        /// Walks cell by cell through the cells the segment from start to end passes, and returns
        /// true at the first one whose weight_ reaches OBSTACLE_WEIGHT; the start cell is checked
        /// first and the end cell when it is entered. start and end must both be on the grid, since
        /// getCell's result is used without a null check.
        /// </summary>
        public bool hitObstacle(Vector2 start, Vector2 end)
        {
            float dx = end.x - start.x;
            float dy = end.y - start.y;
            NavGridCell navGridCell = this.getCell(start);
            if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
            {
                return true;
            }
            if (dx == 0f && dy == 0f)
            {
                return navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT;
            }
            NavGridCell cell = this.getCell(end);
            // Vertical segment: a negative dy moves toward smaller y, which is the up_ direction.
            if (dx == 0f)
            {
                if (dy < 0f)
                {
                    while (navGridCell != cell)
                    {
                        navGridCell = navGridCell.up_;
                        if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    while (navGridCell != cell)
                    {
                        navGridCell = navGridCell.down_;
                        if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (dy == 0f)
            {
                if (dx < 0f)
                {
                    while (navGridCell != cell)
                    {
                        navGridCell = navGridCell.left_;
                        if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    while (navGridCell != cell)
                    {
                        navGridCell = navGridCell.right_;
                        if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                // lastIntersection is the point where the segment entered the current cell. nextX
                // and nextY are the next vertical and horizontal boundary in the direction of
                // travel.
                lastIntersection.x = start.x;
                lastIntersection.y = start.y;
                if (dx < 0f)
                {
                    if (dy < 0f)
                    {
                        // nextX and nextY start on the sides of the current cell that face the
                        // direction of travel, here its smaller-x and smaller-y sides, and move
                        // one cell size per crossing.
                        float nextX = navGridCell.pos_.x - this.halfSize_;
                        float nextY = navGridCell.pos_.y - this.halfSize_;
                        while (navGridCell != cell)
                        {
                            // tX and tY are how far along the segment, as a fraction of its
                            // length, the next vertical and next horizontal boundary lie. The
                            // smaller one is crossed first. On a tie the vertical step is taken.
                            float tX = (nextX - lastIntersection.x) / dx;
                            float tY = (nextY - lastIntersection.y) / dy;
                            if (tX < tY)
                            {
                                navGridCell = navGridCell.left_;
                                // Crossing a vertical boundary: x snaps to it and y advances by
                                // the same fraction of dy.
                                lastIntersection.x = nextX;
                                lastIntersection.y += tX * dy;
                                nextX -= this.cellSize_;
                            }
                            else
                            {
                                navGridCell = navGridCell.up_;
                                lastIntersection.x += tY * dx;
                                lastIntersection.y = nextY;
                                nextY -= this.cellSize_;
                            }
                            // Each newly entered cell is tested; the loop ends on reaching the end
                            // cell.
                            if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Moving to smaller x and larger y: the boundaries are the smaller-x side
                        // and the larger-y side, and a y crossing steps down_.
                        float nextX = navGridCell.pos_.x - this.halfSize_;
                        float nextY = navGridCell.pos_.y + this.halfSize_;
                        while (navGridCell != cell)
                        {
                            float tX = (nextX - lastIntersection.x) / dx;
                            float tY = (nextY - lastIntersection.y) / dy;
                            if (tX < tY)
                            {
                                navGridCell = navGridCell.left_;
                                lastIntersection.x = nextX;
                                lastIntersection.y += tX * dy;
                                nextX -= this.cellSize_;
                            }
                            else
                            {
                                navGridCell = navGridCell.down_;
                                lastIntersection.x += tY * dx;
                                lastIntersection.y = nextY;
                                nextY += this.cellSize_;
                            }
                            if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (dy < 0f)
                {
                    // Moving to larger x and smaller y: the larger-x and smaller-y sides, stepping
                    // right_ or up_.
                    float nextX = navGridCell.pos_.x + this.halfSize_;
                    float nextY = navGridCell.pos_.y - this.halfSize_;
                    while (navGridCell != cell)
                    {
                        float tX = (nextX - lastIntersection.x) / dx;
                        float tY = (nextY - lastIntersection.y) / dy;
                        if (tX < tY)
                        {
                            navGridCell = navGridCell.right_;
                            lastIntersection.x = nextX;
                            lastIntersection.y += tX * dy;
                            nextX += this.cellSize_;
                        }
                        else
                        {
                            navGridCell = navGridCell.up_;
                            lastIntersection.x += tY * dx;
                            lastIntersection.y = nextY;
                            nextY -= this.cellSize_;
                        }
                        if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // Example with cellSize_ 1, start (0.5, 0.5) in the cell centered there and
                    // end (2.5, 1.5): nextX 1 and nextY 1 give tX 0.25 and tY 0.5, so the walk
                    // steps right and enters at (1, 0.75). Then tX 0.5 against tY 0.25 steps down
                    // to (1.5, 1), and tX 0.25 against tY 1 steps right into the end cell.
                    float nextX = navGridCell.pos_.x + this.halfSize_;
                    float nextY = navGridCell.pos_.y + this.halfSize_;
                    while (navGridCell != cell)
                    {
                        float tX = (nextX - lastIntersection.x) / dx;
                        float tY = (nextY - lastIntersection.y) / dy;
                        if (tX < tY)
                        {
                            navGridCell = navGridCell.right_;
                            lastIntersection.x = nextX;
                            lastIntersection.y += tX * dy;
                            nextX += this.cellSize_;
                        }
                        else
                        {
                            navGridCell = navGridCell.down_;
                            lastIntersection.x += tY * dx;
                            lastIntersection.y = nextY;
                            nextY += this.cellSize_;
                        }
                        if (navGridCell.weight_ >= NavGridCellObject.OBSTACLE_WEIGHT)
                        {
                            return true;
                        }
                    }
                }
            }
            // No cell on the walk, the end cell included, reached obstacle weight.
            return false;
        }
    }
}
