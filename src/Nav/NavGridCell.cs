/*
 * Represents one square of a navigation grid and keeps its movement cost up to date as objects are
 * attached and removed. Attached cell objects feed weight_ and weightModifier_, from which
 * moveWeight_ and diagWeight_ are derived. Path adjustments are only stored here;
 * adjustPathCellWeight folds them into the adjusted weights for one goal layer at a time. Most
 * changes to attachments call dirty on the owning grid. Per-layer search state lives in
 * pathInfos_, and the noWallObjs_ list decides whether the cell may be walled.
 */
namespace Nav
{
    using Collision;
    using System.Collections.Generic;
    using UnityEngine;
    using Util;

    public class NavGridCell
    {
        internal NavGridCell next_;
        private NavGrid gridRef_;
        internal NavGridCell up_;
        internal NavGridCell down_;
        internal NavGridCell left_;
        internal NavGridCell right_;
        internal int row_;
        internal int col_;
        internal Vector2 pos_;
        internal Vector2 halfPos_;
        internal int noWallObjsCount_;
        /// <summary>
        /// Sentinel head of a circular doubly linked list of the no-wall objects on this cell. An
        /// empty list links to itself.
        /// </summary>
        internal NavGridNoWallObject noWallObjs_ = new NavGridNoWallObject();
        internal bool isEdge_;
        internal NavGridCell teleportLink_;
        internal bool isTeleportLinkStart_;
        /// <summary>
        /// Holds one entry per grid layer, created in the constructor and indexed by goal layer in
        /// getPathInfo.
        /// </summary>
        internal List<NavGridCellPathInfo> pathInfos_ = new List<NavGridCellPathInfo>();
        internal NavGridCellPathInfo currPathInfo_;
        internal bool expanded_;
        internal bool examined_;
        internal bool dependant_;
        /// <summary>
        /// Additive base cost that starts near 1 and is raised by attached objects. It is pinned at
        /// OBSTACLE_WEIGHT while an obstacle object is counted.
        /// </summary>
        internal float weight_;
        internal float weightModifier_;
        /// <summary>
        /// moveWeight_ is weightModifier_ times weight_ and is the cost of a straight step.
        /// diagWeight_ scales it by DIAG_MULTIPLYER.
        /// </summary>
        internal float moveWeight_;
        internal float diagWeight_;
        /// <summary>
        /// Written by adjustPathCellWeight, these hold only the values for the layer that was
        /// computed most recently.
        /// </summary>
        internal float adjustedMoveWeight_;
        internal float adjustedDiagWeight_;
        /// <summary>
        /// Objects now contributing to weight_. updateCellWeight rebuilds the weight from this
        /// list.
        /// </summary>
        private List<NavGridCellObject> attachedObjRefs_ = new List<NavGridCellObject>();
        internal List<NavGridCellPathAdjustment> attachedPathAdjustmentRefs_ = new List<NavGridCellPathAdjustment>();
        private readonly float DIAG_MULTIPLYER = Math.MathUtil.SQRT1_2;
        private const float DEFAULT_WEIGHT = 1f;
        private const float DEFAULT_WEIGHT_MODIFIER = 1f;
        /// <summary>
        /// Tiny per-column and per-row offsets are subtracted from the base weight, so cells in
        /// different columns don't carry exactly equal weights.
        /// </summary>
        private const float COL_DELTA = 1E-07f;
        private const float ROW_DELTA = 1E-12f;

        public NavGridCell()
        {
        }

        public NavGridCell(NavGrid grid, Vector2 pos, int col, int row)
        {
            this.gridRef_ = grid;
            this.col_ = col;
            this.row_ = row;
            this.pos_ = pos;
            this.halfPos_ = pos * 0.5f;
            // pathInfos_ is sized from grid.layers_ here, so getPathInfo throws for a layer index
            // at or above that count.
            for (int i = 0; i < grid.layers_; i++)
            {
                NavGridCellPathInfo item = new NavGridCellPathInfo();
                this.pathInfos_.Add(item);
            }
            this.isEdge_ = false;
            this.expanded_ = false;
            this.examined_ = false;
            this.dependant_ = false;
            this.isTeleportLinkStart_ = false;
            // Example: col 3, row 0 gives 1 - 3e-7, about 0.9999997. updateCellWeight repeats this
            // formula, so the two must stay in step.
            this.weight_ = (DEFAULT_WEIGHT - (row * ROW_DELTA)) - (col * COL_DELTA);
            this.diagWeight_ = this.weight_ * this.DIAG_MULTIPLYER;
            this.weightModifier_ = DEFAULT_WEIGHT_MODIFIER;
            this.moveWeight_ = this.weight_;
        }

