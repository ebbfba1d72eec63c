/*
 * Two loadable recipes, one for a rectangle and one for a vertex list, that hold a shape's
 * settings and apply them to a VectorArt. The loader fills their private fields through setter
 * callbacks looked up by field name, using the defaults declared in GetLoadableParams.
 * VectorArt.SetDefinition later calls define, which forwards those fields to setAsRectangle or
 * setAsVectorArt.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Loading;
using Math;

namespace Gfx {
    /// <summary>
    /// Subclass of VectorArtDefinition to define a VectorArt as having 
    /// a rectangular shape.
    /// </summary>
    public class VectorArtDefinitionRectangle : VectorArtDefinition {
        /// <summary>
        /// These fields are set by name, so each field name must match the string passed to
        /// SetVarByNameCallback exactly.
        /// </summary>
        private Math.AABBox rect_;
        private Color bColor_;
        private float bWidth_;
        private Color fColor_;
        
        private VectorArtDefinitionRectangle() {}
        
        /// <summary>
        /// Defaults are a box from -5 to 5 on both axes, a black border of width 1 and a black
        /// fill. With both colours opaque, setAsRectangle builds the inset fill plus a border
        /// child.
        /// </summary>
        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadableParams = new List<Loadable>();
            loadableParams.Add(LoadableAABBox.CreateInstance("Rect", new AABBox(-5, 5, -5, 5),
                                                           LoadableUtil.SetVarByNameCallback<
                                                               VectorArtDefinitionRectangle,
                                                               AABBox>(
                                                               "rect_")));
            loadableParams.Add(LoadableColor.CreateInstance("BorderColor", Color.black,
                                                            LoadableUtil.
                                                                SetVarByNameCallback<
                                                                    VectorArtDefinitionRectangle,
                                                                    Color>("bColor_")));
            loadableParams.Add(LoadableInt.CreateInstance("BorderWidth", 1,
                                                           LoadableUtil.SetVarByNameCallback<
                                                               VectorArtDefinitionRectangle,
                                                               int>("bWidth_")));
            loadableParams.Add(LoadableColor.CreateInstance("FillColor", Color.black,
                                                            LoadableUtil.
                                                                SetVarByNameCallback<
                                                                    VectorArtDefinitionRectangle,
                                                                    Color>("fColor_")));
            return loadableParams;
        }


        /// <summary>
        /// Called by VectorArt.SetDefinition in game mode; rect_ is unpacked as left, right, top
        /// and bottom.
        /// </summary>
        internal override void define(VectorArt art) {
            art.setAsRectangle(rect_.l_, rect_.r_, rect_.t_, rect_.b_, bColor_, bWidth_, fColor_);
        }

    }

    /// <summary>
    /// Subclass of VectorArtDefinition to define a VectorArt as having
    /// an arbitrary shape.
    /// </summary>
    public class VectorArtDefinitionShape : VectorArtDefinition {
        /// <summary>
        /// points_ stays null until it is loaded, in which case define fails with a null reference
        /// when setAsVectorArt reads the count.
        /// </summary>
        private List<Vector2> points_;
        private bool closed_;
        private Color bColor_;
        private float bWidth_;
        private Color fColor_;

        private VectorArtDefinitionShape() {}
        
        /// <summary>
        /// Shapes default to closed, with the same black border of width 1 and black fill as the
        /// rectangle. A loaded list of three or more points therefore gets both a triangulated fill
        /// and a border child.
        /// </summary>
        private static List<Loadable> GetLoadableParams() {
            List<Loadable> loadableParams = new List<Loadable>();
            
            loadableParams.Add(
                               LoadableList.CreateInstance<Vector2>("Points", null,
                                                                    LoadableUtil.
                                                                        SetVarByNameCallback<
                                                                            VectorArtDefinitionShape,
                                                                            List<Vector2>>(
                                                                            "points_")));
            loadableParams.Add(LoadableBool.CreateInstance("Closed", true,
                                                           LoadableUtil.SetVarByNameCallback<
                                                               VectorArtDefinitionShape,
                                                               bool>("closed_")));
            loadableParams.Add(LoadableColor.CreateInstance("BorderColor", Color.black,
                                                            LoadableUtil.
                                                                SetVarByNameCallback<
                                                                    VectorArtDefinitionShape,
                                                                    Color>("bColor_")));
            loadableParams.Add(LoadableInt.CreateInstance("BorderWidth", 1,
                                                          LoadableUtil.SetVarByNameCallback<
                                                              VectorArtDefinitionShape, int>(
                                                              "bWidth_")));
            loadableParams.Add(LoadableColor.CreateInstance("FillColor", Color.black,
                                                            LoadableUtil.
                                                                SetVarByNameCallback<
                                                                    VectorArtDefinitionShape,
                                                                    Color>("fColor_")));
            return loadableParams;
        }


        /// <summary>
        /// Fewer than two loaded points make setAsVectorArt throw. Exactly two points draw a line
        /// and ignore the fill colour and closed.
        /// </summary>
        internal override void define(VectorArt art) {
            art.setAsVectorArt(points_, closed_, bColor_, bWidth_, fColor_);
        }

    }
}
