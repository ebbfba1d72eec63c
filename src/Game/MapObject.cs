/*
 * Holds one placed map item whose setup is done by its type's configuration. The constructor
 * passes the config string to that configuration, which sets the shape, the graphics, the click
 * message and the freeables_ and updatables_ lists. Hover and click input objects are created
 * afterwards from what the configuration set. update fades the hover graphic's alpha according to
 * hover state and forwards the elapsed time to every updatable. getConfigData asks the same
 * configuration to turn the object back into a string, and free releases the graphics, the input
 * objects and both lists.
 */
using Collision;
using Gfx;
using Input;
using Math;
using Nav;
using Ragdoll;
using Scene;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Game
{
    public class MapObject : IFreeable, IUIHoverListener
    {
        /// <summary>
        /// Each update changes alpha by elapsedTime divided by one of these, so each is the time a
        /// full 0-to-1 change takes. At elapsedTime 0.1, hovering adds 0.2, a normal fade subtracts
        /// 0.1 and the first fade subtracts 0.02.
        /// </summary>
        private static readonly float FADE_IN_TIME = 0.5f;

        private static readonly float FADE_OUT_TIME = 1.0f;

        private static readonly float FIRST_FADE_TIME = 5.0f;

        /// <summary>
        /// Counter shared by all instances; each constructor call takes the current value as its
        /// build index and then increments it, so indices follow creation order.
        /// </summary>
        private static int NextVal;

        internal List<IFreeable> freeables_ = new List<IFreeable>();

        /// <summary>
        /// Each entry gets the elapsed time on every update and is released in free.
        /// </summary>
        internal List<IUpdated> updatables_ = new List<IUpdated>();

        private int buildIndex_;

        internal MapObjectType type_;

        internal NavGrid gridRef_;

        internal NavGrid previewRef_;

        private bool hovering_;

        /// <summary>
        /// Stays true until alpha first falls to zero or below while not hovered, and until then
        /// fade-out uses FIRST_FADE_TIME. Hovering in the meantime does not clear it.
        /// </summary>
        private bool firstFade_;

        internal CollisionShape shape_;

        internal GraphicSceneObject gfxObj_;

        internal GraphicSceneObject hoverObj_;

        internal InteractiveObject interObj_;

        internal string clickMsg_;

        internal InteractiveObject clickObj_;

        public MapObject(String configData, MapObjectType type, NavGrid gridRef) : this(configData, type, gridRef, null, null)
        {
        }

        public MapObject(String configData, MapObjectType type, NavGrid gridRef, NavGrid previewGridRef) : this(configData, type, gridRef, previewGridRef, null)
        {
        }

        public MapObject(String configData, MapObjectType type, NavGrid gridRef, NavGrid previewGridRef, StatMgr statMgrRef)
        {
            this.type_ = type;
            this.gridRef_ = gridRef;
            this.previewRef_ = previewGridRef;
            this.buildIndex_ = MapObject.NextVal++;
            // Must run before the checks below, because hoverObj_, shape_ and clickMsg_ are only
            // set by the configuration.
            type.configuration_.configure(this, configData, statMgrRef);
            if (this.hoverObj_ != null)
            {
                // Hover tracking exists only when the configuration produced a hover graphic; its
                // callbacks only set or clear hovering_.
                this.interObj_ = new InteractiveObject(this.shape_, SceneType.COMBAT, ZGroup.OVERLAY, Int32.MaxValue, InputGroup.GAMEPLAY.flag_, true, this.onHover, this.onHover, this.onHoverOut, this.onHover, this.onHoverOut, null, this.onHoverOut);
                InputMgr.Instance.addInteractiveObject(this.interObj_);
            }

            this.hovering_ = false;
            this.firstFade_ = true;
            // A null or empty message means no click object is created.
            if (this.clickMsg_ != null && this.clickMsg_ != string.Empty)
            {
                this.clickObj_ = new InteractiveObject(this.shape_, SceneType.COMBAT, ZGroup.DEFAULT, 0, InputGroup.GAMEPLAY.flag_, false, this.onClick);
                InputMgr.Instance.addInteractiveObject(this.clickObj_);
            }
        }

        public int getBuildIndex()
        {
            return this.buildIndex_;
        }

        public void show()
        {
            if (this.gfxObj_ != null)
            {
                this.gfxObj_.setVisible(true);
            }

            if (this.hoverObj_ != null)
            {
                this.hoverObj_.setVisible(true);
            }
        }

        public void hide()
        {
            if (this.gfxObj_ != null)
            {
                this.gfxObj_.setVisible(false);
            }

            if (this.hoverObj_ != null)
            {
                this.hoverObj_.setVisible(false);
            }
        }

        private void onClick()
        {
            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiMgr.displayLogMsg(this.clickMsg_, MsgType.INFO);
        }

        private void onHover()
        {
            this.hovering_ = true;
        }

        private void onHoverOut()
        {
            this.hovering_ = false;
        }

        /// <summary>
        /// Sets hovering_ from a point test against the shape instead of input callbacks. Like a
        /// real hover, it lasts only until the next update clears it.
        /// </summary>
        public void fakeHover(Vector2 pos)
        {
            if (this.hoverObj_ != null)
            {
                this.hovering_ = this.shape_.containsPos(pos);
            }
        }

        public void update(float elapsedTime)
        {
            if (this.hoverObj_ != null)
            {
                float ogAlpha = this.hoverObj_.getAlpha();
                if (this.hovering_)
                {
                    ogAlpha += elapsedTime / MapObject.FADE_IN_TIME;
                }
                else if (this.firstFade_)
                {
                    ogAlpha -= elapsedTime / MapObject.FIRST_FADE_TIME;
                    if (ogAlpha <= 0.0f)
                    {
                        this.firstFade_ = false;
                    }
                }
                else
                {
                    ogAlpha -= elapsedTime / MapObject.FADE_OUT_TIME;
                }
                this.hoverObj_.setAlpha(ogAlpha);
            }

            // Cleared every frame, so fade-in continues only while onHover or fakeHover sets it
            // again before the next update.
            this.hovering_ = false;
            for (int j = 0, count = this.updatables_.Count; j < count; ++j)
            {
                IUpdated u = this.updatables_[j];
                u.update(elapsedTime);
            }
        }

        public CollisionShape getCollisionShape()
        {
            // Hands out the Clone() result rather than the shape_ reference itself.
            CollisionShape copy = this.shape_.Clone() as CollisionShape;
            return copy;
        }

        public Vector2 getAvgPos()
        {
            return this.shape_.getPosition();
        }

        public MapObjectType getType()
        {
            return this.type_;
        }

        public string getConfigData()
        {
            string rtnVal = this.type_.configuration_.getConfigData(this);
            return rtnVal;
        }

        public void free()
        {
            if (this.gfxObj_ != null)
            {
                this.gfxObj_.free();
                this.gfxObj_ = null;
            }

            if (this.hoverObj_ != null)
            {
                this.hoverObj_.free();
                this.hoverObj_ = null;
            }

            if (this.interObj_ != null)
            {
                this.interObj_.free();
                this.interObj_ = null;
            }

            if (this.clickObj_ != null)
            {
                this.clickObj_.free();
                this.clickObj_ = null;
            }

            // These lists hold what the configuration added, such as nav grid objects, extra scene
            // objects and updated towers.
            ListUtil.ClearAndFree(this.freeables_);
            ListUtil.ClearAndFree(this.updatables_);
        }
    }
}
