/*
 * When a projectile dies, damages the object it is tracking. The amount is the projectile's DMG
 * stat applied to dmg_ and is kept in currDmg_. The combat engine is then queried at the death
 * point, and applyDmg filters the results down to the tracked object. getDescriptions shows the
 * same stat-adjusted damage rounded down to one decimal.
 */
using System.Collections.Generic;
using Collision;
using Loading;
using Math;

namespace Game
{
    public class DeathHandlerDmg : DeathHandler
    {
        /// <summary>
        /// Shared by all instances; onDeath moves it to the death position before each query.
        /// </summary>
        private static CollisionCircle Point = new CollisionCircle(Vector2Util.ZERO, 0f);

        private float dmg_;

        private float currDmg_;

        private DeathHandlerDmg() { }

        public DeathHandlerDmg(float dmg)
        {
            dmg_ = dmg;
        }

        protected DeathHandlerDmg(DeathHandlerDmg o): base(o)
        {
            dmg_ = o.dmg_;
            currDmg_ = o.currDmg_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Damage", 5f, LoadableUtil.SetVarByNameCallback<DeathHandlerDmg, float>("dmg_")));

            return loadables;
        }

        public override void onDeath()
        {
            currDmg_ = proj_.getValue(StatType.DMG, dmg_);

            UnityEngine.Vector2 loc = proj_.getPosition();
            Point.reset(loc);

            CombatEngine engine = GameMgr.Instance.getCombatEngine();
            engine.collideWithHittableObjects(Point, applyDmg);
        }

        private void applyDmg(HittableObject hitObj)
        {
            // Objects at that point which the projectile is not tracking are ignored, so only the
            // tracked object takes damage.
            if (proj_.isTracking(hitObj))
                  hitObj.applyDmg(currDmg_);
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            List<Description> descriptions = new List<Description>();

            float dmg = UnityEngine.Mathf.Floor(stats.getValue(StatType.DMG, dmg_) * 10f) / 10f;
            descriptions.Add(new Description(DescriptionType.DMG, dmg.ToString()));

            return descriptions;
        }


        public override object Clone()
        {
            DeathHandlerDmg clone = new DeathHandlerDmg(this);
            return clone;
        }

        public override void free()
        {
            /* Do nothing. */
        }
    }
}
