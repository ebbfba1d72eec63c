/*
 * Shows debug scene objects for a limited time. draw takes over an object, puts it in the DEBUG
 * z-group, adds it to SceneMgr and queues it. updateGraphics then advances the LimboMgr before
 * handing it the queued entries. Each entry counts its time down and reports done at or below
 * zero, and freeing an entry frees its scene object.
 */
using Limbo;
using System.Collections.Generic;
using Util;

//Class that shows a SceneObject on the screen for a fixed number of game updates
namespace Scene
{
    public class DebugDrawer
    {
        /// <summary>
        /// A negative duration makes an entry done the first time it is checked.
        /// </summary>
        public static readonly float SINGLE_FRAME_DURATION = -1f;
        public static readonly DebugDrawer Instance = new DebugDrawer();
        private LimboMgr limboMgr_;
        private List<DebugDrawerInfo> buffer_ = new List<DebugDrawerInfo>();

        private DebugDrawer()
        {
            limboMgr_ = new LimboMgr();
        }

        internal void updateGraphics(float elapsedTime)
        {
            // Existing entries age before this update's new entries are handed over.
            limboMgr_.update(elapsedTime);
            foreach (DebugDrawerInfo ddi in buffer_)
            {
                limboMgr_.sendUpdatedObj(ddi);
            }
            buffer_.Clear();
        }

        public void draw(ref SceneObject sceneObj, float duration)
        {
            sceneObj.setZGroup(ZGroup.DEBUG);
            buffer_.Add(new DebugDrawerInfo(sceneObj, duration));
            // The drawer takes over the object: the caller's variable is set to null so it no
            // longer refers to it.
            sceneObj = null;
        }

        public void draw(ref SceneObject sceneObj)
        {
            draw(ref sceneObj, SINGLE_FRAME_DURATION);
        }

        public void clear()
        {
            limboMgr_.free();
            limboMgr_ = new LimboMgr();
        }

        private class DebugDrawerInfo : IUpdatedConditional
        {
            private SceneObject sceneObj_;
            private float timeLeft_;

            public DebugDrawerInfo(SceneObject sceneObj, float duration)
            {
                sceneObj_ = sceneObj;
                timeLeft_ = duration;
                // The object joins the scene at draw time, not when the buffer is flushed.
                SceneMgr.Instance.addSceneObject(sceneObj);
            }

            public void update(float elapsedTime)
            {
                timeLeft_ -= elapsedTime;
            }

            public bool doneUpdating()
            {
                return timeLeft_ <= 0f;
            }

            public void free()
            {
                sceneObj_.free();
            }
        }
    }
    
}
