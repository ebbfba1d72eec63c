/*
 * Records one pending creature spawn (delay, position, type, hit points, defense and navigation
 * layer). From construction until free, it shows a red diamond marker at the spawn point whose
 * size follows the creature's tier.
 */
namespace Game {
    using Gfx;
    using Scene;
    using Util;
    using UnityEngine;
    using Math;

    public class SpawningInfo : IFreeable {
        internal SpawningInfo(float delay, Vector2 pos, CreatureType type, float hp, float def, int navLayer) {
            delay_ = delay;
            pos_ = pos;
            type_ = type;
            hp_ = hp;
            def_ = def;
            navLayer_ = navLayer;

            // The zombiefied boss and leader have tier SUB_MINION, so they are matched by identity
            // to get the boss or leader marker. Every other sub-minion falls through to the minion
            // marker.
            if (type == CreatureType.ZOMBIEFIED_BOSS || type.subType_ == CreatureSubType.BOSS) {
                gfxObj_ = new GraphicSceneObject(BOSS_MARKER, SceneType.COMBAT, pos, ZGroup.BASE_BOTTOM, pos.y);
            } else if (type == CreatureType.ZOMBIEFIED_LEADER || type.subType_ == CreatureSubType.LEADER) {
                gfxObj_ = new GraphicSceneObject(LEADER_MARKER, SceneType.COMBAT, pos, ZGroup.BASE_BOTTOM, pos.y);
            } else {
                gfxObj_ = new GraphicSceneObject(MINION_MARKER, SceneType.COMBAT, pos, ZGroup.BASE_BOTTOM, pos.y);
            }

            SceneMgr.Instance.addSceneObject(gfxObj_);
        }

        #region member variables

        /// <summary>
        /// The markers are static, so the same Graphic is handed to every scene object of that
        /// tier.
        /// </summary>
        private static readonly Graphic MINION_MARKER = CreateSpawnMarker(4f);
        private static readonly Graphic LEADER_MARKER = CreateSpawnMarker(6.5f);
        private static readonly Graphic BOSS_MARKER = CreateSpawnMarker(9f);

        private static Graphic CreateSpawnMarker(float size) {
            // A box of side size·√2 turned 45° spans size·2 from tip to tip: size 4 gives about
            // 5.66 per side and 8 across.
            VectorArt ret = new VectorArt(new AABBox(size * MathUtil.SQRT_2, size * MathUtil.SQRT_2), ColorUtil.CLEAR, 0f,
                                          ColorUtil.CreateColor(ColorUtil.RED, 0.3f));
            ret.setOrientation(45);
            return ret;
        }

        public void free() {
            // Releases the scene object that the constructor added.
            gfxObj_.free();
        }

        internal GraphicSceneObject gfxObj_;
        internal float delay_;
        internal CreatureType type_;
        internal Vector2 pos_;
        internal float hp_;
        internal float def_;
        internal int navLayer_;
        #endregion member variables
    }
}
