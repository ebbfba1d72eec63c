/*
 * Keeps handed-off objects alive, updates each once per frame, and frees it when its wrapper
 * reports it is done. LimboMgr holds a list of IUpdatedConditional entries. Its send and delayFree
 * methods either wrap the object in a delayed freer, fader or finisher, or add an updatable object
 * as it is. Its update then ticks every entry, calls free on those whose doneUpdating is true, and
 * drops them from the list. LimboMgr.free releases every remaining entry at once.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;

namespace Limbo {
    internal class LimboDelayedFree : IUpdatedConditional {
        private IFreeable obj_;
        private float delay_;

        internal LimboDelayedFree(IFreeable obj, float delay) {
            obj_ = obj;
            delay_ = delay;
        }

        /// <summary>
        /// A delay of zero or less frees the object on the first update. Clearing obj_ here matters
        /// because LimboMgr.update calls free right after doneUpdating turns true, and the null
        /// check in free then keeps the object from being freed twice.
        /// </summary>
        public void update(float elapsedTime) {
            delay_ -= elapsedTime;
            if (delay_ <= 0) {
                obj_.free();
                obj_ = null;
            }
        }

        public bool doneUpdating() {
            return delay_ <= 0;
        }

        public void free() {
            if (obj_ != null) {
                obj_.free();
            }
        }
    } // class LimboDelayedFree

    internal class LimboFader : IUpdatedConditional {
        private IFadableObject obj_;
        private float startAlpha_, fadeOutTime_, fadeInTime_, currTime_;

        internal LimboFader(IFadableObject obj, float fadeInTime, float fadeOutTime) {
            obj_ = obj;
            // The current alpha is captured as the peak, so the fade scales down from wherever the
            // object started rather than from full opacity.
            startAlpha_ = obj.getAlpha();
            fadeInTime_ = fadeInTime;
            fadeOutTime_ = fadeOutTime;
            currTime_ = fadeInTime + fadeOutTime;
            // Important now since we're decrementing lifetime by elapsedTime in update.
            if (fadeInTime > 0) {
                obj.setAlpha(0);
            }
        }

        public void update(float elapsedTime) {
            currTime_ -= elapsedTime;
            if (currTime_ <= 0) {
                obj_.setAlpha(0);
            } else {
                float alpha;
                if (currTime_ < fadeInTime_) {
                    alpha = startAlpha_ * (1 - (currTime_ / fadeInTime_));
                } else {
                    // With no fade-in time, as LimboMgr passes, alpha falls linearly with the time
                    // left. For example, startAlpha 0.8 and fadeOutTime 1 give 0.6 after 0.25
                    // seconds, since currTime_ is then 0.75.
                    alpha = startAlpha_ * (currTime_ - fadeInTime_) / fadeOutTime_;
                }
                obj_.setAlpha(alpha);
            }
        }

        public bool doneUpdating() {
            return currTime_ <= 0;
        }

        public void free() {
            obj_.free();
        }
    } // class LimboFader

    internal class LimboFinisher : IUpdatedConditional {
        private IFinishableObject obj_;

        internal LimboFinisher(IFinishableObject obj) {
            obj_ = obj;
        }

        /// <summary>
        /// There is nothing to advance here; the wrapped object finishes on its own, and
        /// doneUpdating just polls it.
        /// </summary>
        public void update(float elapsedTime) {
        }

        public bool doneUpdating() {
            return obj_.isFinished();
        }

        public void free() {
            obj_.free();
        }
    } // class LimboFinisher

    /// <summary>
    /// Handles objects that will either update for the duration of their lifetime
    /// or are done updating.
    /// </summary>
    public class LimboMgr {
        List<IUpdatedConditional> limboObjs_ = new List<IUpdatedConditional>();

        public LimboMgr() {
        }

        public void update(float elapsedTime) {
            int size = limboObjs_.Count;
            // i advances only when the entry is kept. After a removal, whatever entry now sits at
            // index i is processed next and size drops by one, so the loop still ends at the
            // list's reduced count.
            for (int i = 0; i < size;) {
                IUpdatedConditional obj = limboObjs_[i];
                obj.update(elapsedTime);
                if (obj.doneUpdating()) {
                    obj.free();
                    ListUtil.RemoveAtWithLastSwap(limboObjs_, i);
                    size--;
                } else {
                    i++;
                }
            }
        }

        public void sendFinishableObj(IFinishableObject finishable) {
            // finish is called first. An object that finishes at once is freed right away and
            // never enters the list.
            finishable.finish();
            if (finishable.isFinished()) {
                finishable.free();
            } else {
                LimboFinisher finisher = new LimboFinisher(finishable);
                limboObjs_.Add(finisher);
            }
        }

        public void sendFadableObj(IFadableObject fadable) {
            sendFadableObj(fadable, 1f);
        }

        public void sendFadableObj(IFadableObject fadable, float fadeTime) {
            // A fade time of zero or less skips the fade and frees the object immediately.
            if (fadeTime <= 0) {
                fadable.free();
            } else {
                LimboFader fader = new LimboFader(fadable, 0, fadeTime);
                limboObjs_.Add(fader);
            }
        }

        public void sendFadableUpdatedObj(IUpdatedFadableObject fadable) {
            sendFadableUpdatedObj(fadable, 1f);
        }

        public void sendFadableUpdatedObj(IUpdatedFadableObject fadable, float fadeTime) {
            if (fadeTime <= 0) {
                fadable.free();
            } else {
                LimboUpdatedFader fader = new LimboUpdatedFader(fadable, 0, fadeTime);
                limboObjs_.Add(fader);
            }
        }

        public void sendUpdatedObj(IUpdatedConditional updatedObj) {
            limboObjs_.Add(updatedObj);
        }

        /// <summary>
        /// Unlike the fade senders, a non-positive delay still queues the object; it is freed on
        /// the next update.
        /// </summary>
        public void delayFree(IFreeable freeableObj, float delay) {
            LimboDelayedFree delayFreer = new LimboDelayedFree(freeableObj, delay);
            limboObjs_.Add(delayFreer);
        }

        public void free() {
            int size = limboObjs_.Count;
            for (int i = 0; i < size; ++i) {
                IUpdatedConditional obj = limboObjs_[i];
                obj.free();
            }
            limboObjs_.Clear();
        }
    } // class LimboMgr

    internal class LimboUpdatedFader : IUpdatedConditional {
        private IUpdatedFadableObject obj_;
        private float startAlpha_, fadeOutTime_, fadeInTime_, currTime_;

        internal LimboUpdatedFader(IUpdatedFadableObject obj, float fadeInTime, float fadeOutTime) {
            obj_ = obj;
            startAlpha_ = obj.getAlpha();
            fadeInTime_ = fadeInTime;
            fadeOutTime_ = fadeOutTime;
            currTime_ = fadeInTime + fadeOutTime;
            // Important now since we're decrementing lifetime by elapsedTime in update.
            if (fadeInTime > 0) {
                obj.setAlpha(0);
            }
        }

        public void update(float elapsedTime) {
            currTime_ -= elapsedTime;
            // The wrapped object is updated before its alpha is set each frame, and it is still
            // updated on the final frame, when its alpha drops to zero.
            obj_.update(elapsedTime);
            if (currTime_ <= 0) {
                obj_.setAlpha(0);
            } else {
                float alpha;
                if (currTime_ < fadeInTime_) {
                    alpha = startAlpha_ * (1 - (currTime_ / fadeInTime_));
                } else {
                    alpha = startAlpha_ * (currTime_ - fadeInTime_) / fadeOutTime_;
                }
                obj_.setAlpha(alpha);
            }
        }

        public bool doneUpdating() {
            return currTime_ <= 0;
        }

        public void free() {
            obj_.free();
        }
    } // class LimboUpdatedFader
} // namespace Limbo
