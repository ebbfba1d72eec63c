using UnityEngine;
using Util;
using System.Collections.Generic;
using Glitch;
using System;

namespace Input {

    /// <summary>
    /// Records each mouse event with the current frame stamp on an append-only ring, then on
    /// update() consumes only the records whose stamp equals the current stamp, turning them into
    /// key states and listener calls.
    /// </summary>
    public class MouseInputSource : InputSource {
        internal static readonly int LEFT_CLICK_CODE = 0;
        internal static readonly int RIGHT_CLICK_CODE = 1;

        // ------------------------------------------------------------------------------

        private Vector2 mouseWheelDelta_ = Math.Vector2Util.ZERO;
        private Vector2 mousePos_ = Math.Vector2Util.ZERO;
        private bool replaying_;
        private bool keepRecords_;

        /// <summary>
        /// Shared stamp read on every record and compared in the consume loops; a record whose
        /// stamp differs from this value stops consumption, so the owner must advance it between
        /// frames, not mid-frame.
        /// </summary>
        private ConstReference<int> timeStamp_;
        private ConstReference<InputGroup> activeGroup_;

        private List<InputState> keyStates_;
        private List<int> awaitingCleanup_;

        // ------------------------------------------------------------------------------
        /// <summary>
        /// Used for resizing.
        /// </summary>
        private float initialScale_ = 1;
        /// <summary>
        /// Determines the surface area.
        /// </summary>
        private Vector2 screenDims_ = Math.Vector2Util.ZERO;
        /// <summary>
        /// The surface has been resized if the current dimensions don't match these dimensions.
        /// </summary>
        private Math.AABBox defaultDims_ = Math.AABBox.ZERO;

        // ------------------------------------------------------------------------------

        /// <summary>
        /// This list is written to whenever the key's state (up/down) has changed. This happens
        /// OFTEN throughout the game, but by making this a linked list with a dummy head and tail,
        /// appending and removing items will be very efficient.
        /// </summary>
        /// KeyRecord is a dummy head with an invalid movement.
        private KeyRecord keyRecords_;
        /// <summary>
        /// Marks the last consumed record. With keepRecords it advances past consumed records so
        /// they stay on the list; otherwise it stays on the dummy head and consumed records are
        /// unlinked.
        /// </summary>
        private KeyRecord keyRecordsIt_;
        /// <summary>
        /// This list is written to whenever the mouse is moved. Movements are fast, so linked list to
        /// amortize note the memory thrashing. It may occur that two movements are recorded but never
        /// processed, so this avoids cache-misses and memory thrashing overall.
        /// </summary>
        /// MoveRecord is a dummy head with an invalid movement.
        private MoveRecord moveRecords_;
        private MoveRecord moveRecordsIt_;
        /// <summary>
        /// This list is written to whenever the mouse is scrolled. Movements are fast, so linked list to
        /// amortize note the memory thrashing. It may occur that two movements are recorded but never
        /// processed, so this avoids cache-misses and memory thrashing overall.
        /// </summary>
        /// WheelRecord is a dummy head with an invalid movement.
        private WheelRecord wheelRecords_;
        private WheelRecord wheelRecordsIt_;

        private List<InputActionListener<System.Func<Vector2, bool>>> wheelListeners_
                = new List<InputActionListener<System.Func<Vector2, bool>>>();
        private List<InputActionListener<System.Func<Vector2, bool>>> moveListeners_
                = new List<InputActionListener<System.Func<Vector2, bool>>>();

        public MouseInputSource(ConstReference<int> timeStamp, ConstReference<InputGroup> activeGroup,
                bool keepRecords) {
            replaying_ = false;
            keepRecords_ = keepRecords;

            timeStamp_ = timeStamp;
            activeGroup_ = activeGroup;

            // One slot per button code, so only codes 0 and 1 are accepted by onKeyUp/onKeyDown.
            keyStates_ = ListUtil.Create<InputState>(2, InputState.UP);
            awaitingCleanup_ = new List<int>();

            keyRecords_ = new KeyRecord();
            keyRecordsIt_ = keyRecords_;

            moveRecords_ = new MoveRecord();
            moveRecordsIt_ = moveRecords_;

            wheelRecords_ = new WheelRecord();
            wheelRecordsIt_ = wheelRecords_;

            // Must run after the record heads exist and after defaultDims_ is known, since the
            // mapping divides by the default width and height.
            initScreenDims(EngineConstants.Instance.DEFAULT_SCREEN_DIMS);
        }

        private void initScreenDims(Math.AABBox defaultWindowDims) {
            defaultDims_ = defaultWindowDims;
            screenDims_ = new Vector2(Screen.width, Screen.height);

            // Established from the ratio between both the default screen dimensions and this device's. Based on this
            // scale we can correctly scale the screen when we rescale.
            float scaleX = Screen.width / defaultDims_.width_;
            float scaleY = Screen.height / defaultDims_.height_;
            // Using the smaller ratio keeps the whole default area visible. Example: default
            // 800x600 on a 1600x900 screen gives 2 and 1.5, so the scale is 1.5.
            initialScale_ = Mathf.Min(scaleX, scaleY);

            mapPositionToDefaultDims(UnityEngine.Input.mousePosition);
        }

