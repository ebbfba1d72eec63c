/*
 * Defines map triggers that react to game events while a level runs, and builds them from their
 * stored text. Parse reads a subclass name from the text, finds that subclass by reflection and
 * calls its static Parse, passing the rest as an XML element. listen registers a trigger's
 * handlers on the current game, update feeds it elapsed time, and free removes the handlers. Both
 * subclasses clone the event descriptors they are given, so each instance holds its own.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Util;

namespace Game
{
  public abstract class Trigger : IFreeable, ICloneable
  {
    /// <summary>
    /// Filled on the first Parse call and reused afterwards.
    /// </summary>
    private static List<Type> subTypes = null;
    public Trigger() { }

    public abstract void listen();
    public abstract void update(float elapsedTime);
    public abstract object Clone();
    public abstract void free();

    public static Trigger Parse(string value)
    {
      if (subTypes == null)
      {
        subTypes = ReflectionUtil.GetSubclasses(typeof(Trigger));
      }

      // The text has the form prefix::SubclassName, a space, then the escaped attributes, so
      // "a::TriggerMsg rest" selects TriggerMsg and wraps rest as <rest>. With no "::" IndexOf
      // gives -1 and start becomes 1; with no space, Substring throws.
      int start = value.IndexOf("::") + 2;
      int end = value.IndexOf(" ");
      string triggerType = value.Substring(start, end - start);
      string information = "<" + StringUtil.FromXmlEmbeddable(value.Substring(end + 1)) + ">";

      foreach (Type trigger in subTypes)
      {
        if (trigger.Name == triggerType)
        {
          // Matches on the simple class name and calls the subclass's public static Parse; a
          // subclass without one leaves method null, and the Invoke call then throws.
          MethodInfo method = trigger.GetMethod("Parse");
          return method.Invoke(null, new object[] { information }) as Trigger;
        }
      }

      throw new Exception("Couldn't find subclasse called " + triggerType);
    }
  }

  public class TriggerAddMinerals : Trigger
  {
    private uint qty_;
    private EventDescriptor triggerEvent_;

    public TriggerAddMinerals(uint qty, EventDescriptor triggerEvent)
    {
      qty_ = qty;
      triggerEvent_ = triggerEvent.Clone() as EventDescriptor;
    }

    /// <summary>
    /// The handler stays registered after it fires, so every matching event adds qty_ again until
    /// free is called.
    /// </summary>
    public override void listen()
    {
      Game game = GameMgr.Instance.getGame();
      game.addEventListener(triggerEvent_.getTypes(), onShow);
    }

    private void onShow(GameEvent e)
    {
      // getTypes only narrows which events arrive here; matches does the full check.
      bool matches = triggerEvent_.matches(e);
      if (matches)
      {
        GameMap map = GameMgr.Instance.getGameMap();
        Base baseRef = map.getBaseRef();
        baseRef.mine(qty_);
      }
    }

    public override void update(float elapsedTime)
    {
    }

    public override object Clone()
    {
      TriggerAddMinerals clone = new TriggerAddMinerals(qty_, triggerEvent_);
      return clone;
    }

    public override void free()
    {
      Game game = GameMgr.Instance.getGame();
      game.removeEventListener(triggerEvent_.getTypes(), onShow);
    }

    public static TriggerAddMinerals Parse(string value)
    {
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.LoadXml(value);
      XmlNode child = doc.FirstChild;
      XmlAttribute qtyAttrib = child.Attributes["Qty"];
      XmlAttribute triggerEventAttrib = child.Attributes["TriggerEvent"];
      // A missing Qty gives 0, and a missing TriggerEvent gives EventDescriptorNever.DEFAULT.
      uint qty = qtyAttrib != null ? uint.Parse(qtyAttrib.Value) : 0;
      EventDescriptor triggerEvent = triggerEventAttrib != null ? EventDescriptor.Parse(triggerEventAttrib.Value) : EventDescriptorNever.DEFAULT;

      return new TriggerAddMinerals(qty, triggerEvent);
    }
  }


  /// <summary>
  /// Shows msg_ once. The first matching show event displays it and stops listening for shows. A
  /// matching hide event, or duration_ of accumulated update time, clears it and drops both
  /// listeners.
  /// </summary>
  public class TriggerMsg : Trigger
  {
    private string msg_;
    private EventDescriptor show_;
    private EventDescriptor hide_;
    private UiId uiId_;
    private float duration_;
    private float currTime_;

    public TriggerMsg(string msg, EventDescriptor show, EventDescriptor hide, float duration)
    {
      msg_ = msg;
      show_ = show.Clone() as EventDescriptor;
      hide_ = hide.Clone() as EventDescriptor;
      duration_ = duration;
    }

    public override void listen()
    {
      Game game = GameMgr.Instance.getGame();
      game.addEventListener(show_.getTypes(), onShow);
      game.addEventListener(hide_.getTypes(), onHide);
    }

    private void onShow(GameEvent e)
    {
      bool matches = show_.matches(e);
      if (!matches)
      {
        return;
      }
      UiMgr uiMgr = GameMgr.Instance.getUiMgr();
      // currTime_ restarts here so the timeout counts from when the message appeared.
      uiId_ = uiMgr.showMsg(msg_);
      Game game = GameMgr.Instance.getGame();
      game.removeEventListener(show_.getTypes(), onShow);
      currTime_ = 0;
    }

    /// <summary>
    /// Timeout path: a null event skips the hide_ match.
    /// </summary>
    private void onHide()
    {
      onHide(null);
    }

    private void onHide(GameEvent e)
    {
      if (e != null)
      {
        bool matches = hide_.matches(e);
        if (!matches)
        {
          return;
        }
      }
      if (uiId_ != null)
      {
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.clearInfo(uiId_);
        uiId_ = null;
      }
      Game game = GameMgr.Instance.getGame();
      // Removing both listeners ends the trigger, so a hide event that arrives before any show
      // also cancels the message for good.
      game.removeEventListener(hide_.getTypes(), onHide);
      game.removeEventListener(show_.getTypes(), onShow);
    }

    public override void update(float elapsedTime)
    {
      // Time accumulates only while a message is shown.
      if (uiId_ != null)
      {
        currTime_ += elapsedTime;
        if (currTime_ >= duration_)
        {
          onHide();
        }
      }
    }

    public override object Clone()
    {
      TriggerMsg clone = new TriggerMsg(msg_, show_, hide_, duration_);
      return clone;
    }

    public override void free()
    {
      // Clears any visible message and removes both listeners, whatever state the trigger is in.
      if (uiId_ != null)
      {
        UiMgr uiMgr = GameMgr.Instance.getUiMgr();
        uiMgr.clearInfo(uiId_);
        uiId_ = null;
      }
      Game game = GameMgr.Instance.getGame();
      game.removeEventListener(show_.getTypes(), onShow);
      game.removeEventListener(hide_.getTypes(), onHide);
    }

    public static TriggerMsg Parse(string value)
    {
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.LoadXml(value);
      XmlNode child = doc.FirstChild;
      XmlAttribute msgAttrib = child.Attributes["Message"];
      XmlAttribute showAttrib = child.Attributes["Show"];
      XmlAttribute hideAttrib = child.Attributes["Hide"];
      XmlAttribute durationAttrib = child.Attributes["Duration"];
      string msg = msgAttrib != null ? msgAttrib.Value : string.Empty;
      EventDescriptor showTriggerEvent = showAttrib != null ? EventDescriptor.Parse(showAttrib.Value) : EventDescriptorNever.DEFAULT;
      EventDescriptor hideTriggerEvent = hideAttrib != null ? EventDescriptor.Parse(hideAttrib.Value) : EventDescriptorNever.DEFAULT;
      // Duration is parsed as an unsigned whole number, so fractional or negative values throw.
      // Without it the message waits 100000000 units, in practice until a hide event.
      float duration = (float)(durationAttrib != null ? uint.Parse(durationAttrib.Value) : 100000000u);

      return new TriggerMsg(msg, showTriggerEvent, hideTriggerEvent, duration);
    }
  }
}
