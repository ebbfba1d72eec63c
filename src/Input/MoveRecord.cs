/*
 * Holds one timestamped mouse position as a node of a circular doubly linked list, and converts it
 * to and from colon-separated text. The parameterless constructor links a node to itself, so a
 * list starts as a lone sentinel whose stamp stays -1. Appending is addBefore on that sentinel,
 * and a node leaves the list through free.
 */
using UnityEngine;

namespace Input {
    public class MoveRecord {
        internal MoveRecord prev_, next_;
        private const char DELIMITER = ':';

        public int stamp_ = -1;
        public int posX_ = 0;
        public int posY_ = 0;

        /// <summary>
        /// Stores int.MaxValue for both coordinates, the pair that isMoveOut checks for.
        /// </summary>
        public MoveRecord(int stamp) : this(int.MaxValue, int.MaxValue, stamp) {
        }

        public MoveRecord(int posX, int posY, int stamp) :
                this() {
            posX_ = posX;
            posY_ = posY;
            stamp_ = stamp;
        }

        internal MoveRecord() {
            next_ = this;
            prev_ = this;
        }

        internal void removeFromList() {
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }

        internal void addAfter(MoveRecord o) {
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }

        internal void addBefore(MoveRecord o) {
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }

        public bool isMoveOut() {
            return posX_ == int.MaxValue && posY_ == int.MaxValue;
        }

        public override string ToString() {
            return string.Empty
                + stamp_ + DELIMITER
                + posX_ + DELIMITER
                + posY_;
        }

        public void free() {
            removeFromList();
        }

        /// <summary>
        /// Reads the fields in the order ToString writes them: stamp, then x, then y. For example,
        /// "12:40:7" gives stamp 12 at (40, 7).
        /// </summary>
        public static MoveRecord FromString(string data) {
            string[] splitData = data.Split(DELIMITER);

            string d = splitData[0];
            int stamp = int.Parse(d);
            d = splitData[1];
            int posX = int.Parse(d);
            d = splitData[2];
            int posY = int.Parse(d);

            return new MoveRecord(posX, posY, stamp);
        }
    }
}
