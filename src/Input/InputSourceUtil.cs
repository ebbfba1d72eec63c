/*
 * Helpers that input sources share: one removes or narrows group-tagged listeners, the other moves
 * one-frame key states to their steady states.
 */
using System.Collections.Generic;
using Util;

namespace Input
{
   public static class InputSourceUtil
   {
      /// <summary>
      /// Same group-narrowing removal as InputMgr.removeInputActionListener, for any callback type.
      /// Because CallbackType is only constrained to class, == here compares references, so the
      /// caller must pass the exact delegate instance that was added.
      /// </summary>
      public static void RemoveInputListener<CallbackType>(List<InputActionListener<CallbackType>> listeners, 
         InputState triggerState, uint inputGroups, CallbackType callback) where CallbackType : class
      {
         uint newGroups;
         int numListeners = listeners.Count;
         for (int i = 0; i < numListeners; i++)
         {
            InputActionListener<CallbackType> listener = listeners[i];
            if (listener.callback_ == callback && listener.state_ == triggerState)
            {
               newGroups = listener.groups_ & ~inputGroups;
               if(newGroups == 0)
               {
                  listeners.RemoveAt(i);
                  numListeners--;
                  i--;
                  continue;
               }
               else
               {
                  listener.groups_ = newGroups;
               }
            }
         }
      }

      /// <summary>
      /// Pops each index waiting for cleanup once: PRESSED becomes DOWN and RELEASED becomes UP,
      /// while UP and DOWN stay. The count is fixed before the loop, so a repeated index simply
      /// finds an already settled state.
      /// </summary>
      public static void DecayKeyStates(List<InputState> keyStates, List<int> awaitingCleanup)
      {
         int numCleanup = awaitingCleanup.Count;
         for (int i = 0; i < numCleanup; i++)
         {
            int cleanup = ListUtil.Pop(awaitingCleanup);
            InputState state = keyStates[cleanup];
            if (state == InputState.PRESSED)
            {
               keyStates[cleanup] = InputState.DOWN;
            }
            else if (state == InputState.RELEASED)
            {
               keyStates[cleanup] = InputState.UP;
            }
         }
      }
   } 
}
