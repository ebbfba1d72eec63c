/*
 * Blueprint for mine-style tower shapes. It stores a mine vector shape, color, alpha multiplier
 * and sway flag, and turns them into either a placed TowerShapeMine or a standalone mine graphic.
 */
using UnityEngine;
using Gfx;
using Scene;
using Util;

namespace Game {
    public class BlueprintMineShape : ITowerShapeBlueprint {
        private Color color_;
        private TowerShapeVectorType mineShape_;
        private float alphaMult_;
        private bool sway_;

        /// <summary>
        /// The shortest form sets the alpha multiplier to 1 and, through the three-argument
        /// constructor, sway to true.
        /// </summary>
        public BlueprintMineShape(TowerShapeVectorType mineShape, Color color) : this(mineShape, color, 1f) {}

        public BlueprintMineShape(TowerShapeVectorType mineShape, Color color, float alphaMultiplier) : this(mineShape, color, alphaMultiplier, true) {}

        public BlueprintMineShape(TowerShapeVectorType mineShape, Color color, float alphaMultiplier, bool sway) {
            color_ = color;
            mineShape_ = mineShape;
            alphaMult_ = alphaMultiplier;
            sway_ = sway;
        }

        public TowerShape createTowerShape(Vector2 pos, int lvl, ZGroup zOffset) {
            TowerShape towerShape = new TowerShapeMine(pos, lvl, color_, mineShape_, zOffset, alphaMult_, sway_);
            return towerShape;
        }

        /// <summary>
        /// The standalone graphic uses only color and shape; the alpha multiplier and sway apply to
        /// placed shapes alone.
        /// </summary>
        public Graphic createTowerShapeGfx() {
            Graphic towerShape = TowerShapeMine.CreateMineGfx(color_, mineShape_);
            return towerShape;
        }

        public Color getColor() {
            return color_;
        }
    }
}
