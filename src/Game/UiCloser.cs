/*
 * Counts a lifetime down on each update and, once it reaches zero or below, clears the UI info
 * held under the given UiId through the game's UI manager; doneUpdating reports the same
 * condition.
 */
using UnityEngine;
using Util;

namespace Game {
    public class UiCloser : IUpdatedConditional, IFreeable {

        private UiId uiId_ = null;
        private float lifeTime_ = 0.0f;

        // ====================================================================

        public UiCloser(UiId uiIdRef, float lifeTime) {

            uiId_ = uiIdRef;
            lifeTime_ = lifeTime;
        }

        // --------------------------------------------------------------------

        public void update(float elapsedTime) {

            lifeTime_ -= elapsedTime;

            // Example: a lifetime of 1.0 with steps of 0.6 reaches -0.2 on the second update,
            // which triggers the clear.
            if (lifeTime_ <= 0.0f) {

                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.clearInfo(uiId_);
            }
        }

        // --------------------------------------------------------------------

        public bool doneUpdating() { return lifeTime_ <= 0.0f; }

        // --------------------------------------------------------------------

        public void free() {

        }
    }
}
