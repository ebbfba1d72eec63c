/*
 * When a projectile dies, applies a destroy effect to everything in a circle around the death
 * position. If the effective radius is zero, the effect reaches only the object the projectile is
 * tracking. Objects with endurance of 0 or less are forced to die. Every other object takes true
 * damage to HP and SP, reduced by its endurance.
 */
using System.Collections.Generic;
using Collision;
using Gfx;
using Loading;

namespace Game
{
    public class DeathHandlerDestroy : DeathHandler
    {
        /// <summary>
        /// Shared by all instances and reset to the death position and scaled radius on each
        /// onDeath.
        /// </summary>
        private static readonly CollisionCircle Area = new CollisionCircle(Math.Vector2Util.ZERO, 0f);
        private float radius_;
        private float scale_ = 1f;

        public DeathHandlerDestroy() { }

        protected DeathHandlerDestroy(DeathHandlerDestroy o)
            : base(o)
        {
            radius_ = o.radius_;
            scale_ = o.scale_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Radius", 0f, LoadableUtil.SetVarByNameCallback<DeathHandlerDestroy, float>("radius_")));

            return loadables;
        }

        public override void setScale(float scale)
        {
           scale_ = scale;
        }
        public override void onDeath()
        {
            UnityEngine.Vector2 loc = proj_.getPosition();
            Area.reset(loc, radius_ * scale_);

            CombatEngine engine = GameMgr.Instance.getCombatEngine();
            engine.collideWithHittableObjects(Area, applyDestroy); 
        }

        private void applyDestroy(HittableObject hitObj)
        {
            // An effective radius above 1e-06 affects every object the engine reports. Otherwise
            // only the tracked object qualifies, which is the case for the loader default radius
            // of 0.
            if ((radius_ * scale_) > 1e-06f || proj_.isTracking(hitObj))
            {
                float endurance = hitObj.getEndurance();
                if (endurance <= 0f)
                {
                    hitObj.forceDie();
                }
                else
                {
                    float dmg = hitObj.getMaxHp();
                    float maxSP = hitObj.getMaxSp();
                    float currSP = hitObj.getSp();

                    // For example, maxHp 100, maxSp 40, current SP 10 and endurance 0.25 give 75
                    // HP damage plus SP damage of min(30, 10) = 10, so applyTrueDmg receives 85.
                    float spDmg = maxSP * (1 - endurance);
                    if (spDmg >= currSP)
                        spDmg = currSP;
                    float hpDmg = dmg * (1f - endurance);
                    hitObj.applyTrueDmg(hpDmg + spDmg);
                }
            }
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            return new List<Description>();
        }

        public override List<GraphicSceneObject> getOverlays(UnityEngine.Vector2 pos, IStat stats)
        {
            List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();
            // No overlay is drawn while the effective radius is 0.
            if (radius_ * scale_ > 0f)
            {
                int radius = UnityEngine.Mathf.FloorToInt(radius_ * scale_);
                GraphicSceneObject circle = OverlayCache.GetCircleOverlay(pos, radius);
                overlays.Add(circle);
            }
            return overlays;
        }

        public override object Clone()
        {
            DeathHandlerDestroy clone = new DeathHandlerDestroy(this);
            return clone;
        }

        public override void free()
        {
            /* Do nothing. */
        }
    }
}
