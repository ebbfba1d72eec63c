/*
 * Aims a straight beam from a tower's position plus an offset toward the stored point pos_, and
 * picks the first living, on-screen hittable object of a targeted team that touches the beam. On
 * each call, updateTarget rebuilds the beam polygon from the range stat before checking or
 * replacing the target, so the polygon follows moves and turns only after that call. Range
 * overlays share one cached vector graphic per beam length, rotated each time it is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Collision;
using GameUtil;
using Gfx;
using Scene;
using Math;

namespace Game
{
    public class TargeterBeam : Targeter
    {
        /// <summary>
        /// Graphics cache shared by all beams; each entry is drawn unrotated and turned by the
        /// scene object that shows it.
        /// </summary>
        private static readonly Dictionary<double, VectorArt> ExistingGfx = new Dictionary<double, VectorArt>();
        /// <summary>
        /// Upper bound on beam length, applied to the constructor's base length and to the
        /// stat-adjusted length in updateTarget.
        /// </summary>
        private static readonly float MAX_LENGTH = 3000f;
        /// <summary>
        /// Spacing of cache keys between orientations, equal to MAX_LENGTH so lengths up to it
        /// cannot overlap.
        /// </summary>
        private static readonly double ANGLE_SHIFT = MAX_LENGTH;

        private HittableObject target_;
        private CollisionPoly rect_ = new CollisionPoly(Vector2Util.ZERO, Vector2Util.ZERO);
        private float beamLength_;
        private Tower towerRef_;
        private uint targetedTeams_;
        /// <summary>
        /// Offset added to the tower position to find the beam's start.
        /// </summary>
        private Vector2 towerOffset_;

        private Math.AABBox visibleDims_;

        public TargeterBeam(Vector2 pos, Tower towerRef, Vector2 towerOffset, float beamLength, uint targetedTeams)
        {
            pos_.x = pos.x;
            pos_.y = pos.y;
            towerRef_ = towerRef;
            towerOffset_.x = towerOffset.x;
            towerOffset_.y = towerOffset.y;
            this.beamLength_ = beamLength;
            if(this.beamLength_ > MAX_LENGTH)
            {
                this.beamLength_ = MAX_LENGTH;
            }
            targetedTeams_ = targetedTeams;

            visibleDims_ = ViewportType.COMBAT_AREA.getDims();
        }

        /// <summary>
        /// Copy constructor used by Clone: the polygon is cloned, the target shared, and a listener
        /// registered for this copy.
        /// </summary>
        private TargeterBeam(TargeterBeam o)
        {
            pos_ = o.pos_;
            towerRef_ = o.towerRef_;
            towerOffset_ = o.towerOffset_;
            beamLength_ = o.beamLength_;
            targetedTeams_ = o.targetedTeams_;
            visibleDims_ = o.visibleDims_;

            rect_ = o.rect_.Clone() as CollisionPoly;

            target_ = o.target_;
            if(target_ != null)
            {
                target_.addDeathListener(onTargetDeath);
            }
        }

        /// <summary>
        /// Only the aimed point moves; the polygon catches up at the next updateTarget.
        /// </summary>
        public override void move(Vector2 dist)
        {
            pos_.x += dist.x;
            pos_.y += dist.y;
        }

        public override void moveTo(Vector2 pos)
        {
            pos_.x = pos.x;
            pos_.y = pos.y;
        }

        public override ITracker getTracker()
        {
            StaticTarget pointTar = new StaticTarget(pos_);
            return pointTar;
        }

        public override Vector2 getTargetPos()
        {
            return pos_;
        }

        public override bool isTracking(ITrackable tgt)
        {
            return false;
        }

        public override bool isTrackingSame(ITracker o)
        {
            return false;
        }

        public override void updateTarget(IStat stats)
        {
            // The range stat uses the base length as its base, so with base 200, mod 50 and mul 2
            // the beam becomes (200 + 50) * 2 = 500 units, capped at 3000.
            float beamLength = stats.getValue(StatType.RNG, beamLength_);
            if(beamLength > MAX_LENGTH)
            {
                beamLength = MAX_LENGTH;
            }
            Vector2 twrPos = towerRef_.getPosition();
            twrPos += towerOffset_;
            Vector2 twrTgtDist = pos_ - twrPos;
            // The beam's angle is the direction from its start to pos_.
            float angleOrientation = Vector2Util.GetOrientation(twrTgtDist);
            rect_.reset(0, beamLength, -1.5f, 1.5f, false);
            rect_.setOrientation(angleOrientation);
            rect_.moveTo(twrPos);
            if(!hasValidTarget())
            {
                if(target_ != null)
                {
                    target_.removeDeathListener(onTargetDeath);
                    target_ = null;
                }
                CombatEngine combatEngine = GameMgr.Instance.getCombatEngine();
                // evalTarget returns false once it stores a target and true for every skipped
                // candidate.
                combatEngine.hittableObjs_.onCondCollisions(rect_, evalTarget);
                if(target_ != null)
                {
                    target_.addDeathListener(onTargetDeath);
                }
            }
        }

        private bool evalTarget(HittableObject target)
        {
            if(target.isDead())
            {
                return true;
            }
            Team team = target.getTeam();
            if((team.flag_ & targetedTeams_) != 0)
            {
                Vector2 otherPos = target.getPosition();
                // Unlike TargeterBasic, the first matching candidate is taken rather than the
                // nearest.
                if(visibleDims_.containsPos(otherPos) && target.collidesWithShape(rect_))
                {
                    target_ = target;
                    return false;
                }
            }
            return true;
        }

        private void onTargetDeath(ITargetable obj, bool triggered)
        {
            target_ = null;
        }

        public override bool hasValidTarget()
        {
            if(target_ != null)
            {
                return target_.collidesWithShape(rect_);
            }
            return false;
        }

        public override List<GraphicSceneObject> getRngOverlay(IStat stats)
        {
            List<GraphicSceneObject> graphics = new List<GraphicSceneObject>();
            Vector2 twrPos = towerRef_.getPosition();
            twrPos += towerOffset_;
            Vector2 twrTgtDist = pos_ - twrPos;
            float angleOrientation = Vector2Util.GetOrientation(twrTgtDist);
            float beamLen = stats.getValue(StatType.RNG, beamLength_);
            // Maps negative angles into 0 to 360; for example, -90 becomes 270.
            if(angleOrientation < 0)
            {
                angleOrientation += 360f;
            }
            int orient = 0;
            // orient is always 0 here, so the key equals the beam length: a 500-unit beam uses key
            // 500 and shares its art with every other 500-unit beam.
            double key = orient * ANGLE_SHIFT + beamLen;
            VectorArt art;
            if(ExistingGfx.ContainsKey(key))
            {
                art = ExistingGfx[key];
            }
            else
            {
                art = new VectorArt(0, beamLen, 0, 1, Constants.TOWER_RIM_COLOR, Constants.RANGE_RIM_WIDTH, Constants.TOWER_INNER_COLOR);
                ExistingGfx.Add(key, art);
            }
            GraphicSceneObject g = new GraphicSceneObject(art, SceneType.COMBAT, twrPos, ZGroup.RANGE_OVERLAYS);
            g.setOrientation(angleOrientation);
            graphics.Add(g);
            return graphics;
        }

        public override object Clone()
        {
            TargeterBeam clone = new TargeterBeam(this);
            return clone;
        }

        public override void free()
        {
        }
    }
}