        public bool canWall()
        {
            // Returns true when no no-wall object sits on the cell, that is, when the sentinel
            // links to itself.
            return (this.noWallObjs_.next_ == this.noWallObjs_);
        }

        /// <summary>
        /// An inclusive adjustment applies only to layers listed in its layers_, and an exclusive
        /// one only to layers not listed. Each matching adjustment adds its moveWeight_ and
        /// multiplies its modifier. Example: weight 1 and modifier 1, with one inclusive adjustment
        /// (weight 2, modifier 3) listing layer 0. Layer 0 gives 3 * 3 = 9, and layer 1 stays 1.
        /// </summary>
        internal void adjustPathCellWeight(int layer)
        {
            int count = this.attachedPathAdjustmentRefs_.Count;
            if (count == 0)
            {
                this.adjustedMoveWeight_ = this.moveWeight_;
                this.adjustedDiagWeight_ = this.diagWeight_;
            }
            else
            {
                // Starts from the object-combined weight_ and modifier rather than from
                // moveWeight_, so adjustment weights are added before the product is taken.
                float weight = this.weight_;
                float weightModifier = this.weightModifier_;
                for (int i = 0; i < count; i++)
                {
                    NavGridCellPathAdjustment adjustment = this.attachedPathAdjustmentRefs_[i];
                    int layerCount = adjustment.layers_.Count;
                    bool listsLayer = false;
                    for (int j = 0; j < layerCount; j++)
                    {
                        if (adjustment.layers_[j].layer_ == layer)
                        {
                            listsLayer = true;
                            break;
                        }
                    }
                    if (adjustment.inclusive_ == listsLayer)
                    {
                        weight += adjustment.moveWeight_;
                        weightModifier *= adjustment.moveWeightModifier_;
                    }
                }
                this.adjustedMoveWeight_ = weightModifier * weight;
                this.adjustedDiagWeight_ = this.DIAG_MULTIPLYER * this.adjustedMoveWeight_;
            }
        }

        /// <summary>
        /// If either the cell or the object is already at obstacle weight, the cell saturates at
        /// OBSTACLE_WEIGHT and OBSTACLE_WEIGHT_MODIFIER, which gives a moveWeight_ of 1,000,000.
        /// Otherwise weights add and modifiers multiply. Example: weight 1 plus an object of weight
        /// 2 and modifier 1.5 gives moveWeight_ 3 * 1.5 = 4.5.
        /// </summary>
        internal void attachCellObject(NavGridCellObject obj)
        {
            this.attachedObjRefs_.Add(obj);
            if ((this.weight_ == NavGridCellObject.OBSTACLE_WEIGHT) || (obj.moveWeight_ == NavGridCellObject.OBSTACLE_WEIGHT))
            {
                this.weight_ = NavGridCellObject.OBSTACLE_WEIGHT;
                this.weightModifier_ = NavGridCellObject.OBSTACLE_WEIGHT_MODIFIER;
            }
            else
            {
                this.weight_ += obj.moveWeight_;
                this.weightModifier_ *= obj.moveWeightModifier_;
            }
            this.moveWeight_ = this.weightModifier_ * this.weight_;
            this.diagWeight_ = this.DIAG_MULTIPLYER * this.moveWeight_;
            this.gridRef_.dirty();
        }

        /// <summary>
        /// Only records the adjustment. Its effect appears when adjustPathCellWeight next runs for
        /// a layer.
        /// </summary>
        internal void attachPathAdjustmentObject(NavGridCellPathAdjustment obj)
        {
            this.attachedPathAdjustmentRefs_.Add(obj);
            this.gridRef_.dirty();
        }

