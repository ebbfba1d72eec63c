/*
 * Holds two collidable objects, possibly of different types, in the fields f_ and s_ set by its
 * constructor.
 */
using Collision;

namespace Collision {
    internal class CollisionPair<FirstType, SecondType>
        where FirstType : CollidableObject<FirstType>
        where SecondType : CollidableObject<SecondType> {
        internal CollisionPair(FirstType f, SecondType s) {
            f_ = f;
            s_ = s;
        }

        internal FirstType f_;
        internal SecondType s_;
    }
}
