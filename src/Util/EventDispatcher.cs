/*
 * Keeps a list of listeners called with a value and a flag. dispatch passes (eventValue, true) to
 * each listener registered at that moment. free passes (default(T), false) to each listener, then
 * empties the list.
 */
using System.Collections.Generic;
using System;

namespace Util
{
    /**
     * C# 의 타입 명세를 이용한 event dispatcher 구현체.
     */
    public class EventDispatcher<T> : IEventDispatcher<T>, IFreeable
    {

        #region Field

        private List<Action<T, bool>> listeners_ = new List<Action<T, bool>>();

        #endregion Field

        #region Construction

        public EventDispatcher()
        {

        }

        #endregion Construction

        #region Method

        /**
         * IEventDispatcher 의 구현체.
         * @parm listener
         */
        public void addEventListener(Action<T, bool> listener)
        {
            // Duplicates are kept, so a listener added twice runs twice per dispatch, and one
            // Remove drops only one of the copies.
            this.listeners_.Add(listener);
        }

        /**
        * IEventDispatcher 의 구현체.
        * @parm listener
        */
        public void removeEventListener(Action<T, bool> listener)
        {
            this.listeners_.Remove(listener);
        }

        /**
        * IEventDispatcher 의 구현체.
        * @parm listener
        */
        public void dispatch(T eventValue)
        {
            // Iterates over a copy so listeners can add or remove listeners during the call; those
            // changes apply from the next dispatch.
            foreach(Action<T, bool> listener in new List<Action<T, bool>>(this.listeners_))
            {
                listener(eventValue, true);
            }
        }

        public void free()
        {
            foreach (Action<T, bool> listener in new List<Action<T, bool>>(this.listeners_))
            {
                listener(default(T), false);
            }
            this.listeners_.Clear();
        }

        #endregion Method
    }
}
