// File: InputMgr.cs
//Centralized place to receive the user's input.


using Loading;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;


namespace Input
{
   using InputActionListenerCollection = List<List<InputActionListener<Func<InputAction, InputState, bool>>>>;
      
   /// <summary>
   /// Singleton that turns raw input into action states. actionMap_ lists which InputKeys trigger
   /// each InputAction, each key is read from the source matching its type, and per-action
   /// listeners are called from update. Keys are mapped in the constructor, but the sources, the
   /// interaction system and the listener object only come from init. So init must run before
   /// update, any listener registration or any state query.
   /// </summary>
   public class InputMgr : LoadableDataObject
   {
      public static readonly InputMgr Instance = new InputMgr();

      /// <summary>
      /// Active input group read by callActionListeners and handed to every source and the
      /// interaction system through getConstRef in init; setInputActionListenerGroup writes its
      /// value_.
      /// </summary>
      Reference<InputGroup> activeGroup_ = new Reference<InputGroup>(InputGroup.DEFAULT);

      #region Input Logging
      private const char LOG_INPUT_DIVIDER      = '~';
      private const char LOG_INPUT_TYPE_DIVIDER = '.';
      #endregion
      #region Input Mapping
      /// <summary>
      /// One key list per InputAction, indexed by the action; the lists are filled first by
      /// mapDefaultKeys and then by SetInputActionKeys.
      /// </summary>
      List<List<InputKey>> actionMap_ = ListUtil.Create<List<InputKey>>(InputAction.SIZE.val_);
      InputActionListenerCollection actionListeners_ =
         ListUtil.Create<List<InputActionListener<Func<InputAction, InputState, bool>>>>(InputAction.SIZE.val_);

      GameObject listenerGameObj_;
      #endregion
      MouseInputSource mouseInput_;
      KeyboardInputSource keyboardInput_;
      ControllerInputSource controllerInput_;
      List<InputSource> inputSources_;

      InteractionSystem interactionSystem_;

      /// <summary>
      /// Frame counter shared with the sources and the interaction system; update increments it
      /// once per call, after the listeners have run.
      /// </summary>
      Reference<int> timeStamp_ = new Reference<int>(0);

      private InputMgr()
      {
         mapDefaultKeys();
      }

      /// <summary>
      /// Builds one loadable per InputAction whose name is neither null nor empty, keyed by that
      /// name and holding an InputKey list. FunctionUtil.BindLast fixes the action as the last
      /// argument of SetInputActionKeys, so a loaded list lands in that action's slot of
      /// actionMap_.
      /// </summary>
      public static List<Loadable> GetLoadables()
      {
         List<Loadable> returnList = new List<Loadable>();
         for (int index = 0; index < InputAction.SIZE; ++index)
         {
            InputAction action = InputAction.Typecast(index);
            if (action.name_ != string.Empty && action.name_ != null)
            {
               returnList.Add(LoadableList.CreateInstance<InputKey>(action.name_,
                  new List<InputKey>(),
                  FunctionUtil.BindLast<object, List<InputKey>, InputAction>(SetInputActionKeys, action)));
            }
         }
         return returnList;
      }

      static void SetInputActionKeys(object target, List<InputKey> keys, InputAction action)
      {
         // AddRange appends to the keys from mapDefaultKeys instead of replacing them and keeps
         // duplicates, so a loaded key that is also a default is stored twice, which the OR in
         // getActionState tolerates.
         Instance.actionMap_[action].AddRange(keys);
      }

      /// <summary>
      /// Defaults: 10 hover ticks for the interaction system, no record keeping, live input.
      /// </summary>
      public void init()
      {
         init(10, false, null);
      }

      public void init(int touchHoverTicks)
      {
         init(touchHoverTicks, false, null);
      }

      public void init(int touchHoverTicks, bool keepRecords)
      {
         init(touchHoverTicks, keepRecords, null);
      }

