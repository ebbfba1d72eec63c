/*
 * Builds CombatProjectile instances from one stored setup: a collision shape, a Behavior, and
 * ordered lists of hit and death handlers. The constructors and setters clone every part passed
 * in, so the factory keeps its own copies and later changes to the caller's objects do not reach
 * it. createProjectile hands those stored parts to each new projectile. The query methods for
 * descriptions, overlays and stat effects walk the same lists in a fixed order. setHandlerScale
 * pushes a scale into the current handlers, and free releases the behavior and handlers.
 */
using System.Collections.Generic;
using Collision;
using Gfx;
using Loading;
using Util;
using UnityEngine;

namespace Game
{
    public class CombatProjectileFactory
    {
        private CollisionShape shape_;
        private Behavior behavior_;
        private List<HitHandler> hitHandlers_;
        private List<DeathHandler> deathHandlers_;
        /// <summary>
        /// Leaves every field null, so shape_, behavior_ and both lists must be assigned before any
        /// other method runs, because the handler methods read the lists directly.
        /// </summary>
        private CombatProjectileFactory() { }

        public CombatProjectileFactory(CollisionShape projShape, Behavior behavior) : this(projShape, behavior, null, null) { }
        public CombatProjectileFactory(CollisionShape projShape, Behavior behavior, List<HitHandler> onHitHandlers) : this(projShape, behavior, onHitHandlers, null) { }
        /// <summary>
        /// Each handler is cloned on the way in, so the caller's list and its elements stay
        /// separate from the factory; a null list becomes an empty list, never a null field.
        /// </summary>
        public CombatProjectileFactory(CollisionShape projShape, Behavior behavior, List<HitHandler> onHitHandlers, List<DeathHandler> onDeathHandlers)
        {
            shape_ = projShape.Clone() as CollisionShape;
            behavior_ = behavior.Clone() as Behavior;
            hitHandlers_ = new List<HitHandler>();
            deathHandlers_ = new List<DeathHandler>();
            if (onHitHandlers != null)
            {
                for (int i = 0, count = onHitHandlers.Count; i < count; ++i)
                {
                    HitHandler hitHandler = onHitHandlers[i];
                    hitHandler = hitHandler.Clone() as HitHandler;
                    hitHandlers_.Add(hitHandler);
                }
            }
            if (onDeathHandlers != null)
            {
                for (int i = 0, count = onDeathHandlers.Count; i < count; ++i)
                {
                    DeathHandler deathHandler = onDeathHandlers[i];
                    deathHandler = deathHandler.Clone() as DeathHandler;
                    deathHandlers_.Add(deathHandler);
                }
            }
        }

        /// <summary>
        /// Declares the loadable settings ProjectileShape, Behavior, OnHitHandlers and
        /// OnDeathHandlers. The string in each SetVarByNameCallback matches a private field of this
        /// class, so renaming one of those fields means changing its string as well.
        /// </summary>
        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();
            loadables.Add(LoadableObject.CreateInstance<CollisionShape>("ProjectileShape", LoadableUtil.SetVarByNameCallback<CombatProjectileFactory, CollisionShape>("shape_")));
            loadables.Add(LoadableObject.CreateInstance<Behavior>("Behavior", LoadableUtil.SetVarByNameCallback<CombatProjectileFactory, Behavior>("behavior_")));
            loadables.Add(LoadableList.CreateInstance<HitHandler>("OnHitHandlers", null, LoadableUtil.SetVarByNameCallback<CombatProjectileFactory, List<HitHandler>>("hitHandlers_")));
            loadables.Add(LoadableList.CreateInstance<DeathHandler>("OnDeathHandlers", null, LoadableUtil.SetVarByNameCallback<CombatProjectileFactory, List<DeathHandler>>("deathHandlers_")));

            return loadables;
        }

        /// <summary>
        /// Same as the four-argument overload with mirroredGfx set to false.
        /// </summary>
        public CombatProjectile createProjectile(ITracker shooterPos, IStat stats, ITracker target)
        {
            return createProjectile(shooterPos, stats, target, false);
        }
        public CombatProjectile createProjectile(ITracker shooterPos, IStat stats, ITracker target, bool mirroredGfx)
        {
            // The factory's own shape, behavior and handler lists are passed straight in, and this
            // method makes no copies of its own.
            CombatProjectile proj = new CombatProjectile(shape_, shooterPos, stats, target, behavior_, hitHandlers_, deathHandlers_, mirroredGfx);
            return proj;
        }

        /// <summary>
        /// The handler is cloned before it is stored, and the clone is not given the current
        /// handlerScale_.
        /// </summary>
        public void addHitHandler(HitHandler handler)
        {
            hitHandlers_.Add(handler.Clone() as HitHandler);
        }
        public void addDeathHandler(DeathHandler handler)
        {
            deathHandlers_.Add(handler.Clone() as DeathHandler);
        }
        /// <summary>
        /// Both getters pass the internal list through ListUtil.Clone instead of returning it
        /// directly.
        /// </summary>
        public List<HitHandler> getHitHandlers()
        {
            return (ListUtil.Clone<HitHandler>(hitHandlers_) as List<HitHandler>);
        }
        public List<DeathHandler> getDeathHandlers()
        {
            return (ListUtil.Clone<DeathHandler>(deathHandlers_) as List<DeathHandler>);
        }

