/*
 * Spawns a one-off graphic where a projectile died. onDeath wraps the handler's graphic in a
 * GraphicSceneObject placed at the projectile's position and orientation, and adds it to the
 * combat scene. It then hands the object to the limbo manager, either to fade out over
 * fadeOutTime_ or to be handled as finishable. Graphics that are not particle systems follow the
 * handler scale.
 */
using System.Collections.Generic;
using Gfx;
using Limbo;
using Loading;
using Scene;
using UnityEngine;

namespace Game
{
    public class DeathHandlerGfx : DeathHandler
    {
        private Graphic gfx_;
        private bool fadeOut_;
        private float fadeOutTime_;
        private ZGroup zGroup_;
        private bool yOrdered_;

        private DeathHandlerGfx() { }
        public DeathHandlerGfx(Graphic graphic, bool fadeOut, float fadeOutTime, ZGroup zGroup, bool yOrdered)
        {
            // The graphic is cloned so this handler holds its own instance, which free later
            // releases.
            gfx_ = graphic.Clone() as Graphic;
            fadeOut_ = fadeOut;
            fadeOutTime_ = fadeOutTime;
            zGroup_ = zGroup;
            yOrdered_ = yOrdered;
        }

        protected DeathHandlerGfx(DeathHandlerGfx o) : base(o)
        {
            gfx_ = o.gfx_.Clone() as Graphic;
            fadeOut_ = o.fadeOut_;
            fadeOutTime_ = o.fadeOutTime_;
            zGroup_ = o.zGroup_;
            yOrdered_ = o.yOrdered_;
        }

        private static List<Loadable> GetLoadableParams()
        {
            List<Loadable> loadables = new List<Loadable>();

            loadables.Add(LoadableObject.CreateInstance<Graphic>("Graphic", LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, Graphic>("gfx_")));
            loadables.Add(LoadableBool.CreateInstance("FadeOut", false, LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, bool>("fadeOut_")));
            loadables.Add(LoadableFloat.CreateInstance("FadeOutTime", 1f, LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, float>("fadeOutTime_")));
            loadables.Add(LoadableCustomEnum.CreateInstance<ZGroup>("ZOffset", ZGroup.PARTICLES, LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, ZGroup>("zGroup_"), true));
            loadables.Add(LoadableBool.CreateInstance("YOrdered", true, LoadableUtil.SetVarByNameCallback<DeathHandlerGfx, bool>("yOrdered_")));

            return loadables;
        }

        public override void setScale(float scale)
        {
            if (gfx_ is Gfx.ParticleSystem)
            {
                /* Do nothing with particles, or the timeing gets off... */
            }
            else
            {
                gfx_.setScale(scale);
            }
        }

        public override void onDeath()
        {
            Vector2 pos = proj_.getPosition();
            float orientation = proj_.getOrientation();

            float yOrder = 0f;
            // With yOrdered_ set, the death position's y becomes the ordering value; otherwise
            // every spawned object uses 0.
            if (yOrdered_)
                yOrder = pos.y;

            // The scene object is built on gfx_ itself, not on a new clone.
            GraphicSceneObject gso = new GraphicSceneObject(gfx_, Scene.SceneType.COMBAT, pos, zGroup_, yOrder);
            gso.setOrientation(orientation);
            SceneMgr.Instance.addSceneObject(gso);

            LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            // FadeOut selects sendFadableObj with fadeOutTime_ (loader default 1); otherwise
            // sendFinishableObj is used.
            if (fadeOut_)
            {
                limboMgr.sendFadableObj(gso, fadeOutTime_);
            }
            else
            {
                limboMgr.sendFinishableObj(gso);
            }
        }

        public override List<Description> getDescriptions(IStat stats)
        {
            return new List<Description>();
        }

        public override object Clone()
        {
            DeathHandlerGfx clone = new DeathHandlerGfx(this);
            return clone;
        }

        public override void free()
        {
            // Releases the graphic held by this handler.
            gfx_.free();
        }
    }
}
