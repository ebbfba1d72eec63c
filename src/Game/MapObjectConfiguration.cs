/*
 * Abstract base for per-type setup strategies. configure builds a MapObject's shape, grid objects
 * and graphics from a config string, and getConfigData produces a string in that same format.
 * getShape and the graphic getters work from a string or a position, without a MapObject.
 */
using Collision;
using Gfx;
using Math;
using Nav;
using Ragdoll;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    public abstract class MapObjectConfiguration
    {
        private MapObjectConfigurationType type_;

        public MapObjectConfiguration(MapObjectConfigurationType type)
        {
            this.type_ = type;
        }

        public MapObjectConfigurationType getType()
        {
            return this.type_;
        }

        public abstract void configure(MapObject mapObject, string buildData, StatMgr statMgrRef);

        /// <summary>
        /// Overload for callers without a StatMgr; it passes null.
        /// </summary>
        public void configure(MapObject mapObject, string buildData)
        {
            this.configure(mapObject, buildData, null);
        }

        public abstract string getConfigData(MapObject mapObject);

        public abstract CollisionShape getShape(string buildData, NavGrid gridRef);

        public abstract Graphic getCursorGraphic(Vector2 pos);

        public abstract Graphic getOverlayGraphic(string buildData);

        public abstract Graphic getIconGraphic();
    }
}