      /// <summary>
      /// A null data string means live input, and a listener GameObject is added only in game mode.
      /// A non-null string goes to importInputLog instead, with no listener object. Either way the
      /// three sources and the interaction system are then built, all sharing the same timestamp
      /// and active-group references.
      /// </summary>
      public void init(int touchHoverTicks, bool keepRecords, string data)
      {
         if (data == null)
         {
            //Add a listener object to listen for input events
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
               listenerGameObj_ = new GameObject("InputMgrListener", typeof(InputListener));
            }
         }
         else
         {
            //Load engine from log
            importInputLog(data);
         }

         keyboardInput_   = new KeyboardInputSource(timeStamp_.getConstRef(),
                                                    activeGroup_.getConstRef(), keepRecords);
         mouseInput_      = new MouseInputSource(timeStamp_.getConstRef(),
                                                    activeGroup_.getConstRef(), keepRecords);
         controllerInput_ = new ControllerInputSource(timeStamp_.getConstRef(), 
                                                    activeGroup_.getConstRef(), keepRecords);

         // Indexed by InputSourceType, so getActionState can reach a key's source through its
         // type_ alone.
         inputSources_ = ListUtil.Create((InputSource)null, new InputSource[2]);
         inputSources_[InputSourceType.KEYBOARD] = keyboardInput_;
         inputSources_[InputSourceType.MOUSE] = mouseInput_;
         inputSources_[InputSourceType.CONTROLLER] = controllerInput_;
         interactionSystem_ = new InteractionSystem(timeStamp_.getConstRef(), activeGroup_.getConstRef(),
                                                                touchHoverTicks);
      }

      public void replayData(string data, Action onDone)
      {
         
      }

      /// <summary>
      /// Several keys may map to one action, such as both Ctrl keys or both Enter keys, and one key
      /// may serve several actions, as ESCAPE drives both ESCAPE and BACK. Every action that gets a
      /// listener or is passed to getActionState needs at least one key here or from loading.
      /// </summary>
      void mapDefaultKeys()
      {
         actionMap_[InputAction.TILDE].Add(InputKey.TILDA);
         actionMap_[InputAction.TAB].Add(InputKey.TAB);
         actionMap_[InputAction.CTRL].Add(InputKey.CTRL_L);
         actionMap_[InputAction.CTRL].Add(InputKey.CTRL_R);
         actionMap_[InputAction.SHIFT].Add(InputKey.SHIFT_L);
         actionMap_[InputAction.SHIFT].Add(InputKey.SHIFT_R);
         actionMap_[InputAction.BACKSPACE].Add(InputKey.BACKSPACE);
         actionMap_[InputAction.DELETE].Add(InputKey.DELETE);
         actionMap_[InputAction.ENTER].Add(InputKey.RETURN);
         actionMap_[InputAction.ENTER].Add(InputKey.KEYPAD_ENTER);
         actionMap_[InputAction.SPACE].Add(InputKey.SPACEBAR);
         actionMap_[InputAction.ESCAPE].Add(InputKey.ESCAPE);
         actionMap_[InputAction.BACK].Add(InputKey.ESCAPE);

         actionMap_[InputAction.LEFT_MOUSE].Add(InputKey.LEFT_CLICK);
         actionMap_[InputAction.RIGHT_MOUSE].Add(InputKey.RIGHT_CLICK);
      }

      /// <summary>
      /// Per-frame updates
      /// </summary>
      public void update(float elapsedTime)
      {
         // All sources are brought up to date before callActionListeners reads their states. The
         // timestamp moves on only afterwards, so every listener in one update sees the same
         // timestamp.
         List<InputSource>.Enumerator enumerator = inputSources_.GetEnumerator();
         while (enumerator.MoveNext())
         {
            InputSource inputSource = enumerator.Current;
            inputSource.decayKeyStates();
            inputSource.update();
         }
         callActionListeners();
         ++timeStamp_.value_;
      }

