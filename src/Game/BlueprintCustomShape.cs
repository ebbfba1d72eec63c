/*
 * Tower shape blueprint that defers to two supplied functions. One builds a placed TowerShape from
 * position, level, z group and the stored color; the other builds a standalone preview graphic in
 * that color.
 */
using UnityEngine;
using System;
using Gfx;
using Scene;
using Util;

namespace Game {
   public class BlueprintCustomShape : ITowerShapeBlueprint {
      private Color color_;
      private Func<Vector2, int, Color, ZGroup, TowerShape> shapeFunc_;
      private Func<Color, Graphic> shapeGfxFunc_;

      public BlueprintCustomShape(Func<Vector2, int, Color, ZGroup, TowerShape> shapeFunc, Func<Color, Graphic> shapeGfxFunc, Color color) {
         color_ = color;
         shapeFunc_ = shapeFunc;
         shapeGfxFunc_ = shapeGfxFunc;
      }
      
      /// <summary>
      /// The color is fixed at construction; only position, level and z group vary per call.
      /// </summary>
      public TowerShape createTowerShape(Vector2 pos, int lvl, ZGroup zOffset) {
         TowerShape towerShape = shapeFunc_(pos, lvl, color_, zOffset);
         return towerShape;
      }

      public Graphic createTowerShapeGfx() {
         Graphic towerShape = shapeGfxFunc_(color_);
         return towerShape;
      }

      public Color getColor() {
         return color_;
      }
   }
}
