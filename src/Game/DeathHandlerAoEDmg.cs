/*
 * Deals area damage around the projectile's position when onDeath runs. The damage is worked out
 * once from the projectile's DMG stat and stored in currDmg_. The applyDmg callback then applies
 * it to every hittable object the combat engine finds inside a circle of radius radius_ times
 * scale_. Only objects whose team flag overlaps the teams_ mask take damage. getDescriptions and
 * getOverlays report the same damage and radius for display.
 */
using System.Collections.Generic;
using Collision;
using Gfx;
using Loading;
using Math;
using UnityEngine;
using Util;

namespace Game
{
    public class DeathHandlerAoEDmg : DeathHandler
    {
        /// <summary>
        /// One circle is shared by every instance and reset in place on each onDeath, so no new
        /// shape is built per death.
        /// </summary>
        private static CollisionCircle AoEShape = new CollisionCircle(Vector2Util.ZERO, 0f);

        private float dmg_;
        private float radius_;

        /// <summary>
        /// Holds the damage for the current onDeath, so applyDmg, which receives only the hit
        /// object, can read it.
        /// </summary>
        private float currDmg_;
        private uint teams_;

        private DeathHandlerAoEDmg() { }

        public DeathHandlerAoEDmg(float radius, float dmg)
        {
            dmg_ = dmg;
            radius_ = radius;
        }

        protected DeathHandlerAoEDmg(DeathHandlerAoEDmg o) : base(o)
        {
            dmg_ = o.dmg_;
            radius_ = o.radius_;
            currDmg_ = o.currDmg_;
            teams_ = o.teams_;
            scale_ = o.scale_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("Radius", 5f, LoadableUtil.SetVarByNameCallback<DeathHandlerAoEDmg, float>("radius_")));
            loadables.Add(LoadableFloat.CreateInstance("Damage", 5f, LoadableUtil.SetVarByNameCallback<DeathHandlerAoEDmg, float>("dmg_")));
            loadables.Add(LoadableList.CreateInstance<Team>("Teams", ListUtil.Create(Team.ENEMY), SetTeams));

            return loadables;
        }

        /// <summary>
        /// Rebuilds teams_ from zero as the OR of the listed teams' flags. The loader's default
        /// list holds only Team.ENEMY.
        /// </summary>
        private static void SetTeams(object target, List<Team> val)
        {
            DeathHandlerAoEDmg handler = target as DeathHandlerAoEDmg;
            handler.teams_ = 0U;
            foreach (Team team in val)
            {
                handler.teams_ |= team.flag_;
            }
        }

        private float scale_ = 1f;
        public override void setScale(float scale)
        {
            scale_ = scale;
        }

        public override void onDeath()
        {
            currDmg_ = proj_.getValue(StatType.DMG, dmg_);

            Vector2 loc = proj_.getPosition();
            AoEShape.reset(loc, radius_ * scale_);

            CombatEngine engine = GameMgr.Instance.getCombatEngine();
            engine.collideWithHittableObjects(AoEShape, applyDmg);
        }

        /**
         * Apply the damage on the HittableObject.
       **/
        private void applyDmg(HittableObject hitObj)
        {
            Team team = hitObj.getTeam();
            // An object takes damage only if its team flag shares a bit with teams_, so a mask of
            // 0 hits nothing.
            if ((team.flag_ & teams_) != 0U)
                hitObj.applyDmg(currDmg_);
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            List<Description> descriptions = new List<Description>();

            // Rounds down to one decimal: a stat value of 12.37 becomes 123.7, floors to 123, then
            // shows as 12.3.
            float dmg = Mathf.Floor(stats.getValue(StatType.DMG,dmg_) * 10f) / 10f;
            descriptions.Add(new Description(DescriptionType.DMG, dmg.ToString()));

            return descriptions;
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            // The overlay radius is floored to whole units, so radius 5 at scale 1.5 is drawn as
            // 7.
            GraphicSceneObject gfx = OverlayCache.GetCircleOverlay(pos, Mathf.FloorToInt(radius_ * scale_));
            List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();
            overlays.Add(gfx);

            return overlays;
        }

        public override object Clone()
        {
            DeathHandlerAoEDmg clone = new DeathHandlerAoEDmg(this);
            return clone;
        }

        public override void free()
        {
            /* Do nothing. */
        }
    }
}
