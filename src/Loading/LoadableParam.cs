/*
 * Base for loadables that hold one typed value and a callback taking a target and that value.
 * Comparison and loading are sealed here, so subclasses supply only drawing and JSON.
 */
using System;
using UnityEngine;

namespace Loading
{
public abstract class LoadableParam<ParamType> : Loadable
{
    protected ParamType param_;
    protected Action<object, ParamType> loadCallback_;

    protected LoadableParam() : base(string.Empty)
    {}

    protected LoadableParam(string loadParamName, ParamType defaultVal, Action<object, ParamType> loadCallback) :
        base(loadParamName)
    {
        param_ = defaultVal;
        loadCallback_ = loadCallback;
    }

    protected void init(string loadParamName, ParamType defaultVal, Action<object, ParamType> loadCallback)
    {
        name_ = loadParamName;
        param_ = defaultVal;
        loadCallback_ = loadCallback;
    }    

    public sealed override bool isDefault(Loadable defaultLoadable)
    {
        LoadableParam<ParamType> defaultBool = (LoadableParam<ParamType>)defaultLoadable;
        return param_.Equals(defaultBool.param_);
    }

    /// <summary>
    /// The callback comes from this instance and the value from valueLoadable, so a declaration can
    /// apply a value that was loaded from JSON.
    /// </summary>
    public sealed override void load(object target, Loadable valueLoadable)
    {
        LoadableParam<ParamType> paramLoadable = (LoadableParam<ParamType>)valueLoadable;
        loadCallback_(target, paramLoadable.param_);
    }

    public override object getValue()
    {
        // Values of types that implement ICloneable are returned as a clone, so callers cannot
        // change the stored value through the result.
        if (typeof(ICloneable).IsAssignableFrom(typeof(ParamType)))
        {
            return (ParamType)((ICloneable)param_).Clone();
        }
        else
        {
            return param_;
        }
    }
}
}
