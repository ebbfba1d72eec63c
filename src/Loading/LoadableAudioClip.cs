/*
 * Holds an audio clip parameter as an asset path string, so comparison, JSON and defaults all work
 * on the path and the clip is only resolved when needed. Declarations come from CreateInstance
 * with a callback, and value instances come from FromJson. load hands the clip loaded from the
 * value instance's path to the declaration's callback.
 */
using System;
using UnityEngine;
using Util;

namespace Loading
{

public class LoadableAudioClip : Loadable
{
    protected string param_;
    protected Action<object, AudioClip> loadCallback_;

    private AudioClip guiAudioClip;

    /// <summary>
    /// Protected, so instances come only from CreateInstance or FromJson, each of which sets name_
    /// afterwards.
    /// </summary>
    protected LoadableAudioClip() : base(string.Empty)
    {}

    public static LoadableAudioClip CreateInstance(string loadParamName, AudioClip defaultVal, Action<object, AudioClip> loadCallback)
    {
        LoadableAudioClip res = new LoadableAudioClip();
        res.name_ = loadParamName;
        res.param_ = defaultVal == null ? string.Empty : EditorUtilWrapper.GetAssetPath(defaultVal);
        res.loadCallback_ = loadCallback;
        return res;
    }

    public sealed override bool isDefault(Loadable defaultLoadable)
    {
        LoadableAudioClip defaultAudioClip = (LoadableAudioClip)defaultLoadable;
        return param_ == defaultAudioClip.param_;
    }

    public sealed override void load(object target, Loadable valueLoadable)
    {
        LoadableAudioClip t = (LoadableAudioClip)valueLoadable;
        loadCallback_(target, EditorUtilWrapper.LoadAssetAtPath<AudioClip>(t.param_));
    }

    /// <summary>
    /// A null or empty path yields null without calling the asset loader.
    /// </summary>
    public override object getValue()
    {
        if (param_ == null || param_ == string.Empty)
        {
            return null;
        }
        return EditorUtilWrapper.LoadAssetAtPath<AudioClip>(param_);
    }

    /// <summary>
    /// The clip is looked up lazily the first time it is drawn. If the stored path no longer
    /// resolves to a clip, the path is cleared to empty, so it is later saved as no clip.
    /// </summary>
    protected override void doOnGUI()
    {
        if (guiAudioClip == null && param_ != null && param_ != string.Empty)
        {
            guiAudioClip = EditorUtilWrapper.LoadAssetAtPath<AudioClip>(param_);
            if (guiAudioClip == null)
            {
                param_ = string.Empty;
            }
        }
        EditorUtilWrapper.BeginHorizontal();
        EditorUtilWrapper.IndentedPrefixLabel(name_);
        EditorUtilWrapper.BeginTempIndent();
        guiAudioClip = EditorUtilWrapper.ObjectField(guiAudioClip, typeof(AudioClip), false) as AudioClip;
        EditorUtilWrapper.EndTempIndent();
        // The path is rewritten from the picked clip only when a GUI change is flagged. Clearing
        // the field stores an empty path.
        if (GUI.changed)
        {
            param_ = guiAudioClip == null ? string.Empty : EditorUtilWrapper.GetAssetPath(guiAudioClip);
        }

        EditorUtilWrapper.EndHorizontal();
    }

    protected override JsonNode doToJson()
    {
        JsonNode res = Json.Create();
        res[LoadableUtil.NAME_KEY] = name_;
        // A null path is written as an empty string, which getValue and doOnGUI both treat as no
        // clip.
        res[LoadableUtil.PARAM_KEY] = param_ == null ? string.Empty : param_;
        return res;
    }

    public static new Loadable FromJson(JsonNode data, bool loadForEditor)
    {
        LoadableAudioClip res = new LoadableAudioClip();
        res.param_ = (string)data[LoadableUtil.PARAM_KEY];
        res.name_ = (string)data[LoadableUtil.NAME_KEY];
        return res;
    }
}
}
