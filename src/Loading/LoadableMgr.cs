/*
 * Loads the stored values of the LoadableDataObject types returned by
 * ReflectionUtil.GetDirectSubclasses, in the order set by LoadableUtil.CompareLoadableDataObject.
 * For each type it parses the type's JSON text asset, merges the values with the type's
 * declarations and pushes them through their callbacks. init does this in one pass, and
 * iterativeInit does it as an enumeration that yields between steps. When background loading is
 * allowed, LOAD_IN_BACKGROUND types are only queued, and updateLoading later steps through them
 * one type at a time within a time budget per call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Math;

namespace Loading
{
public class LoadableMgr
{
    public static readonly LoadableMgr Instance = new LoadableMgr();

    /// <summary>
    /// Queue of background types not yet started; updateLoading takes them from the front.
    /// </summary>
    private List<Type> backgroundTypes_ = new List<Type>();
    /// <summary>
    /// The enumeration for the background type currently loading, or null between types.
    /// </summary>
    private IEnumerator<VoidType> backgroundLoading_;

    /// <summary>
    /// Statistics for the completion message: the steps taken, the summed time budgets and the
    /// number of updateLoading calls.
    /// </summary>
    private int iterations_;

    private float bgLoadingTime_;
    private int updateCalls_;

	private LoadableMgr()
	{}

    public void init(bool allowBgLoading)
    {
        List<Type> loadableTypes = Util.ReflectionUtil.GetDirectSubclasses(typeof(LoadableDataObject));
        loadableTypes.Sort(LoadableUtil.CompareLoadableDataObject);
        foreach(Type loadableType in loadableTypes)
        {
            if (allowBgLoading && loadableType.GetLoadBehavior() == LoadBehavior.LOAD_IN_BACKGROUND)
            {
                backgroundTypes_.Add(loadableType);
            }
            else
            {
                string jsonAssetPath = loadableType.GetDefaultJsonPath();
                TextAsset jsonAsset = Util.EditorUtilWrapper.LoadNecessaryTextAsset(jsonAssetPath);
                string txt = jsonAsset.text;
                JsonNode json = Json.Parse(txt);

                LoadableData data = LoadableData.FromJson(json, false);
                // The Type has to be set before updateLoadables, since FromJson only records the
                // type name.
                data.setLoadableTypeInfo(loadableType);
                data.updateLoadables(true);
                data.loadValues();
            }
        }

        List<string> timeMessages = TimeProfiler.Instance.ToStrings();
        foreach (string si in timeMessages)
        {
            DebugConsole.Instance.AddMessage(si);
        }

        // Reports a GameLoaded event with the time the profiler holds under the label LoadableMgr
        // init.
        Util.AnalyticMgr.Instance.sendCustomEvent("GameLoaded", new Dictionary<string, object>
            {{"LoadingTime", Util.TimeProfiler.Instance.getTime("LoadableMgr init")}});

    }

    public IEnumerable<VoidType> iterativeInit(bool allowBgLoading)
    {
        List<Type> loadableTypes = Util.ReflectionUtil.GetDirectSubclasses(typeof(LoadableDataObject));
        yield return null;
        // Each type's load behavior and priority are looked up one step at a time, so both are
        // cached before the sort and its comparisons need no reflection.
        foreach(Type type in loadableTypes)
        {
            type.GetLoadBehavior();
            yield return null;
            type.GetLoadPriority();
            yield return null;
        }

        loadableTypes.Sort(LoadableUtil.CompareLoadableDataObject);
        
        yield return null;

        foreach(Type loadableType in loadableTypes)
        {
            if (allowBgLoading && loadableType.GetLoadBehavior() == LoadBehavior.LOAD_IN_BACKGROUND)
            {
                backgroundTypes_.Add(loadableType);
            }
            else
            {
                string jsonAssetPath = loadableType.GetDefaultJsonPath();
                TextAsset jsonAsset = Util.EditorUtilWrapper.LoadNecessaryTextAsset(jsonAssetPath);
                
                yield return null;

                JsonNode json = null;
                foreach (JsonNode node in Json.IterativeParse(jsonAsset.text))
                {
                    yield return null;
                    if (node != null)
                    {
                        json = node;
                        break;
                    }
                }
                yield return null;

                LoadableData data = null;
                foreach (LoadableData iterativeData in LoadableData.IterativeFromJson(json, false))
                {
                   yield return null;
                   if (iterativeData != null)
                   {
                       data = iterativeData;
                       break;
                   }
                }
                yield return null;

                data.setLoadableTypeInfo(loadableType);
                yield return null;
                foreach(VoidType empty in data.iterativeUpdateLoadables(true))
                {
                    yield return null;
                }
                foreach (VoidType empty in data.iterativeLoadValues())
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Called repeatedly with a time budget. Each call starts the next queued type if none is
    /// running. It then steps the current enumeration until the elapsed time passes the budget or
    /// the enumeration ends.
    /// </summary>
    public void updateLoading(float timeToLoad)
    {
        // The raw budget is summed before clamping, so a negative budget still lowers the total
        // shown in the completion message.
        bgLoadingTime_ += timeToLoad;
        ++updateCalls_;
        timeToLoad = Mathf.Max(0f, timeToLoad);
        TimeWatch timeWatch = new TimeWatch();
        timeWatch.start();

        Boolean hasNewLoading = false;
        if (backgroundLoading_ == null && backgroundTypes_.Count > 0)
        {
            Type type = ListUtil.Shift(backgroundTypes_);
            backgroundLoading_ = loadTypeInBackground(type).GetEnumerator();
            hasNewLoading = true;
        }
        // Afterwards keep going until we have used up time to load things
        if (!hasNewLoading || timeWatch.getTimeDelta() <= timeToLoad)
        {
            if (backgroundLoading_ != null)
            {
                while (timeWatch.getTimeDelta() <= timeToLoad)
                {
                    ++iterations_;
                    // A finished enumeration is cleared so that the next call picks up the next
                    // queued type. The final step, which returns false, is still counted in
                    // iterations_.
                    if (!backgroundLoading_.MoveNext())
                    {
                        backgroundLoading_ = null;
                        break;
                    }
                }

                // Because this sits inside the non-null check, the completion messages are logged
                // once, in the call where the last queued type finishes.
                if (isFinishedBackgroundLoad())
                {
                    float avg = bgLoadingTime_ / updateCalls_;
                    DebugConsole.Instance.AddMessage("Loaded " + iterations_ + " objects in " + bgLoadingTime_ + "sec, in " + updateCalls_ + " calls, avg of " + avg + "s/call");
                    List<string> timeMessages = TimeProfiler.Instance.ToStrings();
                    foreach (string si in timeMessages)
                    {
                        DebugConsole.Instance.AddMessage(si);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the same per-type sequence as the non-background branch of iterativeInit, yielding
    /// between the parsing, building, merging and loading steps.
    /// </summary>
    public IEnumerable<VoidType> loadTypeInBackground(Type loadableType)
    {
        string jsonAssetPath = loadableType.GetDefaultJsonPath();
        TextAsset jsonAsset = Util.EditorUtilWrapper.LoadNecessaryTextAsset(jsonAssetPath);

        JsonNode json = null;
        foreach (JsonNode node in Json.IterativeParse(jsonAsset.text))
        {
            yield return null;
            if (node != null)
            {
                json = node;
                break;
            }
        }
        yield return null;

        LoadableData data = null;
        foreach (LoadableData iterativeData in LoadableData.IterativeFromJson(json, false))
        {
           yield return null;
           if (iterativeData != null)
           {
               data = iterativeData;
               break;
           }
        }
        yield return null;

        data.setLoadableTypeInfo(loadableType);
        yield return null;
        foreach(VoidType empty in data.iterativeUpdateLoadables(true))
        {
            yield return null;
        }
        foreach (VoidType empty in data.iterativeLoadValues())
        {
            yield return null;
        }
    }

    public bool isFinishedBackgroundLoad()
    {
        return backgroundLoading_ == null && backgroundTypes_.Count == 0;
    }
}
}