      /// <summary>
      /// For each action with listeners, the state is computed once and compared exactly with each
      /// listener's trigger state, so a PRESSED listener is not called while the state is DOWN. A
      /// listener also needs a group bit in common with the active group's flag_: groups_ 0b0101
      /// with flag_ 0b0100 gives 4 and is called, while flag_ 0b0010 gives 0 and is skipped.
      /// </summary>
      void callActionListeners()
      {
         for (int index = 0; index < InputAction.SIZE; ++index)
         {
            List<InputActionListener<Func<InputAction, InputState, bool>>> listeners = actionListeners_[index];
            if (listeners.Count > 0)
            {
               InputAction currentAction = InputAction.Typecast(index);
               InputState currentState = getActionState(currentAction);
               //NOTE: listeners can be removed while iterating - start from the end
               int numActionListeners = listeners.Count;
               // Walking backward means that removing the listener at i, or any later one, during
               // its callback only shifts entries already visited.
               for(int i = (numActionListeners - 1); i >= 0; i--)
               {
                  InputActionListener<Func<InputAction, InputState, bool>> actionListener = listeners[i];
                  //NOTE: check action states and group
                  if(actionListener.state_ == currentState
                     && (actionListener.groups_ & activeGroup_.value_.flag_) > 0)
                  {
                     //NOTE: callback returning false will halt action callbacks
                     if(!actionListener.callback_(currentAction, currentState))
                     {
                        // Stops only the remaining listeners of this action; later actions are
                        // still processed in this pass.
                        break;
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Null maps to NO_GROUP, so activeGroup_ never holds null and callActionListeners can always
      /// read flag_.
      /// </summary>
      public void setInputActionListenerGroup(InputGroup inputGroup)
      {
         if (inputGroup == null)
         {
            activeGroup_.value_ = InputGroup.NO_GROUP;
         }
         else
         {
            activeGroup_.value_ = inputGroup;
         }
      }

      /// <summary>
      /// These forwarders hand registration straight to the keyboard or mouse source, which exists
      /// only after init.
      /// </summary>
      public void addKeyboardListener(InputState triggerState, uint inputGroups, Func<int, InputState, bool> callback)
      {
         keyboardInput_.addKeyboardInputListener(triggerState, inputGroups, callback);
      }

      public void removeKeyboardListener(InputState triggerState, uint inputGroups, Func<int, InputState, bool> callback)
      {
         keyboardInput_.removeKeyboardInputListener(triggerState, inputGroups, callback);
      }

      public void addMouseMoveListener(uint inputGroups, Func<Vector2, bool> callback)
      {
         mouseInput_.addMoveListener(inputGroups, callback);
      }

      public void removeMouseMoveListener(uint inputGroups, Func<Vector2, bool> callback)
      {
         mouseInput_.removeMoveListener(inputGroups, callback);
      }

      public void addMouseWheelListener(uint inputGroups, Func<Vector2, bool> callback)
      {
         mouseInput_.addWheelListener(inputGroups, callback);
      }

      public void removeMouseWheelListener(uint inputGroups, Func<Vector2, bool> callback)
      {
         mouseInput_.removeWheelListener(inputGroups, callback);
      }

      /// <summary>
      /// Adds a listener that is called every input update if the input action equals the specified state. 
      /// Always called before the keyboard listeners.
      /// The most recently added action listeners to a given action are called before others.
      /// </summary>
      /// <param name="action"></param>
      /// <param name="triggerState"></param>
      /// <param name="callback"></param>
      public void addInputActionListener(InputAction action, InputState triggerState, uint inputGroups,
         Func<InputAction, InputState, bool> callback)
      {
         // There is no duplicate check: adding the same callback twice creates two entries, and
         // both are called.
         InputActionListener<Func<InputAction, InputState, bool>> listener = 
            new InputActionListener<Func<InputAction, InputState, bool>>(triggerState, callback, inputGroups);
         //NOTE: listeners are called from the end, so that newer ones are always called first
         List<InputActionListener<Func<InputAction, InputState, bool>>> listeners = actionListeners_[action];
         listeners.Add(listener);
      }

      /// <summary>
      /// Every listener with this callback and trigger state loses the given group bits and is
      /// removed once none remain: groups_ 0b0110 minus 0b0010 leaves 0b0100, and removing 0b0100
      /// next drops it. Func's == compares target and method, so a new delegate for the same method
      /// and target also matches.
      /// </summary>
      public void removeInputActionListener(InputAction action, InputState triggerState, 
         uint inputGroups, Func<InputAction, InputState, bool> callback)
      {
         List<InputActionListener<Func<InputAction, InputState, bool>>> listeners = actionListeners_[action];
         int numListeners = listeners.Count;
         uint newGroups;
         for (int i = 0; i < numListeners; i++)
         {
            InputActionListener<Func<InputAction, InputState, bool>> listener = listeners[i];
            if (listener.callback_ == callback && listener.state_ == triggerState)
            {
               newGroups = listener.groups_ & ~inputGroups;
               if (newGroups == 0)
               {
                  listeners.RemoveAt(i);
                  numListeners--;
                  // After RemoveAt the next listener has moved into slot i, so i is stepped back
                  // to examine it.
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
      /// Adds an object as an interactive object to listen for mouse hovering and clicks.
      /// Each interactive object stores action callbacks for hover, mouse down, mouse up, and click
      /// </summary>
      /// <param name="obj"></param>
      public void addInteractiveObject(InteractiveObject obj)
      {
         interactionSystem_.addInteractiveObject(obj);
      }

      public void removeInteractiveObject(InteractiveObject obj)
      {
         interactionSystem_.removeInteractiveObject(obj);
      }

      /// <summary>
      /// The mouse queries read the mouse source directly and bypass actionMap_, so remapping
      /// LEFT_MOUSE or RIGHT_MOUSE does not change them.
      /// </summary>
      public Vector2 getMousePosition()
      {
         return mouseInput_.getMousePosition();
      }

      public InputState getLeftMouseState()
      {
         return mouseInput_.getKeyState(InputKey.LEFT_CLICK.keyValue_);
      }

      public InputState getRightMouseState()
      {
         return mouseInput_.getKeyState(InputKey.RIGHT_CLICK.keyValue_);
      }

      /// <summary>
      /// Reads every key mapped to the action from that key's source and combines their val_ values
      /// with bitwise OR; Typecast then turns the result back into an InputState, so with one key
      /// the action has exactly that key's state. keys[0] is read before the loop, so the action's
      /// list must not be empty.
      /// </summary>
      public InputState getActionState(InputAction action)
      {
         List<InputKey> keys = actionMap_[action];
         InputKey inputKey = keys[0];
         int actionState = inputSources_[inputKey.type_].getKeyState(inputKey.keyValue_).val_;
         int numKeys = keys.Count;
         for (int i = 1; i < numKeys; i++)
         {
            inputKey = keys[i];
            actionState |= inputSources_[inputKey.type_].getKeyState(inputKey.keyValue_).val_;
         }
         InputState state = InputState.Typecast(actionState);
         return state;
      }

      public string exportInputLog()
      {
         String returnString = string.Empty;
         return returnString;
      }

      private void importInputLog(string data)
      {
      }

      /// <summary>
      /// Object used for receiving Unity style input events and forwarding them
      /// to the appropriate input handler
      /// </summary>
      private class InputListener : MonoBehaviour
      {
         public InputListener()
         {
         }

         /// <summary>
         /// Runs for each Unity GUI event. Key events become onKeyUp for KeyUp and onKeyDown
         /// otherwise, with the KeyCode as an int. Mouse events are forwarded only for MouseUp and
         /// MouseDown, passing the button index, so drags and moves go nowhere here. Scroll events
         /// pass their delta to onMouseWheel. The sources are reached through InputMgr.Instance, so
         /// init must have created them.
         /// </summary>
         public void OnGUI()
         {
            Event current = Event.current;
            if (current.isKey)
            {
               if (Event.current.type == EventType.KeyUp)
               {
                  InputMgr.Instance.keyboardInput_.onKeyUp((int)current.keyCode);
               }
               else
               {
                  InputMgr.Instance.keyboardInput_.onKeyDown((int)current.keyCode);
               }
            }
            else if (current.isMouse)
            {
               if (Event.current.type == EventType.MouseUp)
               {
                  InputMgr.Instance.mouseInput_.onKeyUp(current.button);
               }
               else if(Event.current.type == EventType.MouseDown)
               {
                  InputMgr.Instance.mouseInput_.onKeyDown(current.button);
               }
            }
            else if (current.type == EventType.ScrollWheel)
            {
               InputMgr.Instance.mouseInput_.onMouseWheel(current.delta);
            }
         }
      }
   }
}