        // ------------------------------------------------------------------------------

        internal void onKeyUp(int keyCode) {
            // Out-of-range codes are dropped here because keyStates_ is indexed by the code
            // without a check. Negative codes are not rejected.
            if (keyCode >= keyStates_.Count) {
                return;
            }

            KeyRecord state = new KeyRecord(keyCode, InputState.UP, timeStamp_);
            keyRecords_.addBefore(state);
        }

        internal void onKeyDown(int keyCode) {
            if (keyCode >= keyStates_.Count) {
                return;
            }

            KeyRecord state = new KeyRecord(keyCode, InputState.DOWN, timeStamp_);
            keyRecords_.addBefore(state);
        }

        /// <summary>
        /// No range check; a code of 2 or more throws.
        /// </summary>
        public InputState getKeyState(int keyCode) {
            return keyStates_[keyCode];
        }

        public Vector2 getMousePosition() {
            return mousePos_;
        }

        public void decayKeyStates() {
            InputSourceUtil.DecayKeyStates(keyStates_, awaitingCleanup_);
        }

        public void update() {
            // Moves are queued first so that a change seen this frame is stamped and consumed in
            // the same update.
            queueMouseMove();

            updateKeyStates();

            callMoveListeners();
            callWheelListeners();
        }

        // ------------------------------------------------------------------------------

        public void addWheelListener(uint inputGroups, System.Func<Vector2, bool> callback){
            InputActionListener<System.Func<Vector2, bool>> item = new InputActionListener<System.Func<Vector2, bool>>(null, callback, inputGroups);
            wheelListeners_.Add(item);
        }

        public void removeWheelListener(uint inputGroups, System.Func<Vector2, bool> callback){
            InputSourceUtil.RemoveInputListener<System.Func<Vector2, bool>>(wheelListeners_, null, inputGroups, callback);
        }

        public void addMoveListener(uint inputGroups, System.Func<Vector2, bool> callback){
            InputActionListener<System.Func<Vector2, bool>> item = new InputActionListener<System.Func<Vector2, bool>>(null, callback, inputGroups);
            moveListeners_.Add(item);
        }

        public void removeMoveListener(uint inputGroups, System.Func<Vector2, bool> callback){
            InputSourceUtil.RemoveInputListener<System.Func<Vector2, bool>>(moveListeners_, null, inputGroups, callback);
        }

        // - INTERNALS -----------------------------------------------------------------

        private void queueMouseMove() {
            Vector2 newPos = mapPositionToDefaultDims(UnityEngine.Input.mousePosition);
            newPos.x = Mathf.FloorToInt(newPos.x);
            newPos.y = Mathf.FloorToInt(newPos.y);
            if (newPos != mousePos_) {
                mousePos_ = newPos;
                onMouseMove(mousePos_);
            }
        }

        private void updateKeyStates() {
            // Stops at the first record with a different stamp; the dummy head keeps stamp -1,
            // which ends the loop once the ring wraps around.
            while (keyRecordsIt_.next_.stamp_ == timeStamp_) {
                KeyRecord iter = keyRecordsIt_.next_;
                InputState lastState = keyStates_[iter.key_];

                if (iter.state_ == InputState.UP) {
                    // A key that goes up while down becomes RELEASED for one frame and is queued
                    // so decayKeyStates can settle it later. An up event on a key already up stays
                    // UP and is not queued.
                    if (lastState == InputState.DOWN || lastState == InputState.PRESSED) {
                        keyStates_[iter.key_] = InputState.RELEASED;
                        // Only cleanup if it changed, otherwise we might erase PRESSED vs RELEASED.
                        awaitingCleanup_.Add(iter.key_);
                    } else {
                        keyStates_[iter.key_] = InputState.UP;
                    }
                } else {
                    // The down edge becomes PRESSED for one frame; a repeated down event on a held
                    // key stays DOWN.
                    if (lastState == InputState.UP || lastState == InputState.RELEASED) {
                        keyStates_[iter.key_] = InputState.PRESSED;
                        // Only cleanup if it changed, otherwise we might erase PRESSED vs RELEASED.
                        awaitingCleanup_.Add(iter.key_);
                    } else {
                        keyStates_[iter.key_] = InputState.DOWN;
                    }
                }

                if (keepRecords_) {
                    keyRecordsIt_ = iter;
                } else {
                    iter.free();
                }
            }
        }

