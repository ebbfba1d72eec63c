/*
 * Holds one timestamped scroll delta as a node of a circular doubly linked list, with the same
 * sentinel and linking scheme as the mouse movement records. It converts to and from text with the
 * stamp before a colon.
 */
using System;
using UnityEngine;

namespace Input {
    public class WheelRecord {
        internal WheelRecord prev_, next_;
        private const char DELIMITER = ':';

        public int stamp_ = -1;
        public Vector2 ratio_;

        public WheelRecord(Vector2 wheelRatio, int stamp) : this() {
            ratio_ = wheelRatio;
            stamp_ = stamp;
        }

        internal WheelRecord() {
            next_ = this;
            prev_ = this;
        }

        /// <summary>
        /// Resetting both links to the node itself after unlinking leaves it a valid one-node list,
        /// so it can be relinked later.
        /// </summary>
        internal void removeFromList() {
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }

        internal void addAfter(WheelRecord o) {
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }

        internal void addBefore(WheelRecord o) {
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }

        public void free() {
            removeFromList();
        }

        public override string ToString() {
            return string.Empty
                + stamp_ + DELIMITER
                + Math.Vector2Util.ToString(ratio_);
        }

        /// <summary>
        /// Only the first two colon-separated pieces are read: the stamp, then the text handed to
        /// Vector2Util.Parse.
        /// </summary>
        public static WheelRecord FromString(string data) {
            string[] splitData = data.Split(DELIMITER);

            string d = splitData[0];
            int stamp = int.Parse(d);
            d = splitData[1];
            Vector2 ratio = Math.Vector2Util.Parse(d);

            return new WheelRecord(ratio, stamp);
        }
    }
}
