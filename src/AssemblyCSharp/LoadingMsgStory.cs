/*
 * Plays a list of messages in order on a MsgLog: displayNext shows the current one and advances,
 * returning false as it wraps back to the first, and getDelayToNext samples the upcoming message's
 * delay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Game;

namespace AssemblyCSharp {
  public class LoadingMsgStory {
    private List<LoadingMsgInfo> infos_;
    private int currIndex_;

    /// <summary>
    /// Needs at least one message, because both methods index the list directly.
    /// </summary>
    public LoadingMsgStory(params LoadingMsgInfo[] infos) {
      infos_ = new List<LoadingMsgInfo>(infos);
    }

    public bool displayNext(MsgLog log) {
      LoadingMsgInfo info = infos_[currIndex_];
      log.displayMsg(info.text_, info.type_);
      log.update(100f); // To aggregate messages
      currIndex_++;
      if (currIndex_ >= infos_.Count) {
        currIndex_ = 0;
        return false;
      }
      return true;
    }

    public float getDelayToNext() {
      LoadingMsgInfo info = infos_[currIndex_];
      return info.delay_.getValue(Math.RandomMgr.Instance.randFloat());
    }

  }
}