        /// <summary>
        /// Maps a screen position into default-dimension coordinates with a top-left origin,
        /// removing the letterbox margin before dividing by the scale. Example: default 800x600 on
        /// 1600x900 gives scale 1.5 and margins (200, 0). A cursor at (1000, 450) becomes (800,
        /// 300) after subtracting the margins, then (533.3, 300) after dividing by the scale.
        /// </summary>
        private Vector2 mapPositionToDefaultDims(Vector2 mousePos) {
            // We need to add in any offset that happens because of our resizing.
            // Order of operations is KEY!

            // Since we'd like to allow for vertical/horizontal resizing, we dynamically update our scaling height here.
            float scaleX = Screen.width / defaultDims_.width_;
            float scaleY = Screen.height / defaultDims_.height_;
            // This recomputes the scale on every call so that window resizes are picked up.
            initialScale_ = Mathf.Min(scaleX, scaleY);

            float scaler = initialScale_;
            Vector2 offsetToHeight = Math.Vector2Util.ZERO;

            // Used as an offset. Rescaling moves the position based on how much we had to "grow" the screen by.
            // This allows us to determine that offset without relying on the height/width ratios (which is what
            // causes the discrepancies in the first place). We can then add this offset to the position of mouse
            // cursor in post.
            offsetToHeight.y = Screen.height - (scaler * defaultDims_.height_);
            offsetToHeight.x = Screen.width - (scaler * defaultDims_.width_);
            // The spare space is split evenly, so each side gets half of it.
            offsetToHeight *= 0.5f;
            // Flip the height.
            mousePos.y = Screen.height - mousePos.y;

            // Remove the offsets (because we only need to find adjust for the rescaling).
            mousePos -= offsetToHeight;

            // Rescale the position to the default dimensions.
            mousePos /= scaler;

            return mousePos;
        }

        private void onMouseMove(Vector2 position) {
            if (replaying_) {
                return;
            }

            // Positions are truncated to whole pixels. int.MaxValue in both fields is reserved as
            // the move-out marker, so real positions must never hit it.
            MoveRecord moveRecord = new MoveRecord(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), timeStamp_);
            moveRecords_.addBefore(moveRecord);
        }

        internal void onMouseWheel(Vector2 delta) {
            if (replaying_) {
                return;
            }

            WheelRecord wheelRecord = new WheelRecord(delta, timeStamp_);
            wheelRecords_.addBefore(wheelRecord);
        }

        private void callMoveListeners() {
            while (moveRecordsIt_.next_.stamp_ == timeStamp_) {
                MoveRecord iter = moveRecordsIt_.next_;
                // A move-out record leaves mousePos_ at its last value, yet listeners are still
                // called with that value.
                if (iter.isMoveOut()) {
                    // We don't want the mouse to jump when it leaves the game frame!
                } else {
                    mousePos_.x = iter.posX_;
                    mousePos_.y = iter.posY_;
                }

                if (keepRecords_) {
                    moveRecordsIt_ = iter;
                } else {
                    iter.free();
                }

                // The reason we do this copy is to handle when a listener removes another listener as a
                // result of them being un-needed in the future. If the original list is modified, then
                // the program will crash because .Count shrinks during the for-loop. At the end of the
                // day, new listeners won't actually get activated as they are added, which is by-design.
                List<InputActionListener<System.Func<Vector2, bool>>> moveListeners =
                    new List<InputActionListener<System.Func<Vector2, bool>>>(moveListeners_);
                int numListeners = moveListeners.Count;
                // Listeners are walked from newest to oldest. A listener in the active group that
                // returns false stops the rest, so a later registration can consume an event
                // before earlier ones.
                for (int i = numListeners - 1; i >= 0; --i) {
                    InputActionListener<System.Func<Vector2, bool>> l = moveListeners[i];
                    if (((l.groups_ & activeGroup_.value_.flag_) > 0) && !l.callback_(mousePos_)) {
                        break;
                    }
                }
            }
        }

        private void callWheelListeners() {
            while (wheelRecordsIt_.next_.stamp_ == timeStamp_) {
                WheelRecord iter = wheelRecordsIt_.next_;

                // Only the last wheel record of the frame is kept as the delta; listeners,
                // however, run once per record.
                mouseWheelDelta_ = iter.ratio_;

                if (keepRecords_) {
                    wheelRecordsIt_ = iter;
                } else {
                    iter.free();
                }

                // Zero deltas skip the listeners, yet the record is still consumed.
                if (mouseWheelDelta_ != Math.Vector2Util.ZERO) {
                    // The reason we do this copy is to handle when a listener removes another listener as a
                    // result of them being un-needed in the future. If the original list is modified, then
                    // the program will crash because .Count shrinks during the for-loop. At the end of the
                    // day, new listeners won't actually get activated as they are added, which is by-design.
                    List<InputActionListener<System.Func<Vector2, bool>>> wheelListeners =
                        new List<InputActionListener<System.Func<Vector2, bool>>>(wheelListeners_);
                    int numListeners = wheelListeners.Count;
                    for (int i = numListeners - 1; i >= 0; --i) {
                        InputActionListener<System.Func<Vector2, bool>> l = wheelListeners[i];
                        if (((l.groups_ & activeGroup_.value_.flag_) > 0) &&
                                !l.callback_(mouseWheelDelta_)) {
                            break;
                        }
                    }
                }
            }
        }

        public string exportLog() {
            return "";
        }

        public void importLog(string log) {
        }
    }
}
