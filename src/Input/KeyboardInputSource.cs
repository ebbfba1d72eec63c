/*
 * Buffers keyboard events as stamped records in a circular linked list and applies them one tick
 * at a time. onKeyDown and onKeyUp append a record stamped with the current tick. update then
 * consumes, in arrival order, the records that carry the current tick. For each one it notifies
 * matching listeners and steps that key's state, listing keys that entered PRESSED or RELEASED for
 * decayKeyStates. With keepRecords_ set, consumed records stay linked behind an iterator;
 * otherwise they are unlinked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Input {

  /// <summary>
  /// A node in a circular doubly linked list. One built with the parameterless constructor links to
  /// itself and acts as the sentinel.
  /// </summary>
  public class KeyRecord : IFreeable {

    private const char DELIMITER = ':';

    internal KeyRecord prev_;
    internal KeyRecord next_;
    public int key_;
    public InputState state_;

    public KeyRecord(int key, InputState state, int stamp) : this() {
      key_ = key;
      state_ = state;
      stamp_ = stamp;
    }

    /// <summary>
    /// The sentinel keeps -1, so update's scan stops when it reaches the sentinel unless the
    /// current tick is also -1.
    /// </summary>
    public int stamp_ = -1;

    internal KeyRecord() {
      next_ = this;
      prev_ = this;
    }

    /// <summary>
    /// Leaves the node self-linked, so calling it again changes nothing.
    /// </summary>
    internal void removeFromList() {
      prev_.next_ = next_;
      next_.prev_ = prev_;
      prev_ = this;
      next_ = this;
    }

    internal void addAfter(KeyRecord o) {
      o.next_ = next_;
      o.prev_ = this;
      next_.prev_ = o;
      next_ = o;
    }

    /// <summary>
    /// Called on the sentinel, this appends at the tail of the list.
    /// </summary>
    internal void addBefore(KeyRecord o) {
      o.next_ = this;
      o.prev_ = prev_;
      prev_.next_ = o;
      prev_ = o;
    }

    public void free() {
      removeFromList();
    }

    /// <summary>
    /// The format is stamp:key:state. For example, stamp 12, key 97 and DOWN give 12:97:d; every
    /// state other than UP is written as d.
    /// </summary>
    public override string ToString() {
      var str = string.Empty;
      str += stamp_;
      str += DELIMITER;
      str += key_;
      str += DELIMITER;
      str += state_ == InputState.UP ? 'u' : 'd';
      return str;
    }

    /// <summary>
    /// The inverse of ToString. Any third field other than u reads as DOWN, and int.Parse throws on
    /// non-numeric fields.
    /// </summary>
    public static KeyRecord FromString(string data) {
      var split = data.Split(DELIMITER);
      var str = split[0];
      int stamp = int.Parse(str);
      str = split[1];
      int key = int.Parse(str);
      str = split[2];
      var state = (str == "u") ? InputState.UP : InputState.DOWN;
      return new KeyRecord(key, state, stamp);
    }

  } // class KeyRecord

  public class KeyboardInputSource : InputSource {

    /// <summary>
    /// The largest KeyCode value; key codes at or above it are ignored when queued.
    /// </summary>
    private static readonly int KEY_STATE_COUNT = FindKeyCodeArrLength();

    private bool replaying_;
    private bool keepRecords_;
    private ConstReference<int> timeStamp_;
    private ConstReference<InputGroup> activeGroup_;
    private List<InputState> keyStates_;
    /// <summary>
    /// Keys that update moved into PRESSED or RELEASED.
    /// </summary>
    private List<int> awaitingCleanup_;
    private List<InputActionListener<Func<int, InputState, bool>>> keyboardListeners_;
    private KeyRecord keyRecords_;
    /// <summary>
    /// The last consumed record when records are kept, otherwise the sentinel; update reads from
    /// its successor.
    /// </summary>
    private KeyRecord keyRecordsIt_;

    public KeyboardInputSource( ConstReference<int> timeStamp
                              , ConstReference<InputGroup> activeGroup
                              , bool keepRecords
                              ) {
      replaying_ = false;
      this.keepRecords_ = keepRecords;
      this.timeStamp_ = timeStamp;
      this.activeGroup_ = activeGroup;
      this.keyStates_ =
        ListUtil.Create(KEY_STATE_COUNT, InputState.UP);
      this.awaitingCleanup_ = new List<int>();
      this.keyboardListeners_ =
        new List<InputActionListener<Func<int, InputState, bool>>>();

      keyRecords_ = new KeyRecord();
      keyRecordsIt_ = keyRecords_;
    }

    private static int FindKeyCodeArrLength() {
      // highest value among all KeyCode members
      var names = Enum.GetNames(typeof(KeyCode));
      int nameCount = names.Length;
      int maxKeyCode = 0;
      for (int i = 0; i < nameCount; ++i) {
        var keyCode = (int)(KeyCode)Enum.Parse(typeof(KeyCode), names[i]);
        if (keyCode > maxKeyCode) {
          maxKeyCode = keyCode;
        }
      }
      return maxKeyCode;
    }

    /// <summary>
    /// Only queues the event; keyStates_ and listeners see it when update runs for the same tick.
    /// </summary>
    internal void onKeyUp(int keyCode) {
      if (keyCode >= KEY_STATE_COUNT) {
        return;
      }

      var record = new KeyRecord(keyCode, InputState.UP, (int)timeStamp_);
      keyRecords_.addBefore(record);
    }

    internal void onKeyDown(int keyCode) {
      if (keyCode >= KEY_STATE_COUNT) {
        return;
      }

      var record = new KeyRecord(keyCode, InputState.DOWN, (int)timeStamp_);
      keyRecords_.addBefore(record);
    }

    /// <summary>
    /// Has no bounds check, so keyCode must be below KEY_STATE_COUNT.
    /// </summary>
    public InputState getKeyState(int keyCode) {
      return keyStates_[keyCode];
    }

    /// <summary>
    /// PRESSED and RELEASED are stored as DOWN and UP because records carry only those two states.
    /// As a result, a listener fires on every matching record, including a DOWN record for a key
    /// that is already held.
    /// </summary>
    public void addKeyboardInputListener( InputState triggerState
                                        , uint inputGroups
                                        , Func<int, InputState, bool> callback
                                        ) {
      if (triggerState == InputState.PRESSED) {
        triggerState = InputState.DOWN;
      }
      else if (triggerState == InputState.RELEASED) {
        triggerState = InputState.UP;
      }

      var ial = new InputActionListener<Func<int, InputState, bool>>(
        triggerState,
        callback,
        inputGroups
      );

      keyboardListeners_.Add(ial);
    }

    /// <summary>
    /// Applies the same mapping so that it matches the listener as stored.
    /// </summary>
    public void removeKeyboardInputListener( InputState triggerState
                                           , uint inputGroups
                                           , Func<int, InputState, bool> callback
                                           ) {
      if (triggerState == InputState.PRESSED) {
        triggerState = InputState.DOWN;
      }
      else if (triggerState == InputState.RELEASED) {
        triggerState = InputState.UP;
      }

      InputSourceUtil.RemoveInputListener(
        keyboardListeners_,
        triggerState,
        inputGroups,
        callback
      );
    }

    public void decayKeyStates() {
      InputSourceUtil.DecayKeyStates(keyStates_, awaitingCleanup_);
    }

    public void update() {
      // Consumes only records stamped with the current tick and stops at the first one that
      // differs.
      while (keyRecordsIt_.next_.stamp_ == (int)timeStamp_) {
        var record = keyRecordsIt_.next_;

        // Copy in the case of an add or remove (i.e., to prevent recurring
        // KeyRecords) while iterating listeners
        var listenerCopy = new List<InputActionListener<Func<int, InputState, bool>>>(keyboardListeners_);
        int n = listenerCopy.Count;
        // Listeners run newest first. A callback returning false stops delivery of this record to
        // older listeners, but the key state below still changes.
        for (int i = n - 1; i >= 0; --i) {
          var listener = listenerCopy[i];
          var activeGroup = activeGroup_.value_;
          bool triggered = listener.state_ == record.state_ &&
            (listener.groups_ & activeGroup.flag_) > 0;
          if (!triggered) {
            continue;
          }

          if(!listener.callback_(record.key_, listener.state_)) {
            break;
          }
        }

        var keyCode = record.key_;
        // For example, a key at UP goes to PRESSED on a DOWN record, and a second DOWN record in
        // the same tick leaves it at DOWN, because PRESSED is not in the just-pressed set.
        var keyState = keyStates_[keyCode];

        if (record.state_ == InputState.UP){
          bool justReleased = keyState == InputState.DOWN ||
            keyState == InputState.PRESSED;
          if (justReleased) {
            keyStates_[keyCode] = InputState.RELEASED;
            awaitingCleanup_.Add(keyCode);
          }
          else {
            keyStates_[keyCode] = InputState.UP;
          }
        }
        else {
          bool justPressed = keyState == InputState.UP ||
            keyState == InputState.RELEASED;
          if (justPressed) {
            keyStates_[keyCode] = InputState.PRESSED;
            awaitingCleanup_.Add(keyCode);
          }
          else {
            keyStates_[keyCode] = InputState.DOWN;
          }
        }

        // Keeping records moves the iterator onto this record. Otherwise the record is unlinked,
        // so the iterator's successor becomes the next record without moving the iterator.
        if (keepRecords_) {
          keyRecordsIt_ = record;
        }
        else {
          record.free();
        }
      }
    }

    public string exportLog() {
      return string.Empty;
    }

    public void importLog(string log) {
    }

  } // class KeyboardInputSource

} // namespace Input
