/*
 * Keeps the stored parameter values of one data type and reconciles them with the parameters that
 * type currently declares. Values arrive from JSON as a flat list plus the type name.
 * setLoadableTypeInfo must then supply the actual Type before updateLoadables merges the stored
 * values into the declared list and loadValues passes each value to its declaration's callback.
 * OnGUI draws the list under a foldout, and toJson writes back only the values that differ from
 * their defaults; the iterative variants do the same work while yielding between steps.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Util;
using Math;

namespace Loading
{
public class LoadableData
{
    /// <summary>
    /// Shared by every instance and built lazily from the editor foldout style. It stays null when
    /// that style is unavailable, in which case the plain foldout is drawn.
    /// </summary>
    private static GUIStyle TitleStyle = null;

    private bool				foldout_					= false;
    /// <summary>
    /// Holds the stored values, in declared order once updateLoadables has run. It is null until
    /// filled from JSON or by initOrUpdateLoadables.
    /// </summary>
    private List<Loadable>		loadables_					= null;
    private Type				loadableType_				= null;
    /// <summary>
    /// Set from JSON before the Type itself is known, and used in the log message while
    /// loadableType_ is still null.
    /// </summary>
    private string				loadableTypeAsString_		= string.Empty;

    public LoadableData()
    {}

    private static void InitTitleStyle()
    {
        if (EditorUtilWrapper.foldout != null)
        {
            TitleStyle = new GUIStyle(EditorUtilWrapper.foldout);
            TitleStyle.fontSize = 12;
            TitleStyle.fontStyle = FontStyle.Bold;
        }
    }

    public void OnGUI()
    {
        if (TitleStyle == null)
        {
            InitTitleStyle();
        }

        // A list with a null entry is rebuilt through updateLoadables instead of being drawn, so
        // nothing is drawn on that call.
        if (hasNull())
        {
            updateLoadables();
        }
        else
        {
            displayFoldoutAndUpdateBtn();
            if (foldout_)
            {
                EditorUtilWrapper.IncrementIndent();

                // GUI.changed is cleared so that the check below reflects only edits made to these
                // loadables. When no edit happened, the caller's earlier value is restored; when
                // one did, it stays true for the caller.
                bool wasGuiChanged = GUI.changed;
                GUI.changed = false;
                displayLoadables();
                if (GUI.changed)
                {
                    // Types that load in the editor get their values pushed through the callbacks
                    // right away, so edits take effect without a reload.
                    if (LoadableUtil.GetLoadBehavior(loadableType_) == LoadBehavior.LOAD_IN_EDITOR)
                    {
                        loadValues();
                    }
                }
                else
                {
                    GUI.changed = wasGuiChanged;
                }

                EditorUtilWrapper.DecrementIndent();
            }
        }
    }

    private bool hasNull()
    {
        bool hasNull = false;
        int size = loadables_.Count;
        for (int i = 0; i < size; ++i)
        {
            Loadable l = loadables_[i];
            if (l == null)
            {
                hasNull = true;
                Debug.Log((loadableType_ == null ? "Unloaded " + loadableTypeAsString_ : loadableType_.Name) +
                    " had a null Loadable at index " + i + " of " + loadables_.Count);
                break;
            }
        }

        return hasNull;
    }

    private void displayFoldoutAndUpdateBtn()
    {
        if (TitleStyle == null)
        {
            foldout_ = EditorUtilWrapper.Foldout(foldout_, loadableType_.Name);
        }
        else
        {
            foldout_ = EditorUtilWrapper.Foldout(foldout_, loadableType_.Name, TitleStyle);
        }
    }

    private void displayLoadables()
    {
        // Counts how many collapsed sections enclose the current entry, and entries are drawn only
        // while it is zero. For example, a collapsed Begin A sets it to 1 and a nested Begin B
        // raises it to 2 without drawing. End B then lowers it to 1 and End A returns it to 0, so
        // nothing between them is drawn.
        int subfoldoutDepth = 0;
        foreach (Loadable l in loadables_)
        {
            if (l is LoadableFoldoutBegin)
            {
                // Inside a collapsed section a nested begin marker is only counted, not drawn, so
                // that its matching end marker pairs with it.
                bool isVisible = subfoldoutDepth > 0;
                if (isVisible)
                {
                    ++subfoldoutDepth;
                }
                else
                {
                    LoadableFoldoutBegin foldoutBegin = l as LoadableFoldoutBegin;
                    l.OnGUI();
                    bool inFoldout = (bool)foldoutBegin.getValue();
                    // An open section indents its contents, and its end marker removes the indent
                    // in the depth-zero branch below.
                    if (inFoldout)
                    {
                        EditorUtilWrapper.IncrementIndent();
                    }
                    else
                    {
                        ++subfoldoutDepth;
                    }
                }
            }
            else if (l is LoadableFoldoutEnd)
            {
                if (subfoldoutDepth > 0)
                {
                    --subfoldoutDepth;
                }
                else
                {
                    EditorUtilWrapper.DecrementIndent();
                }
            }
            else if (subfoldoutDepth == 0)
            {
                l.OnGUI();
            }
        }
    }

    public void setLoadableTypeInfo(Type type)
    {
        // The first call fixes the type. Repeating the same type does nothing, and a different
        // type throws.
        if (loadableType_ == null)
        {
            loadableType_ = type;
            loadableTypeAsString_ = type.FullName;
        }
        else if (loadableType_ != type)
        {
            throw new Exception("Can't set LoadableType onto a LoadableData of a different Type");
        }
    }

    public bool initOrUpdateLoadables(Type type)
    {
        setLoadableTypeInfo(type);
        
        if (loadables_ == null)
        {
            loadables_ = LoadableUtil.GetLoadables(type);
        }
        else
        {
            updateLoadables();
        }


        if (LoadableUtil.GetLoadBehavior(loadableType_) == LoadBehavior.LOAD_IN_EDITOR)
        {
            loadValues();
        }
        return true;
    }

    public void updateLoadables()
    {
        updateLoadables(false);
    }

    public void updateLoadables(bool cached)
    {
        if (cached)
        {
            ++LoadableUtil.GettingCachedCount;
        }

        // Starts from the type's current declarations, so the result has exactly the declared set
        // and order. GetCachedLoadables returns a copy, so replacing its entries leaves the cache
        // unchanged.
        List<Loadable> defaultLoadables = cached ? LoadableUtil.GetCachedLoadables(loadableType_) : LoadableUtil.GetLoadables(loadableType_);
        int defaultCount = defaultLoadables.Count;
        for (int i = 0; i < defaultCount; ++i)
        {
            Loadable defaultLoadable = defaultLoadables[i];

            int size = loadables_.Count;
            for (int j = 0; j < size; ++j)
            {
                Loadable l = loadables_[j];

                // Matching is by name and takes the first stored entry with that name. A same-type
                // match keeps the stored value and is removed, so it cannot match again; a match
                // of another type leaves the default in place. Example: stored [speed=5, old=1]
                // against declared [speed=1, jump=2] gives [speed=5, jump=2], and old is dropped.
                if (l != null && l.name_ == defaultLoadable.name_)
                {
                    if (l.isSameType(defaultLoadable))
                    {
                        l.updateLoadable();
                        // need to update the value
                        defaultLoadables[i] = l;
                        loadables_.RemoveAt(j);
                    }
                    break;
                }
            }
        }

        if (cached)
        {
            --LoadableUtil.GettingCachedCount;
        }

        // Stored entries with no declared counterpart are discarded here.
        loadables_ = defaultLoadables;
    }
    
    public IEnumerable<VoidType> iterativeUpdateLoadables()
    {
        return iterativeUpdateLoadables(false);
    }

    public IEnumerable<VoidType> iterativeUpdateLoadables(bool cached)
    {
        // The counter stays raised across every yield until the loop runs to its end. Any other
        // code that runs between steps therefore sees IsGettingCachedParams as true.
        if (cached)
        {
            ++LoadableUtil.GettingCachedCount;
        }

        List<Loadable> defaultLoadables = cached ? LoadableUtil.GetCachedLoadables(loadableType_) : LoadableUtil.GetLoadables(loadableType_);
        int defaultCount = defaultLoadables.Count;
        
        yield return null;

        for (int i = 0; i < defaultCount; ++i)
        {
            Loadable defaultLoadable = defaultLoadables[i];

            int size = loadables_.Count;
            for (int j = 0; j < size; ++j)
            {
                Loadable loadable = loadables_[j];

                if (loadable != null && loadable.name_ == defaultLoadable.name_)
                {
                    if (loadable.isSameType(defaultLoadable))
                    {
                        foreach(VoidType empty in loadable.iterativeUpdateLoadables())
                        {
                            yield return null;
                        }
                        // need to update the value
                        defaultLoadables[i] = loadable;
                        loadables_.RemoveAt(j);
                    }
                    break;
                }

                yield return null;
            }
        }

        if (cached)
        {
            --LoadableUtil.GettingCachedCount;
        }

        loadables_ = defaultLoadables;
    }

    public void loadValues()
    {
        // Pairs the cached declarations, which carry the callbacks, with loadables_ by index. This
        // relies on updateLoadables having already put loadables_ in declared order. Each callback
        // receives a null target.
        List<Loadable> loadablesWithCallback = LoadableUtil.GetCachedLoadables(loadableType_);
        int size = loadablesWithCallback.Count;
        for (int i = 0; i < size; ++i)
        {
            Loadable loadableWithCallback = loadablesWithCallback[i];
            Loadable loadableWithValue = loadables_[i];
            loadableWithCallback.load(null, loadableWithValue);
        }
    }

    public IEnumerable<VoidType> iterativeLoadValues()
    {
        List<Loadable> loadablesWithCallback = LoadableUtil.GetCachedLoadables(loadableType_);
        
        yield return null;

        int size = loadablesWithCallback.Count;
        for (int i = 0; i < size; ++i)
        {
            Loadable loadableWithCallback = loadablesWithCallback[i];
            Loadable loadableWithValue = loadables_[i];
            foreach(VoidType empty in loadableWithCallback.iterativeLoad(null, loadableWithValue))
            {
                yield return empty;
            }
        }
    }

    public JsonNode toJson()
    {
        JsonNode res = Json.Create();
        JsonNode subLoadables = new JsonArray();
        // Only declared parameters whose stored value differs from the default are written, in
        // declared order, so unchanged values fall back to their defaults on the next load.
        List<Loadable> defaultLoadables = LoadableUtil.GetLoadables(loadableType_);
        int defaultSize = defaultLoadables.Count;
        for (int i = 0; i < defaultSize; ++i)
        {
            Loadable defaultLoadable = defaultLoadables[i];

            int size = loadables_.Count;
            for (int j = 0; j < size; ++j)
            {
                Loadable l = loadables_[j];
                if (l.name_ == defaultLoadable.name_)
                {
                    if (l.isSameType(defaultLoadable) && !l.isDefault(defaultLoadable))
                    {
                        subLoadables.Add(l.toJson(defaultLoadable));
                    }
                    break;
                }
            }
        }

        res[LoadableUtil.LOADABLE_KEY] = subLoadables;
        res[LoadableUtil.TYPE_KEY] = loadableTypeAsString_;

        // Stored as the text True or False, which FromJson reads back with Boolean.Parse.
        res[LoadableUtil.FOLDOUT_KEY] = foldout_.ToString();

        return res;
    }

    public static LoadableData FromJson(JsonNode data, bool loadForEditor)
    {
        LoadableData res = new LoadableData();
        // Empty data yields an instance whose loadables_ is still null and whose type name is
        // empty.
        if (data.Count > 0)
        {
            res.loadables_ = new List<Loadable>();
            JsonNode paramNode = data[LoadableUtil.LOADABLE_KEY];
            foreach(JsonNode loadable in paramNode.Children)
            {
                res.loadables_.Add(Loadable.FromJson(loadable, loadForEditor));
            }
            // Only the type name is read here. The Type must be supplied through
            // setLoadableTypeInfo before the instance can be updated or drawn.
            res.loadableTypeAsString_ = (string)data[LoadableUtil.TYPE_KEY];

            res.foldout_ = Boolean.Parse((string)data[LoadableUtil.FOLDOUT_KEY]);
        }
        return res;
    }

    /// <summary>
    /// Yields null once per parsing step and the finished instance as its last item, so callers
    /// keep the first non-null item. Each loadable is likewise taken as the first non-null item of
    /// its own iterative parse.
    /// </summary>
    public static IEnumerable<LoadableData> IterativeFromJson(JsonNode data, bool loadForEditor)
    {
        LoadableData res = new LoadableData();
        if (data.Count > 0)
        {
            res.loadables_ = new List<Loadable>();
            JsonNode paramNode = data[LoadableUtil.LOADABLE_KEY];
            foreach(JsonNode loadable in paramNode.Children)
            {
                foreach (Loadable s in Loadable.IterativeFromJson(loadable, loadForEditor))
                {
                    yield return null;
                    if (s != null)
                    {
                        res.loadables_.Add(s);
                        break;
                    }
                }
            }
            res.loadableTypeAsString_ = (string)data[LoadableUtil.TYPE_KEY];

            res.foldout_ = Boolean.Parse((string)data[LoadableUtil.FOLDOUT_KEY]);
        }
        yield return res;
    }
}
}
