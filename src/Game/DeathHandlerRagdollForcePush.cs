/*
 * When a projectile dies, calls RagdollMgr.applyForcePush at the projectile's position. It passes
 * the projectile's orientation, radius_ multiplied by scale_, and the unscaled force_ and
 * coneAngle_. It adds no descriptions and, because getOverlays is not overridden, no overlays.
 */
using System.Collections.Generic;
using Loading;

namespace Game
{
    public class DeathHandlerRagdollForcePush : DeathHandler
    {
        private float radius_;
        private float coneAngle_;
        private float force_;
        private float scale_ = 1f;

        private DeathHandlerRagdollForcePush() { }

        public DeathHandlerRagdollForcePush(float radius, float coneAngle, float force)
        {
            radius_ = radius;
            coneAngle_ = coneAngle;
            force_ = force;
        }

        protected DeathHandlerRagdollForcePush(DeathHandlerRagdollForcePush o) : base(o)
        {
            radius_ = o.radius_;
            coneAngle_ = o.coneAngle_;
            force_ = o.force_;
            scale_ = o.scale_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();

            // Loader defaults are radius 25, cone angle 180 and force 70.
            loadables.Add(LoadableFloat.CreateInstance("Radius", 25f, LoadableUtil.SetVarByNameCallback<DeathHandlerRagdollForcePush, float>("radius_")));
            loadables.Add(LoadableFloat.CreateInstance("ConeAngle", 180f, LoadableUtil.SetVarByNameCallback<DeathHandlerRagdollForcePush, float>("coneAngle_")));
            loadables.Add(LoadableFloat.CreateInstance("Force", 70f, LoadableUtil.SetVarByNameCallback<DeathHandlerRagdollForcePush, float>("force_")));

            return loadables;
        }

        public override void setScale(float scale)
        {
            scale_ = scale;
        }

        public override void onDeath()
        {
            UnityEngine.Vector2 loc = proj_.getPosition();
            float orientation = proj_.getOrientation();
            // Only the radius follows setScale: scale 2 turns the default radius 25 into 50, while
            // force stays 70.
            Ragdoll.RagdollMgr.Instance.applyForcePush(loc, radius_ * scale_, force_, orientation, coneAngle_);
        }

        public override System.Collections.Generic.List<Description> getDescriptions(IStat stats)
        {
            return new System.Collections.Generic.List<Description>();
        }

        public override object Clone()
        {
            DeathHandlerRagdollForcePush clone = new DeathHandlerRagdollForcePush(this);
            return clone;
        }

        public override void free()
        {
            /* Do nothing. */
        }
    }
}
