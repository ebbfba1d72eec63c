/*
 * Plays the notification sound each time an event matching the show descriptor occurs, for as long
 * as the trigger listens. listen subscribes onShow and onHide. A matching hide event, or free,
 * removes both listeners, and after that no sound plays until listen is called again.
 */
using System.Xml;

namespace Game {
  /// <summary>
  /// Plays a sound on a map.
  /// </summary>
  public class TriggerSound : Trigger {
    MapSoundType soundType_;
    EventDescriptor show_;
    EventDescriptor hide_;
    float duration_;

    public TriggerSound(MapSoundType soundType,
                        EventDescriptor show,
                        EventDescriptor hide,
                        float showDuration) {
      soundType_ = soundType;
      // Cloned so that each trigger owns its own descriptors.
      show_ = show.Clone() as EventDescriptor;
      hide_ = hide.Clone() as EventDescriptor;
      duration_ = showDuration;
    }

    public override void listen() {
      Game game = GameMgr.Instance.getGame();
      game.addEventListener(show_.getTypes(), onShow);
      game.addEventListener(hide_.getTypes(), onHide);
    }
    void onShow(GameEvent e) {
      if (!show_.matches(e)) {
        return;
      }

      // Only BEEP has a sound; any other sound type passes the match and plays nothing.
      if (soundType_ == MapSoundType.BEEP) {
        Sound.SoundMgr.Instance.playSound(GameMgr.GetNotificationSnd(), 100000);
      }
    }
    void onHide() {
      onHide(null);
    }
    void onHide(GameEvent e) {
      // A null event, which comes from the parameterless overload, skips the hide_ check.
      if (e != null) {
        if (!hide_.matches(e)) {
          return;
        }
      }
      Game game = GameMgr.Instance.getGame();
      game.removeEventListener(hide_.getTypes(), onHide);
      game.removeEventListener(show_.getTypes(), onShow);
    }
    public override void update(float elapsedTime) { }
    /// <summary>
    /// Copies the configuration, duration included, into a new trigger, which must be listened to
    /// on its own.
    /// </summary>
    public override object Clone() {
      TriggerSound t = new TriggerSound(soundType_, show_, hide_, duration_);
      return t;
    }
    public override void free() {
      Game game = GameMgr.Instance.getGame();
      game.removeEventListener(show_.getTypes(), onShow);
      game.removeEventListener(hide_.getTypes(), onHide);
    }

    public static TriggerSound Parse(string value) {
      var xmlDoc = new XmlDocument();
      xmlDoc.LoadXml(value);
      XmlNode node = xmlDoc.FirstChild;
      XmlAttribute soundAttr = node.Attributes["Sound"];
      XmlAttribute showAttr  = node.Attributes["Show"];
      XmlAttribute hideAttr  = node.Attributes["Hide"];
      XmlAttribute showDurationAttr = node.Attributes["ShowDuration"];

      // Missing attributes fall back to BEEP, EventDescriptorNever.DEFAULT and 100000000;
      // ShowDuration is parsed as uint, so negative or fractional text throws.
      MapSoundType soundType = soundAttr != null ? MapSoundType.Parse(soundAttr.Value) : MapSoundType.BEEP;
      EventDescriptor show   = showAttr  != null ? EventDescriptor.Parse(showAttr.Value) : EventDescriptorNever.DEFAULT;
      EventDescriptor hide   = hideAttr  != null ? EventDescriptor.Parse(hideAttr.Value) : EventDescriptorNever.DEFAULT;
      float showDuration = showDurationAttr != null ? uint.Parse(showDurationAttr.Value) : 100000000u;

      return new TriggerSound(soundType, show, hide, showDuration);
    }
  } // end class TriggerSound
} // end namespace Game
