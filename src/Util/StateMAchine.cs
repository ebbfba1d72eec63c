using System.Collections.Generic;
using System.Linq;

namespace Util
{
    /// <summary>
    /// Generic class for simple finite state machines.<br/>
    /// Supports "containment hierarchies" where a state has a parent state (via push/pop).<br/>
    /// Saving the state changes is up to the user.<br/>
    /// That's easy - just boot to the initial state,
    /// execute the saved sequence of transitions, then clear flags on any side-effects
    /// (e.g. reset to init state then clear "Menu onboarding complete" flags).
    /// </summary>
    public class StateMachine<T> where T : State
    {
        /// <summary>
        /// Get the current "most-derived" state.
        /// </summary>
        public T getState() { return top_; }

        /// <summary>
        /// Overridable function to be called after each time the state changes.
        /// </summary>
        protected virtual void onChange() { }

        /// <summary>
        /// Sets the current state.<br/>
        /// This unwinds the entire stack first.
        /// </summary>
        public void setState(T state)
        {
            // unwind the stack
            while (states_.Count > 0)
            {
                // Each stacked state gets its exit hook as it is unwound, before the new state is
                // entered.
                states_.Pop().callExit();
            }

            // set the state
            states_.Add(state);
            // top_ is assigned before the enter hook so getState() returns the new state while it
            // is entering.
            top_ = state;
            state.callEnter();

            // notify that we've changed
            onChange();
        }

        /// <summary>
        /// Push the current state and sub-in a new one.
        /// </summary>
        public void pushState(T state)
        {
            // pause
            if (states_.Count > 0)
            {
                // Pause only when something is current; pushing onto an empty machine enters the
                // state like setState but does not fire any exit hooks.
                top_.callPause();
            }

            // do the replacement
            states_.Add(state);
            top_ = state;
            top_.callEnter();

            // notify that we've changed
            onChange();
        }

        /// <summary>
        /// Pop one off the stack and resume the one beneath.<br/>
        /// Clears the current state if the stack is empty.
        /// </summary>
        public void popState()
        {
            // pop current
            if (states_.Count > 0)
            {
                states_.Pop().callExit();
            }

            // resume parent
            if (states_.Count > 0)
            {
                // The parent gets its resume hook, not a second enter, because it was only paused
                // by the push.
                top_ = states_.Last();
                top_.callResume();
            }
            else
            {
                // After the last state is popped, getState() returns null. Popping an empty
                // machine still calls onChange.
                top_ = null;
            }

            // notify that we've changed
            onChange();
        }

        /// <summary>
        /// top_ must always match the last entry of states_; subclasses that edit states_ directly
        /// have to keep them in step.
        /// </summary>
        T top_;
        protected readonly List<T> states_ = new List<T>();
    }
}
