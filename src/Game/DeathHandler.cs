/*
 * Base type for the death handlers below: each subclass must supply onDeath, Clone and free, while
 * setScale does nothing and getOverlays returns a new empty list unless overridden.
 */
using UnityEngine;
using System.Collections.Generic;
using Gfx;

namespace Game
{
    public abstract class DeathHandler : CombatHandler, System.ICloneable, Util.IFreeable
    {
        public abstract void onDeath();
        public abstract object Clone();
        public abstract void free();
        public DeathHandler()
        {
        }
        protected DeathHandler(DeathHandler o) : base(o)
        {
        }
        public virtual void setScale(float scale)
        {
        }
        public virtual List<GraphicSceneObject> getOverlays(Vector2 pos, IStat stats)
        {
            return new List<GraphicSceneObject>();
        }
    }
}
