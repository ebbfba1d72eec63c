/*
 * Gives UI ids numbers from a counter shared across instances, while Clone copies the existing
 * number instead of taking a new one.
 */
using System;

namespace Game  {
    public class UiId : ICloneable  {

        internal int      id_ = 0;

        static int        NextId_ = 0;

        // --------------------------------------------------------------------

        internal UiId()  {

            // Post-increment hands out 0 to the first instance, then 1, and so on.
            id_ = NextId_++;
        }

        // --------------------------------------------------------------------

        private UiId(int id)  {

            id_ = id;
        }

        // --------------------------------------------------------------------

        public object Clone()  {

            UiId uiId = new UiId( id_ );

            return uiId;
        }
    }
}
