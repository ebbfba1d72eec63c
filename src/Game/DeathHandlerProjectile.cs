/*
 * Fires follow-up projectiles from the spot where a projectile died, using this handler's own
 * CombatProjectileFactory. In targeting mode, a TargeterExclude built with the death position, the
 * scaled max range and the enemy team flag looks for a target. When it finds one, all qty_
 * projectiles are aimed at it. Otherwise each projectile gets its own random point between
 * minRange_ and maxRange_ away. The dying projectile is passed as the stats source for the new
 * ones, and setScale forwards the scale to the inner factory's handlers.
 */
using System.Collections.Generic;
using Collision;
using Gfx;
using Loading;
using UnityEngine;

namespace Game
{
    public class DeathHandlerProjectile : DeathHandler
    {
        private int qty_;
        private float scale_ = 1f;
        private float minRange_;
        private float maxRange_;
        private bool tgtCreep_;
        private CombatProjectileFactory projFactory_;
        private List<Description> descriptions_;

        private DeathHandlerProjectile() { }

        public DeathHandlerProjectile(float minRange, float maxRange, bool tgtCreeps, CombatProjectileFactory projFactory, params Description[] descriptions)
        {
            // This constructor always sets one projectile per death; only the loader's Qty setting
            // changes qty_.
            qty_ = 1;
            minRange_ = minRange;
            maxRange_ = maxRange;
            tgtCreep_ = tgtCreeps;
            // The factory is cloned, so this handler owns the copy that free later releases.
            projFactory_ = projFactory.Clone() as CombatProjectileFactory;
            descriptions_ = new List<Description>(descriptions);
        }

        protected DeathHandlerProjectile(DeathHandlerProjectile o) : base(o)
        {
            qty_ = o.qty_;
            scale_ = o.scale_;
            minRange_ = o.minRange_;
            maxRange_ = o.maxRange_;
            tgtCreep_ = o.tgtCreep_;
            projFactory_ = o.projFactory_.Clone() as CombatProjectileFactory;
            descriptions_ = new List<Description>(o.descriptions_);
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableFloat.CreateInstance("MinRange", 0f, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, float>("minRange_")));
            loadables.Add(LoadableFloat.CreateInstance("MaxRange", 50f, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, float>("maxRange_")));
            loadables.Add(LoadableBool.CreateInstance("TargetCreep", true, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, bool>("tgtCreep_")));
            loadables.Add(LoadableObject.CreateInstance<CombatProjectileFactory>("Projectile", LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, CombatProjectileFactory>("projFactory_")));
            loadables.Add(LoadableInt.CreateInstance("Qty", 1, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, int>("qty_")));
            loadables.Add(LoadableList.CreateInstance<Description>("Descriptions", null, LoadableUtil.SetVarByNameCallback<DeathHandlerProjectile, List<Description>>("descriptions_")));

            return loadables;
        }

        public override void setScale(float scale)
        {
            scale_ = scale;
            projFactory_.setHandlerScale(scale_);
        }

        public override void onDeath()
        {
            Vector2 loc = proj_.getPosition();
            // The shooter is a fixed target at the death position, shared by every projectile
            // spawned in this call and freed at the end.
            StaticTarget shooterTarget = new StaticTarget(loc);

            if (tgtCreep_)
            {
                TargeterExclude tgter = new TargeterExclude(loc, maxRange_ * scale_, Team.ENEMY.flag_, true, proj_);
                tgter.updateTarget(proj_);

                // If no valid target is found, this mode fires nothing. minRange_ plays no part in
                // this branch.
                if (tgter.hasValidTarget())
                {
                    for (int i = 0; i < qty_; ++i)
                        projFactory_.createProjectile(shooterTarget, proj_, tgter);
                }
                tgter.free();
            }
            else
            {
                for (int i = 0; i < qty_; ++i)
                {
                    // For example, an angle of π/2 and a scaled distance of 10 give cos 0 and sin
                    // 1, placing the target 10 units above the death position.
                    float angle = Math.RandomMgr.Instance.randFloatUpto(Mathf.PI * 2f);
                    float mag = Math.RandomMgr.Instance.randFloatBetween(minRange_, maxRange_) * scale_;
                    loc = proj_.getPosition();
                    loc.x += Mathf.Cos(angle) * mag;
                    loc.y += Mathf.Sin(angle) * mag;

                    StaticTarget target = new StaticTarget(loc);
                    projFactory_.createProjectile(shooterTarget, proj_, target);
                    target.free();
                }
            }

            shooterTarget.free();
        }
        public override List<Description> getDescriptions(IStat stats)
        {
            // Returns a copy, so callers can change the list without altering descriptions_.
            return new List<Description>(descriptions_);
        }

        public override List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            return new List<GraphicSceneObject>();
        }

        public override object Clone()
        {
            DeathHandlerProjectile clone = new DeathHandlerProjectile(this);
            return clone;
        }

        public override void free()
        {
            projFactory_.free();
        }
    }
}