        /// <summary>
        /// Returns a clone, so a caller can modify the result without affecting projectiles made
        /// later.
        /// </summary>
        public CollisionShape getProjectileShape()
        {
            CollisionShape clone = shape_.Clone() as CollisionShape;
            return clone;
        }

        public void setProjectileShape(CollisionShape shape)
        {
            shape_ = shape.Clone() as CollisionShape;
        }

        /// <summary>
        /// Last scale pushed to the handlers; starts at 1.
        /// </summary>
        private float handlerScale_ = 1f;
        public float getHandlerScale()
        {
            return handlerScale_;
        }
        public void setHandlerScale(float handlerScale)
        {
            // When the scale is unchanged nothing happens, so calling with 1 on a new factory is a
            // no-op. Only handlers already in the lists are rescaled: death handlers first, then
            // hit handlers.
            if (handlerScale_ != handlerScale)
            {
                handlerScale_ = handlerScale;
                foreach (DeathHandler deathHandler in deathHandlers_)
                    deathHandler.setScale(handlerScale_);
                foreach (HitHandler hitHandler in hitHandlers_)
                    hitHandler.setScale(handlerScale_);
            }
        }

        /// <summary>
        /// Returns true at the first death handler that is a DeathHandlerStatEffect or the first
        /// hit handler that is a HitHandlerStatEffect, checking death handlers first. With both
        /// lists empty it returns false.
        /// </summary>
        public bool appliesStatEffects()
        {
            int count = deathHandlers_.Count;
            for (int i = 0; i < count; ++i)
            {
                DeathHandler deathHandler = deathHandlers_[i];
                if (deathHandler is DeathHandlerStatEffect) return true;
            }
            count = hitHandlers_.Count;
            for (int i = 0; i < count; ++i)
            {
                HitHandler hitHandler = hitHandlers_[i];
                if (hitHandler is HitHandlerStatEffect) return true;
            }
            return false;
        }
      
        /// <summary>
        /// ORs together the flag_ bits of every stat effect handler's StatEffectType. For example,
        /// a death handler with type flag 1 and a hit handler with type flag 4 give 5. Two handlers
        /// of the same type add nothing extra, and no stat effect handlers give 0.
        /// </summary>
        public uint getStatEffectTypeFlags()
        {
            uint flags = 0;
            int count = deathHandlers_.Count;
            for (int i = 0; i < count; ++i)
            {
                DeathHandler deathHandler = deathHandlers_[i];
                if (deathHandler is DeathHandlerStatEffect)
                {
                    DeathHandlerStatEffect statHandler = deathHandler as DeathHandlerStatEffect;
                    StatEffectType type = statHandler.getStatEffectType();
                    flags |= type.flag_;
                }
            }
            count = hitHandlers_.Count;
            for (int i = 0; i < count; ++i)
            {
                HitHandler hitHandler = hitHandlers_[i];
                if (hitHandler is HitHandlerStatEffect)
                {
                    HitHandlerStatEffect statHandler = hitHandler as HitHandlerStatEffect;
                    StatEffectType type = statHandler.getStatEffectType();
                    flags |= type.flag_;
                }
            }
            return flags;
        }

        public List<Description> getDescriptions(IStat stats)
        {
            // The behavior's list is the one that gets extended and returned. The order is
            // behavior descriptions, then hit handlers in list order, then death handlers in list
            // order.
            List<Description> descriptions = behavior_.getDescriptions(stats);
            int count = hitHandlers_.Count;
            for (int i = 0; i < count; ++i)
            {
                HitHandler hitHandler = hitHandlers_[i];
                List<Description> hitDescriptions = hitHandler.getDescriptions(stats);
                descriptions.AddRange(hitDescriptions);
            }
            count = deathHandlers_.Count;
            for (int i = 0; i < count; ++i)
            {
                DeathHandler deathHandler = deathHandlers_[i];
                List<Description> deathDescriptions = deathHandler.getDescriptions(stats);
                descriptions.AddRange(deathDescriptions);
            }
            return descriptions;
        }

        /// <summary>
        /// Unlike getDescriptions, this starts from a new list. Hit handler overlays come first,
        /// then death handler overlays, all drawn at pos.
        /// </summary>
        public List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            List<GraphicSceneObject> overlays = new List<GraphicSceneObject>();
            int count = hitHandlers_.Count;
            for (int i = 0; i < count; ++i)
            {
                HitHandler hitHandler = hitHandlers_[i];
                List<GraphicSceneObject> hitOverlays = hitHandler.getOverlays(pos, stats);
                overlays.AddRange(hitOverlays);
            }
            count = deathHandlers_.Count;
            for (int i = 0; i < count; ++i)
            {
                DeathHandler deathHandler = deathHandlers_[i];
                List<GraphicSceneObject> deathOverlays = deathHandler.getOverlays(pos, stats);
                overlays.AddRange(deathOverlays);
            }
            return overlays;
        }

        /// <summary>
        /// Goes through the public constructor, so the copy gets its own clones of the shape, the
        /// behavior and every handler.
        /// </summary>
        public object Clone()
        {
            CombatProjectileFactory clone = new CombatProjectileFactory(shape_, behavior_, hitHandlers_, deathHandlers_);
            return clone;
        }

        /// <summary>
        /// Frees the behavior, then passes each handler list to ListUtil.ClearAndFree.
        /// </summary>
        public void free()
        {
            behavior_.free();
            ListUtil.ClearAndFree<HitHandler>(hitHandlers_);
            ListUtil.ClearAndFree<DeathHandler>(deathHandlers_);
        }

    }
}
