/*
 * Cycles through a set of same-sized Buttons, one per graphic, showing only the one at index_.
 * Each Button's click goes to onBtnClick, which hides the current button, advances index_ modulo
 * the count, shows the next and then calls the caller's onClick_. Because a hidden Button
 * unregisters its input, only the shown one receives clicks. Most IButton calls are forwarded to
 * every button so position, depth, input groups and alpha stay in step, while queries read the
 * current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Collision;
using Limbo;
using Math;
using Gfx;
using Scene;
using Util;

namespace Game {
    public class ButtonCycle : IButton, IFadableObject, IFreeable {
        private int index_ = 0;
        private List<Button> btns_ = new List<Button>();
        private Action onClick_;

        public ButtonCycle(AABBox btnDims, List<Graphic> graphics, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(btnDims, graphics, sceneType, zGroup, zIndex, inputGroups, onClick, 0) {
        }

        public ButtonCycle(AABBox btnDims, List<Graphic> graphics, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick, int startingIndex) {
            // Wraps the starting index: with three graphics, a start of 4 becomes 1. An empty list
            // makes the modulo throw DivideByZeroException.
            index_ = startingIndex % graphics.Count;
            onClick_ = onClick;

            foreach (Graphic gfx in graphics) {
                Button btn = new Button(btnDims, gfx, sceneType, zGroup, zIndex, inputGroups, onBtnClick);
                // Each button is hidden as it is built, so afterwards only the selected one shows.
                btn.setVisible(false);
                btns_.Add(btn);
            }

            btns_[index_].setVisible(true);
        }

        private void onBtnClick() {
            btns_[index_].setVisible(false);
            // Wraps back to 0 after the last button.
            index_ = (index_ + 1) % btns_.Count;
            btns_[index_].setVisible(true);
            onClick_();
        }

        public float width_ { get { return btns_[index_].width_; } }
        public float height_ { get { return btns_[index_].height_; } }

        /// <summary>
        /// Jumps straight to an index without firing onClick_, wrapping it like the constructor
        /// does.
        /// </summary>
        public void setBtnIndex(int index) {
            btns_[index_].setVisible(false);
            index_ = index % btns_.Count;
            btns_[index_].setVisible(true);
        }

        public void setActive(bool active) {
            foreach (Button btn in btns_) {
                btn.setActive(active);
            }
        }

        /// <summary>
        /// Showing reveals only the current button; hiding hides all of them.
        /// </summary>
        public void setVisible(bool visible) {
            if (visible) {
                btns_[index_].setVisible(true);
                return;
            }

            foreach (Button btn in btns_) {
                btn.setVisible(false);
            }
        }

        public bool isVisible() {
            return btns_[index_].isVisible();
        }

        public void setOnClick(Action onClick) {
            onClick_ = onClick;
        }

        public void move(Vector2 dist) {
            foreach (Button btn in btns_) {
                btn.move(dist);
            }
        }

        /// <summary>
        /// Each button centers its own bounds on pos; since all were built from btnDims, they land
        /// together.
        /// </summary>
        public void moveTo(Vector2 pos) {
            foreach (Button btn in btns_) {
                btn.moveTo(pos);
            }
        }

        public Vector2 getPosition() {
            return btns_[index_].getPosition();
        }

        public AABBox getBounds() {
            return btns_[index_].getBounds();
        }

        public void setZGroup(ZGroup zGroup) {
            foreach (Button btn in btns_) {
                btn.setZGroup(zGroup);
            }
        }

        public void setZIndex(int z) {
            foreach (Button btn in btns_) {
                btn.setZIndex(z);
            }
        }

        public void setInputGroups(uint inputGroups) {
            foreach (Button btn in btns_) {
                btn.setInputGroups(inputGroups);
            }
        }

        public void setAlpha(float alpha) {
            foreach (Button btn in btns_) {
                btn.setAlpha(alpha);
            }
        }

        public float getAlpha() {
            return btns_[index_].getAlpha();
        }

        public void free() {
            ListUtil.ClearAndFree(btns_);
        }
    }
}
