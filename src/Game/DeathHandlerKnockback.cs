/*
 * Pushes creatures when a projectile dies. onDeath asks the spawning manager for creatures in a
 * circle of radius_ around the death point and skips immune ones. With a positive radius it pushes
 * every remaining creature; otherwise it pushes only the creature the projectile tracks. The push
 * points either away from the shooter's position or against the creature's own direction, and its
 * length is distance_ reduced by the creature's endurance. setScale is not overridden, so the
 * handler scale has no effect here.
 */
using System.Collections.Generic;
using Collision;
using Gfx;
using Loading;
using Math;

namespace Game
{
    public class DeathHandlerKnockback : DeathHandler
    {
        /// <summary>
        /// Shared by all instances and reset to the death position and radius_ on each onDeath.
        /// </summary>
        private static CollisionCircle Area = new CollisionCircle(Vector2Util.ZERO, 0f);

        private bool radial_;
        private float radius_;
        private float distance_;

        private DeathHandlerKnockback() { }

        public DeathHandlerKnockback(float distance, bool radial) : this(distance, radial, 0f) { }

        public DeathHandlerKnockback(float distance, bool radial, float radius)
        {
            distance_ = distance;
            radius_ = radius;
            radial_ = radial;
        }

        protected DeathHandlerKnockback(DeathHandlerKnockback o): base(o)
        {
            distance_ = o.distance_;
            radius_ = o.radius_;
            radial_ = o.radial_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Distance", 5f, LoadableUtil.SetVarByNameCallback<DeathHandlerKnockback, float>("distance_")));
            loadables.Add(LoadableFloat.CreateInstance("Radius", 0f, LoadableUtil.SetVarByNameCallback<DeathHandlerKnockback, float>("radius_")));
            loadables.Add(LoadableBool.CreateInstance("Radial", true, LoadableUtil.SetVarByNameCallback<DeathHandlerKnockback, bool>("radial_")));

            return loadables;
        }

        public override void onDeath()
        {

            UnityEngine.Vector2 loc = proj_.getPosition();
            Area.reset(loc, radius_);

            SpawningMgr spawn = GameMgr.Instance.getSpawningMgr();
            List<Creature> creatures = spawn.getCreaturesInArea(Area);

            for(int i = 0; i < creatures.Count;++i)
            {
                Creature creature = creatures[i];
                if (creature.isImmune())
                {
                    continue;
                }
                if (radius_ > 0f || proj_.isTracking(creature))
                {
                    UnityEngine.Vector2 channelDir = creature.getPosition();
                    if (radial_)
                    {
                        // Radial pushes point from the shooter's position toward the creature, not
                        // from the death point.
                        loc = proj_.getShooterPos();
                        channelDir -= loc;

                        // It is read after Normalize, which leaves a zero vector unchanged.
                        float shooterDist = channelDir.magnitude;
                        channelDir.Normalize();
                        // A creature exactly at the shooter position gives a zero vector. It is
                        // replaced by the unit x axis rotated by the projectile's orientation in
                        // radians, so the push follows the projectile's heading.
                        if (shooterDist == 0)
                        {
                            channelDir.x = 1;
                            float angle = proj_.getOrientationRad();
                            channelDir = Vector2Util.RotateRadCopy(channelDir, angle);
                        }
                    }
                    else
                    {
                        // Non-radial pushes use the opposite of the vector getDirection returns.
                        channelDir = creature.getDirection();
                        channelDir.x = -channelDir.x;
                        channelDir.y = -channelDir.y;
                    }
                    // For example, endurance 0.4 and distance_ 5 scale the direction by 0.6 × 5 =
                    // 3; endurance 1 scales it to zero.
                    float fracDisplaceable = 1f - creature.getEndurance();
                    float mag = fracDisplaceable * distance_;
                    channelDir.x *= mag;
                    channelDir.y *= mag;
                    creature.knockback(channelDir, true);
                }
            }   
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            List<Description> descriptions = new List<Description>();

            // Reports the raw distance_, without the endurance reduction.
            descriptions.Add(new Description(DescriptionType.DISTANCE, distance_.ToString()));
            return descriptions;
        }

        public override List<GraphicSceneObject> getOverlays(UnityEngine.Vector2 pos, IStat stats)
        {
            List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();
            if (radius_ > 0)
            {
                int radius = UnityEngine.Mathf.FloorToInt(radius_);
                GraphicSceneObject circle = OverlayCache.GetCircleOverlay(pos, radius);
                overlays.Add(circle);
            }
            return overlays;
        }
        public override object Clone()
        {
            DeathHandlerKnockback clone = new DeathHandlerKnockback(this);
            return clone;
        }

        public override void free()
        {
            /* Do nothing. */
        }
    }
}