        public NavGridCellPathInfo getPathInfo(int layer)
        {
            return this.pathInfos_[layer];
        }

        public Vector2 getPosition()
        {
            return this.pos_;
        }

        public CollisionPoly getCollisionShape()
        {
            // Builds a new polygon at the cell centre, using the grid's cell extents, on every
            // call.
            return new CollisionPoly(this.pos_, this.gridRef_.cellExtents_);
        }

        public NavGridCell getUp()
        {
            return this.up_;
        }

        public NavGridCell getLeft()
        {
            return this.left_;
        }

        public NavGridCell getRight()
        {
            return this.right_;
        }

        public NavGridCell getDown()
        {
            return this.down_;
        }

        public int getRow()
        {
            return this.row_;
        }

        public int getColumn()
        {
            return this.col_;
        }

        public NavGridCell getTeleportLink()
        {
            return this.teleportLink_;
        }

        /// <summary>
        /// Tests the combined moveWeight_, so ordinary weights that add up to 1000 or more also
        /// count as an obstacle.
        /// </summary>
        public bool isObstacle()
        {
            return (NavGridCellObject.OBSTACLE_WEIGHT <= this.moveWeight_);
        }

        /// <summary>
        /// Reverses attachCellObject for one object. An object that isn't attached is ignored and
        /// the grid is not dirtied.
        /// </summary>
        internal void removeCellObject(NavGridCellObject obj)
        {
            int index = this.attachedObjRefs_.IndexOf(obj);
            if (index >= 0)
            {
                ListUtil.RemoveAtWithLastSwap<NavGridCellObject>(this.attachedObjRefs_, index);
                // Obstacle saturation can't be subtracted back out, so the weight is rebuilt from
                // the objects that remain.
                if (obj.moveWeight_ == NavGridCellObject.OBSTACLE_WEIGHT)
                {
                    this.updateCellWeight();
                }
                else if (this.weight_ != NavGridCellObject.OBSTACLE_WEIGHT)
                {
                    // If another obstacle still saturates the cell, removing an ordinary object
                    // changes nothing. Otherwise the add and multiply are undone. Example: 3 and
                    // 1.5, minus an object of 2 and 1.5, return to 1 and 1.
                    this.weight_ -= obj.moveWeight_;
                    this.weightModifier_ /= obj.moveWeightModifier_;
                    this.moveWeight_ = this.weightModifier_ * this.weight_;
                    this.diagWeight_ = this.DIAG_MULTIPLYER * this.moveWeight_;
                    this.gridRef_.dirty();
                }
            }
        }

        internal void removePathAdjustmentObject(NavGridCellPathAdjustment obj)
        {
            this.attachedPathAdjustmentRefs_.Remove(obj);
            this.gridRef_.dirty();
        }

        /// <summary>
        /// Recomputes from scratch over attachedObjRefs_. The first obstacle found saturates the
        /// weight and ends the loop, so later objects are not added.
        /// </summary>
        internal void updateCellWeight()
        {
            this.weight_ = (DEFAULT_WEIGHT - (this.row_ * ROW_DELTA)) - (this.col_ * COL_DELTA);
            this.weightModifier_ = DEFAULT_WEIGHT_MODIFIER;
            int count = this.attachedObjRefs_.Count;
            for (int i = 0; i < count; i++)
            {
                NavGridCellObject attachedObj = this.attachedObjRefs_[i];
                if (attachedObj.moveWeight_ == NavGridCellObject.OBSTACLE_WEIGHT)
                {
                    this.weight_ = NavGridCellObject.OBSTACLE_WEIGHT;
                    this.weightModifier_ = NavGridCellObject.OBSTACLE_WEIGHT_MODIFIER;
                    break;
                }
                this.weight_ += attachedObj.moveWeight_;
                this.weightModifier_ *= attachedObj.moveWeightModifier_;
            }
            this.moveWeight_ = this.weightModifier_ * this.weight_;
            this.diagWeight_ = this.DIAG_MULTIPLYER * this.moveWeight_;
            this.gridRef_.dirty();
        }
    }
}
