/*
 * Defines named grid-area shapes from text descriptions, each kept with its rotations in a closed
 * ring. A description is split on ";" into cells, and each cell's comma chain becomes a
 * NavGridCellGatherer offset, so "M;R;D;DR" yields four cells. When more than one rotation is
 * requested, the constructor rotates every gatherer and links the copies through rotatedShape_,
 * with the last linking back to the original. getRotatedShape steps once around the ring, and
 * getAllRotations walks the whole ring.
 */
namespace Nav
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using UnityEngine;
    using Util;

    public class NavGridCellObjectAreaType : CustomEnum<NavGridCellObjectAreaType>
    {
        private NavGridCellObjectAreaType rotatedShape_;
        internal List<NavGridCellGatherer> cellGatherers_ = new List<NavGridCellGatherer>();
        internal int cellCount_;
        internal float angle_;
        private const string SEP = ";";
        public static readonly NavGridCellObjectAreaType ZERO = new NavGridCellObjectAreaType("0x0", 1, null, string.Empty);
        public static readonly NavGridCellObjectAreaType ONE_BY_ONE = new NavGridCellObjectAreaType("1x1", 1, null, "M");
        public static readonly NavGridCellObjectAreaType TWO_BY_TWO = new NavGridCellObjectAreaType("2x2", 4, NavGridRotationAngle.R_90, "M;R;D;DR");
        public static readonly NavGridCellObjectAreaType THREE_BY_THREE = new NavGridCellObjectAreaType("3x3", 1, null, "M;L;R;U;D;DR;DL;UR;UL");
        public static readonly NavGridCellObjectAreaType RANGE_TWO = new NavGridCellObjectAreaType("rng2", 1, null, "M;L;R;U;D;DR;DL;UR;UL;U,U;D,D;L,L;R,R");
        public static readonly NavGridCellObjectAreaType DIAGS_TWO = new NavGridCellObjectAreaType("diag2", 1, null, "DR;DL;UR;UL");

        private NavGridCellObjectAreaType() : base(null)
        {
        }

        public NavGridCellObjectAreaType(string name, int rotations, NavGridRotationAngle rotationAngle, string shapeDesc) : base(name)
        {
            // Ring members come from the private constructor with a null name, and this check
            // keeps them from parsing or building rings of their own.
            if (name != null)
            {
                this.angle_ = 0f;
                string[] strArray = Regex.Split(shapeDesc, SEP);
                // cellCount_ counts every ";" entry, while only non-empty entries produce
                // gatherers.
                this.cellCount_ = strArray.Length;
                for (int i = 0; i < this.cellCount_; i++)
                {
                    string str = strArray[i];
                    if (str != string.Empty)
                    {
                        NavGridCellGatherer item = new NavGridCellGatherer(str);
                        this.cellGatherers_.Add(item);
                    }
                }
                NavGridCellObjectAreaType type = this;
                // Example: TWO_BY_TWO with 4 rotations and R_90 gets copies at 90, 180 and 270
                // degrees, with angles wrapped by % 360. With 1 rotation the loop doesn't run, and
                // the shape is its own rotation.
                while (rotations > 1)
                {
                    type.rotatedShape_ = new NavGridCellObjectAreaType();
                    type.rotatedShape_.angle_ = type.angle_ + rotationAngle.angle_;
                    type.rotatedShape_.angle_ = type.rotatedShape_.angle_ % 360f;
                    // Each copy rotates the previous copy's gatherers, not the original's, so the
                    // k-th copy has been rotated k times.
                    type.rotatedShape_.cellCount_ = this.cellCount_;
                    for (int j = 0; j < this.cellCount_; j++)
                    {
                        NavGridCellGatherer gatherer = type.cellGatherers_[j];
                        NavGridCellGatherer rotation = gatherer.getRotation(rotationAngle);
                        type.rotatedShape_.cellGatherers_.Add(rotation);
                    }
                    type = type.rotatedShape_;
                    rotations--;
                }
                type.rotatedShape_ = this;
            }
        }

        public float getAngle()
        {
            return this.angle_;
        }

        public NavGridCellObjectAreaType getRotatedShape()
        {
            return this.rotatedShape_;
        }

        public List<NavGridCellObjectAreaType> getAllRotations()
        {
            List<NavGridCellObjectAreaType> list = new List<NavGridCellObjectAreaType>();
            list.Add(this);
            NavGridCellObjectAreaType rotation = this.rotatedShape_;
            // Stops on returning to this, which relies on the ring the constructor closes.
            while (rotation != this)
            {
                list.Add(rotation);
                rotation = rotation.rotatedShape_;
            }
            return list;
        }

        public int getCellCount()
        {
            return this.cellCount_;
        }
    }
}
