/*
 * Blueprint for vector tower shapes. It keeps a shape type, color and two flags, and builds either
 * a placed TowerShapeVector or a standalone graphic of the same type and color.
 */
using UnityEngine;
using Gfx;
using Scene;
using Util;

namespace Game {
    public class BlueprintVectorShape : ITowerShapeBlueprint {
        private Color color_;
        private TowerShapeVectorType shapeType_;
        private bool followShape_;
        private bool rotate_;

        /// <summary>
        /// Defaults are followShape true and rotate false.
        /// </summary>
        public BlueprintVectorShape(TowerShapeVectorType shapeType, Color color) : this(shapeType, color, true, false) {}

        public BlueprintVectorShape(TowerShapeVectorType shapeType, Color color, bool followShape) : this(shapeType, color, followShape, false) {}

        public BlueprintVectorShape(TowerShapeVectorType shapeType, Color color, bool followShape, bool rotate) {
            shapeType_ = shapeType;
            color_ = color;
            followShape_ = followShape;
            rotate_ = rotate;
        }

        public TowerShape createTowerShape(Vector2 pos, int lvl, ZGroup zOffset) {
            TowerShapeVector towerShape = new TowerShapeVector(pos, shapeType_, lvl, color_, followShape_, rotate_, zOffset);
            return towerShape;
        }

        /// <summary>
        /// Only shape type and color reach this graphic; followShape and rotate apply to placed
        /// shapes alone.
        /// </summary>
        public Graphic createTowerShapeGfx() {
            Graphic towerShape = TowerShapeVector.CreateShapeGraphic(shapeType_, color_);
            return towerShape;
        }

        public Color getColor() {
            return color_;
        }
    }
}
