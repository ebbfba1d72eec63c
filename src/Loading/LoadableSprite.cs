/*
 * Stores a Sprite parameter as an asset path string instead of a reference, and resolves it
 * through EditorUtilWrapper.LoadAssetAtPath when it is read or loaded. An empty path means no
 * sprite. Two instances count as equal when their paths match.
 */
using System;
using UnityEngine;
using Util;

namespace Loading
{
  public class LoadableSprite : Loadable
  {
    protected string param_;
    protected Action<object, Sprite> loadCallback_;
    /// <summary>
    /// Holds the sprite shown in the object field so it is not reloaded from the path on every GUI
    /// pass.
    /// </summary>
    private Sprite guiSprite_;

    protected LoadableSprite() : base(string.Empty) { }

    public static LoadableSprite CreateInstance(string loadParamName, Sprite defaultVal, Action<object, Sprite> loadCallback)
    {
      return new LoadableSprite
      {
        name_ = loadParamName,
        param_ = defaultVal == null ? string.Empty : EditorUtilWrapper.GetAssetPath(defaultVal),
        loadCallback_ = loadCallback
      };
    }

    public override bool isDefault(Loadable defaultLoadable)
    {
      LoadableSprite loadableSprite = (LoadableSprite)defaultLoadable;
      return param_ == loadableSprite.param_;
    }

    public override void load(object target, Loadable valueLoadable)
    {
      LoadableSprite loadable = (LoadableSprite)valueLoadable;
      // The path stored in the value loadable is resolved here, and whatever LoadAssetAtPath
      // returns is passed to the callback.
      loadCallback_(target, EditorUtilWrapper.LoadAssetAtPath<Sprite>(loadable.param_));
    }

    public override object getValue()
    {
      if (param_ == null || param_ == string.Empty)
      {
        return null;
      }
      return EditorUtilWrapper.LoadAssetAtPath<Sprite>(param_);
    }

    protected override void doOnGUI()
    {
      // If a stored path no longer resolves to a sprite, the path is cleared so the stored value
      // matches the empty field.
      if (guiSprite_ == null && param_ != null && param_ != string.Empty)
      {
        guiSprite_ = EditorUtilWrapper.LoadAssetAtPath<Sprite>(param_);
        if (guiSprite_ == null)
        {
          param_ = string.Empty;
        }
      }

      EditorUtilWrapper.BeginHorizontal();
      EditorUtilWrapper.IndentedPrefixLabel(name_);

      Util.EditorUtilWrapper.BeginTempIndent();

      guiSprite_ = EditorUtilWrapper.ObjectField(guiSprite_, typeof(Sprite), false) as Sprite;

      Util.EditorUtilWrapper.EndTempIndent();

      // GUI.changed is set when any control changed during this GUI pass, so the path is rebuilt
      // from the field's current sprite, or emptied when the field is null.
      if (GUI.changed)
      {
        param_ = guiSprite_ == null ? string.Empty : EditorUtilWrapper.GetAssetPath(guiSprite_);
      }

      EditorUtilWrapper.EndHorizontal();
    }

    protected override Util.JsonNode doToJson()
    {
      JsonNode data = Json.Create();
      data["N"] = name_;
      // A null path is written as an empty string.
      data["P"] = param_ == null ? string.Empty : param_;

      return data;
    }

    public static Loadable FromJson(JsonNode data, bool loadForEditor)
    {
      // loadCallback_ is not set by FromJson, and P may be null if the key is missing.
      return new LoadableSprite
      {
        name_ = (string)data["N"],
        param_ = (string)data["P"]
      };
    }
  }
}
