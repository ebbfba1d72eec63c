/*
 * Represents an editable, serializable list in which every element is a Loadable of one element
 * type, with the element's Loadable class chosen from its C# type in CreateInstance. The element
 * type and the element Loadable class are kept both as Type objects and as full-name strings. Only
 * the strings go into JSON, and deserializeTypes turns them back into types when they are needed.
 * Reading and loading use reflection: each non-generic entry point closes a generic helper over
 * the stored element type, and that helper collects every element's value into a List<T> and hands
 * it to the stored callback. The iterative variants yield null while work is still going on and a
 * non-null result when it is done. The editor GUI lets users reorder, insert and delete elements,
 * one edit per GUI pass.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

using Util;
using Math;
using Range = Math.Range;

namespace Loading
{
    public class LoadableList : Loadable
    {
        /// <summary>
        /// Shared labels for the per-element down, up, add and delete buttons that showButtons
        /// draws.
        /// </summary>
        private static GUIContent MOVE_DOWN_BTN_CONTENT = new GUIContent("\u25BD", "move down");
        private static GUIContent MOVE_UP_BTN_CONTENT = new GUIContent("\u25B3", "move up");
        private static GUIContent ADD_BTN_CONTENT = new GUIContent("+", "add");
        private static GUIContent DEL_BTN_CONTENT = new GUIContent("-", "delete");
        /// <summary>
        /// Every per-element button uses this fixed width of 20 pixels.
        /// </summary>
        private static GUILayoutOption BTN_WIDTH = GUILayout.Width(20.0f);
        /// <summary>
        /// Built lazily by InitButtonStyles and then shared by every list instance.
        /// </summary>
        private static GUIStyle UpButtonStyle;
        private static GUIStyle DownButtonStyle;
        private static GUIStyle AddButtonStyle;
        private static GUIStyle DelButtonStyle;

        /// <summary>
        /// One child Loadable per list element, in the same order as the List&lt;T&gt; that is
        /// produced.
        /// </summary>
        private List<Loadable> loadables_;
        /// <summary>
        /// Full names of the element type and of the element Loadable class. They are written to
        /// JSON as T and C and used to rebuild valueType_ and loadableType_.
        /// </summary>
        private string typeAsString_;
        private string loadableAsString_;

        private bool foldout_;
        /// <summary>
        /// Expanded state for each element, used only when the elements are LoadableObject. The
        /// move, add and delete helpers keep it index-aligned with loadables_.
        /// </summary>
        private List<bool> foldouts_;

        /// <summary>
        /// Resolved types. They stay null after FromJson until deserializeTypes fills them in from
        /// the stored names.
        /// </summary>
        private Type valueType_;
        private Type loadableType_;

        /// <summary>
        /// Set by the first button that edits the list during a GUI pass. Later buttons in the same
        /// pass then do nothing, because their indices refer to the list as it was before the edit.
        /// </summary>
        private bool btnPressed_;

        /// <summary>
        /// Holds an Action&lt;object, List&lt;T&gt;&gt; for the element type. It is typed as object
        /// because T is only known at run time, and the helpers cast it back.
        /// </summary>
        private object loadCallback_;

        public LoadableList()
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Copies the editor mini-button styles once so the four buttons form a left, mid, mid,
        /// right group, and shifts each glyph by a small content offset.
        /// </summary>
        private static void InitButtonStyles()
        {
            if (DownButtonStyle == null)
            {
                DownButtonStyle = new GUIStyle(EditorUtilWrapper.miniButtonLeft);
                DownButtonStyle.alignment = TextAnchor.MiddleCenter;
                DownButtonStyle.contentOffset = Vector2Util.NEG_UNIT_X;
            }
            if (UpButtonStyle == null)
            {
                UpButtonStyle = new GUIStyle(EditorUtilWrapper.miniButtonMid);
                UpButtonStyle.alignment = TextAnchor.MiddleCenter;
                UpButtonStyle.contentOffset = new Vector2(-1.0f, 1.0f);
            }
            if (AddButtonStyle == null)
            {
                AddButtonStyle = new GUIStyle(EditorUtilWrapper.miniButtonMid);
                AddButtonStyle.alignment = TextAnchor.MiddleCenter;
                AddButtonStyle.contentOffset = Vector2Util.NEG_UNIT_X;
            }
            if (DelButtonStyle == null)
            {
                DelButtonStyle = new GUIStyle(EditorUtilWrapper.miniButtonRight);
                DelButtonStyle.alignment = TextAnchor.MiddleCenter;
                DelButtonStyle.contentOffset = Vector2Util.NEG_UNIT_X * 2;
            }
        }

        /// <summary>
        /// Maps T to the element Loadable class and delegates to the two-type-argument overload.
        /// The checks run in order, so the concrete types are tested before the enum, CustomEnum
        /// and loadable-object checks. A T that matches none of them, such as a nested list,
        /// returns null.
        /// </summary>
        public static LoadableList CreateInstance<T>(
            string loadParamName, List<T> defaultVal, Action<object, List<T>> loadCallback)
        {
            LoadableList res = null;

            Type type = typeof(T);
            if (type == typeof(int))
            {
                res = CreateInstance<T, LoadableInt>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(uint))
            {
                res = CreateInstance<T, LoadableUint>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(float))
            {
                res = CreateInstance<T, LoadableFloat>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(double))
            {
                res = CreateInstance<T, LoadableDouble>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(Color))
            {
                res = CreateInstance<T, LoadableColor>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(string))
            {
                res = CreateInstance<T, LoadableString>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(Range))
            {
                res = CreateInstance<T, LoadableRange>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(AABBox))
            {
                res = CreateInstance<T, LoadableAABBox>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(Vector2))
            {
                res = CreateInstance<T, LoadableVector2>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(Vector3))
            {
                res = CreateInstance<T, LoadableVector3>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(Vector4))
            {
                res = CreateInstance<T, LoadableVector4>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(GameObject))
            {
                res = CreateInstance<T, LoadableGameObject>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(Material))
            {
                res = CreateInstance<T, LoadableMaterial>(loadParamName, defaultVal, loadCallback);
            }
            else if (type == typeof(AudioClip))
            {
                res = CreateInstance<T, LoadableAudioClip>(loadParamName, defaultVal, loadCallback);
            }
            else if (type.IsEnum)
            {
                res = CreateInstance<T, LoadableEnum>(loadParamName, defaultVal, loadCallback);
            }
            else if (typeof(CustomEnum<>).MakeGenericType(type).IsAssignableFrom(type))
            {
                res = CreateInstance<T, LoadableCustomEnum>(loadParamName, defaultVal, loadCallback);
            }
            else if (LoadableUtil.IsLoadableObject(type) || LoadableUtil.IsLoadableSubclassedObject(type))
            {
                res = CreateInstance<T, LoadableObject>(loadParamName, defaultVal, loadCallback);
            }
            else
            {
                // LoadableList does not currently support list of lists
            }

            return res;
        }

        /// <summary>
        /// Fills a new list with the names, types and callback, then builds one element for each
        /// entry of defaultVal through createNewLoadable. A null defaultVal gives an empty list,
        /// and the list's foldout starts expanded.
        /// </summary>
        public static LoadableList CreateInstance<T, LoadableType>(
            string loadParamName, List<T> defaultVal, Action<object, List<T>> loadCallback)
            where LoadableType : Loadable
        {
            LoadableList res = new LoadableList();
            res.name_ = loadParamName;
            res.valueType_ = typeof(T);
            res.loadableType_ = typeof(LoadableType);
            res.typeAsString_ = res.valueType_.FullName;
            res.loadableAsString_ = typeof(LoadableType).FullName;
            res.loadables_ = new List<Loadable>();
            res.foldout_ = true;
            res.loadCallback_ = loadCallback;

            if (defaultVal != null)
            {
                int count = defaultVal.Count;
                for (int i = 0; i < count; i++)
                {
                    // Non-object elements are named from the current count, so entry 0 becomes
                    // "Element 1".
                    res.loadables_.Add(res.createNewLoadable(defaultVal[i]));
                }
            }

            return res;
        }

        /// <summary>
        /// The values come from valueLoadable, while the callback comes from this instance. That is
        /// why a list rebuilt by FromJson, which has no callback of its own, can be passed in.
        /// valueType_ must already be set, as it is after CreateInstance.
        /// </summary>
        public override void load(object target, Loadable valueLoadable)
        {
            LoadableList listLoadable = (LoadableList)valueLoadable;
            MethodInfo genericGetValue = ReflectionUtil.GetAnyMethod(
                typeof(LoadableList), "loadHelper", new Type[] { typeof(object), typeof(LoadableList) });
            // Closes the generic helper over the element type; for a float list it becomes
            // loadHelper<float>.
            MethodInfo typedGetValue = genericGetValue.MakeGenericMethod(valueType_);

            ReflectionUtil.Invoke(typedGetValue, this, target, listLoadable);
        }

        public void loadHelper<T>(object target, LoadableList valueLoadable)
        {
            // getValue on the other list builds a List<T>, so this as-cast matches the callback's
            // parameter type.
            List<T> l = valueLoadable.getValue() as List<T>;
            Action<object, List<T>> callback = loadCallback_ as Action<object, List<T>>;
            callback(target, l);
        }
        
        /// <summary>
        /// Works like load but spreads the work over iterations. It yields once after each
        /// reflection step and once for each step of the helper.
        /// </summary>
        public override IEnumerable<VoidType> iterativeLoad(object target, Loadable valueLoadable)
        {
            MethodInfo genericGetValue = ReflectionUtil.GetAnyMethod(
                GetType(), "iterativeLoadHelper", new Type[] {});
            yield return null;

            // Resolves the element type from its stored name rather than from valueType_, so it
            // does not depend on deserializeTypes having run.
            Type type = ReflectionUtil.GetTypeFromFullName(typeAsString_);
            yield return null;

            MethodInfo typedGetValue = genericGetValue.MakeGenericMethod(type);
            yield return null;

            foreach (VoidType vt in (IEnumerable<VoidType>)
                ReflectionUtil.Invoke(typedGetValue, this, target, (LoadableList)valueLoadable))
            {
                yield return null;
            }
        }

        // Created due to having to invoke load above.
        // To maintain target type information, the load logic is separated into helper functions since using
        // 'as' to cast loadCallback_ as Action (without any additional type parameters) does not produce the 
        // target type.
        // Furthermore, as the target class type is not known until run time, it is more straight forward to make 
        // the helper functions act as a proxy to the callback function that requires the target type information.
        public IEnumerable<VoidType> iterativeLoadHelper<T>(object target, LoadableList valueLoadable)
        {
            // Nulls from iterativeGetValue mean the work is still going on and are passed through;
            // the non-null item is the finished list.
            List<T> list = null;
            foreach (object o in valueLoadable.iterativeGetValue())
            {
                if (o != null)
                {
                    list = o as List<T>;
                }
                else
                {
                    yield return null;
                }
            }
            yield return null;

            var callback = loadCallback_ as Action<object, List<T>>;
            callback(target, list);
        }

        /// <summary>
        /// Builds getValueHelper&lt;T&gt; for the element type named in typeAsString_ and returns
        /// its List&lt;T&gt;, boxed as object.
        /// </summary>
        public override object getValue()
        {
            Type type = GetType();
            MethodInfo genericGetValue = ReflectionUtil.GetAnyMethod(type, "getValueHelper", new Type[] { });
            MethodInfo typedGetValue = genericGetValue.MakeGenericMethod(ReflectionUtil.GetTypeFromFullName(typeAsString_));

            return ReflectionUtil.Invoke(typedGetValue, this);
        }

        public object getValueHelper<T>()
        {
            List<T> l = new List<T>();

            foreach (Loadable loadable in loadables_)
            {
                // The cast requires each element's value to be a T.
                T t = (T)loadable.getValue();
                l.Add(t);
            }

            return l;
        }

        /// <summary>
        /// Forwards every item from iterativeGetValueHelper&lt;T&gt;: nulls while the elements are
        /// being read, then the finished List&lt;T&gt; last.
        /// </summary>
        public override IEnumerable<object> iterativeGetValue()
        {
            Type loadableListType = GetType();
            MethodInfo genericGetValue = ReflectionUtil.GetAnyMethod(
                loadableListType, "iterativeGetValueHelper", new Type[] { });
            MethodInfo typedGetValue = genericGetValue.MakeGenericMethod(
                ReflectionUtil.GetTypeFromFullName(typeAsString_));

            foreach (object o in (IEnumerable<object>)ReflectionUtil.Invoke(typedGetValue, this))
            {
                yield return o;
            }
        }

        /// <summary>
        /// For each element, passes its null progress items through and takes its first non-null
        /// item as that element's value, then yields one more null before moving on. Example: if
        /// element one produces null then v1 and element two produces v2, the output is null, null,
        /// null, then the list [v1, v2].
        /// </summary>
        public IEnumerable<object> iterativeGetValueHelper<T>()
        {
            List<T> list = new List<T>();
            foreach (Loadable loadable in loadables_)
            {
                foreach (object o in loadable.iterativeGetValue())
                {
                    if (o != null)
                    {
                        list.Add((T)o);
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }
                yield return null;
            }
            yield return list;
        }

        /// <summary>
        /// The list counts as default only when both lists have the same count and every pair of
        /// elements at the same index is default. The loop stops at the first mismatch. Example: a
        /// 3-element list compared with a 2-element default gives false without comparing any
        /// element.
        /// </summary>
        public override bool isDefault(Loadable defaultLoadable)
        {
            LoadableList defaultList = (LoadableList)defaultLoadable;

            int count = loadables_.Count;
            int j = 0;
            bool isDefault = count == defaultList.loadables_.Count;
            while (isDefault && j < count)
            {
                Loadable l = loadables_[j];
                Loadable dl = defaultList.loadables_[j];
                isDefault = l.isDefault(dl);
                ++j;
            }

            return isDefault;
        }

        /// <summary>
        /// Two lists count as the same type when their element type names match; the element
        /// Loadable class is not compared.
        /// </summary>
        protected override bool doIsSameType(Loadable other)
        {
            LoadableList l = other as LoadableList;
            return l.typeAsString_ == typeAsString_;
        }

        /// <summary>
        /// Passes the update on to every element in order.
        /// </summary>
        public override void updateLoadable()
        {
            int count = loadables_.Count;
            for (int i = 0; i < count; ++i)
            {
                loadables_[i].updateLoadable();
            }
        }

        /// <summary>
        /// Yields one null for each step of each element's own iterative update, one element after
        /// another.
        /// </summary>
        public override IEnumerable<VoidType> iterativeUpdateLoadables()
        {
            int size = loadables_.Count;
            for (int i = 0; i < size; i++)
            {
                foreach (VoidType vt in loadables_[i].iterativeUpdateLoadables())
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Resolves the types first, because a list built by FromJson only has the type names. Then
        /// clears btnPressed_ so this pass can apply one edit.
        /// </summary>
        protected override void doOnGUI()
        {
            deserializeTypes();

            btnPressed_ = false;

            // Begin Vector for loop
            foldout_ = EditorUtilWrapper.Foldout(foldout_, name_);
            if (foldout_)
            {
                EditorUtilWrapper.IncrementIndent();

                // Object elements get their own foldout row; all other elements are drawn inline,
                // with their buttons on the same row.
                if (loadableType_ == typeof(LoadableObject))
                {
                    showAsLoadableObjects();
                }
                else
                {
                    showAsLoadables();
                }

                // Add element button
                showAddElemButton();

                EditorUtilWrapper.DecrementIndent();
            }
            // End Vector for loop
        }

        /// <summary>
        /// Draws each object element as a foldout row with its buttons and, when it is expanded,
        /// draws the element's own GUI indented beneath.
        /// </summary>
        private void showAsLoadableObjects()
        {
            // Set size of foldouts
            if (foldouts_ == null || foldouts_.Count != loadables_.Count)
            {
                // Resets every element to expanded whenever the flag count differs from the
                // element count, for example when foldouts_ is still null after loading.
                foldouts_ = ListUtil.Create(loadables_.Count, true);
            }

            // Display loadables
            List<bool> updatedFoldouts = new List<bool>(foldouts_);
            // Iterates over copies of the elements and flags, so an edit made by a button in the
            // middle of the loop does not shift the rows still to be drawn in this pass.
            List<Loadable> loadablesCopy = new List<Loadable>(loadables_);
            for (int i = 0; i < loadablesCopy.Count; ++i)
            {
                Loadable l = loadablesCopy[i];

                EditorUtilWrapper.BeginHorizontal();

                updatedFoldouts[i] = EditorUtilWrapper.Foldout(updatedFoldouts[i], createElemName(i));

                showButtons(i);

                EditorUtilWrapper.EndHorizontal();

                if (updatedFoldouts[i])
                {
                    EditorUtilWrapper.IncrementIndent();
                    l.OnGUI();
                    EditorUtilWrapper.DecrementIndent();
                }
            }
            // Foldout toggles from this pass are kept only when no button edited the list. After
            // an edit, the helpers have already reordered foldouts_, so the copy's indices would
            // be stale.
            if (!btnPressed_)
            {
                foldouts_ = updatedFoldouts;
            }
        }

        /// <summary>
        /// Draws each non-object element on one row followed by its four buttons. It iterates a
        /// copy for the same reason as showAsLoadableObjects.
        /// </summary>
        private void showAsLoadables()
        {
            List<Loadable> loadablesCopy = new List<Loadable>(loadables_);
            for (int i = 0; i < loadablesCopy.Count; ++i)
            {
                Loadable l = loadablesCopy[i];
                EditorUtilWrapper.BeginHorizontal();

                l.OnGUI();

                showButtons(i);

                EditorUtilWrapper.EndHorizontal();
            }
        }

        /// <summary>
        /// Draws the down, up, add and delete buttons for row i. Moves are ignored at the ends:
        /// down needs i to be below the last index, and up needs i to be above 0. Add inserts a new
        /// element before row i. After any edit, the element names are renumbered.
        /// </summary>
        private void showButtons(int i)
        {
            InitButtonStyles();

            // Move down button
            if (GUILayout.Button(MOVE_DOWN_BTN_CONTENT, DownButtonStyle, BTN_WIDTH))
            {
                if (!btnPressed_ && i < loadables_.Count - 1)
                {
                    btnPressed_ = true;
                    moveElemDown(i);
                    resetLoadableNames();
                }
            }

            // Move up button
            if (GUILayout.Button(MOVE_UP_BTN_CONTENT, UpButtonStyle, BTN_WIDTH))
            {
                if (!btnPressed_ && i > 0)
                {
                    btnPressed_ = true;
                    moveElemUp(i);
                    resetLoadableNames();
                }
            }

            // Add button
            if (GUILayout.Button(ADD_BTN_CONTENT, AddButtonStyle, BTN_WIDTH))
            {
                if (!btnPressed_)
                {
                    btnPressed_ = true;
                    addElemBefore(i);
                    resetLoadableNames();
                }
            }

            // Delete button
            if (GUILayout.Button(DEL_BTN_CONTENT, DelButtonStyle, BTN_WIDTH))
            {
                if (!btnPressed_)
                {
                    btnPressed_ = true;
                    deleteElemAt(i);
                    resetLoadableNames();
                }
            }
        }

        /// <summary>
        /// Appends a new element at the end. The button is indented by the label width plus 4
        /// pixels.
        /// </summary>
        private void showAddElemButton()
        {
            EditorUtilWrapper.BeginHorizontal();
            GUILayout.Space(EditorUtilWrapper.labelWidth + 4);
            GUIContent c = new GUIContent("Add new element to " + name_, "add a new element to the list");
            if (GUILayout.Button(c))
            {
                addElemAtEnd();
            }
            EditorUtilWrapper.EndHorizontal();
        }

        /// <summary>
        /// Renames non-object elements to match their new positions; after index 0 is moved down,
        /// the former second element becomes "Element 1". Object elements keep their names, because
        /// their row label comes from createElemName directly.
        /// </summary>
        private void resetLoadableNames()
        {
            if (loadableType_ != typeof(LoadableObject))
            {
                int count = loadables_.Count;
                for (int i = 0; i < count; ++i)
                {
                    Loadable l = loadables_[i];
                    l.name_ = createElemName(i);
                }
            }
        }

        /// <summary>
        /// Labels are 1-based: index 0 gives "Element 1".
        /// </summary>
        private string createElemName(int index)
        {
            return "Element " + (index + 1);
        }

        /// <summary>
        /// Swaps the element at index with the next one and swaps their foldout flags too, so the
        /// expanded state follows the element. The caller makes sure index + 1 exists.
        /// </summary>
        private void moveElemDown(int index)
        {
            Loadable elem = loadables_[index];
            loadables_[index] = loadables_[index + 1];
            loadables_[index + 1] = elem;

            if (foldouts_ != null)
            {
                bool f = foldouts_[index];
                foldouts_[index] = foldouts_[index + 1];
                foldouts_[index + 1] = f;
            }
        }

        /// <summary>
        /// Swaps the element at index with the previous one, along with its foldout flag. The
        /// caller makes sure index is above 0.
        /// </summary>
        private void moveElemUp(int index)
        {
            Loadable elem = loadables_[index];
            loadables_[index] = loadables_[index - 1];
            loadables_[index - 1] = elem;

            if (foldouts_ != null)
            {
                bool f = foldouts_[index];
                foldouts_[index] = foldouts_[index - 1];
                foldouts_[index - 1] = f;
            }
        }

        /// <summary>
        /// Inserts a new element at index, pushing the old one down, and inserts a matching
        /// expanded flag.
        /// </summary>
        private void addElemBefore(int index)
        {
            Loadable newElem = createNewLoadable();
            loadables_.Insert(index, newElem);

            if (foldouts_ != null)
            {
                foldouts_.Insert(index, true);
            }
        }

        /// <summary>
        /// Adds a new element at the end, plus an expanded flag when flags are being tracked.
        /// </summary>
        private void addElemAtEnd()
        {
            Loadable newElem = createNewLoadable();
            loadables_.Add(newElem);

            if (foldouts_ != null)
            {
                foldouts_.Add(true);
            }
        }

        /// <summary>
        /// Removes the element and its foldout flag at the same index, so both lists stay aligned.
        /// </summary>
        private void deleteElemAt(int index)
        {
            Loadable elem = loadables_[index];
            loadables_.RemoveAt(index);

            if (foldouts_ != null)
            {
                foldouts_.RemoveAt(index);
            }
        }

        /// <summary>
        /// Creates an element with no default value, so createLoadable picks one from the element
        /// type.
        /// </summary>
        private Loadable createNewLoadable()
        {
            return createNewLoadable(null);
        }

        /// <summary>
        /// Picks the factory by element Loadable class: object and CustomEnum elements have their
        /// own helpers, and all others go through createLoadable. The chosen generic method is
        /// closed over valueType_ and invoked with defaultVal.
        /// </summary>
        private Loadable createNewLoadable(object defaultVal)
        {
            deserializeTypes();

            MethodInfo genericCreateLoadableMethod;
            if (loadableType_ == typeof(LoadableObject))
            {
                genericCreateLoadableMethod = ReflectionUtil.GetAnyMethod(
                    GetType(), "createLoadableObject", new Type[] { });
            }
            else if (loadableType_ == typeof(LoadableCustomEnum))
            {
                genericCreateLoadableMethod = ReflectionUtil.GetAnyMethod(
                    GetType(), "createLoadableCustomEnum", new Type[] { });
            }
            else
            {
                genericCreateLoadableMethod = ReflectionUtil.GetAnyMethod(
                    GetType(), "createLoadable", new Type[] { });
            }
            MethodInfo typedCreateLoadableMethod = genericCreateLoadableMethod.MakeGenericMethod(valueType_);

            return ReflectionUtil.Invoke(typedCreateLoadableMethod, this, defaultVal) as Loadable;
        }

        /// <summary>
        /// Fills in each resolved type from its stored name only while that type is still null.
        /// </summary>
        private void deserializeTypes()
        {
            if (valueType_ == null)
            {
                valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
            }

            if (loadableType_ == null)
            {
                loadableType_ = ReflectionUtil.GetTypeFromFullName(loadableAsString_);
            }
        }

        /// <summary>
        /// Object elements ignore the default value and get an empty name and no callback.
        /// </summary>
        public Loadable createLoadableObject<T>(T defaultVal)
        {
            return LoadableObject.CreateInstance<T>(string.Empty, null);
        }

        /// <summary>
        /// Custom enum elements get a name based on the current count, the given default and no
        /// callback, and the last argument is passed as false.
        /// </summary>
        public Loadable createLoadableCustomEnum<T>(T defaultVal)
            where T : CustomEnum<T>
        {
            string loadParamName = createElemName(loadables_.Count);
            return LoadableCustomEnum.CreateInstance<T>(loadParamName, defaultVal, null, false);
        }

        /// <summary>
        /// Finds the wrapper's static CreateInstance(string, T, Action&lt;object, T&gt;) and calls
        /// it with a name based on the current count. With two elements already present, the new
        /// one is "Element 3". The element gets a null callback, so loading goes only through the
        /// list's callback.
        /// </summary>
        public Loadable createLoadable<T>(T defaultVal)
        {
            MethodInfo createInstance = ReflectionUtil.GetAnyMethod(
                loadableType_, "CreateInstance", new Type[] { typeof(string), typeof(T), typeof(Action<object, T>) });

            string loadParamName = createElemName(loadables_.Count);

            // Use primitive default values for value types
            object objDefaultVal = defaultVal;
            // When the boxed default is null, one is chosen from the element's TypeCode: true for
            // Boolean, 0 for the numeric codes, an empty string for String, and null for anything
            // else.
            if (objDefaultVal == null)
            {
                switch (Type.GetTypeCode(valueType_))
                {
                    case TypeCode.Boolean:
                        objDefaultVal = true;
                        break;
                    case TypeCode.Char:
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        objDefaultVal = 0;
                        break;
                    case TypeCode.String:
                        objDefaultVal = string.Empty;
                        break;
                    default:
                        objDefaultVal = null;
                        break;
                }
            }

            // CreateInstance is static, so the invoke target is null.
            Loadable newElem = ReflectionUtil.Invoke(
                createInstance, null, loadParamName, objDefaultVal, null) as Loadable;

            return newElem;
        }

        /// <summary>
        /// Writes N as the name, P as the array of child JSON in list order, T as the element type
        /// name, C as the element Loadable class name, and F as the foldout state in string form.
        /// </summary>
        protected override JsonNode doToJson()
        {
            JsonNode data = Json.Create();
            data["N"] = name_;

            JsonNode jParams = new JsonArray();
            foreach (Loadable child in loadables_)
            {
                jParams.Add(child.toJson());
            }
            data["P"] = jParams;

            data["T"] = typeAsString_;
            data["C"] = loadableAsString_;

            data["F"] = foldout_.ToString();

            return data;
        }

        /// <summary>
        /// Rebuilds a list from doToJson output. Children are rebuilt through Loadable.FromJson,
        /// and a missing P gives an empty list. F is read only when loading for the editor, and
        /// then it must be present and parse as a bool. The types are resolved later from T and C,
        /// and no callback is set.
        /// </summary>
        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            LoadableList res = new LoadableList();
            res.loadables_ = new List<Loadable>();

            JsonNode paramNode = data["P"];
            if (paramNode != null)
            {
                foreach (JsonNode jLoadableParam in paramNode.Children)
                {
                    res.loadables_.Add(Loadable.FromJson(jLoadableParam, loadForEditor));
                }
            }

            if (loadForEditor)
            {
                res.foldout_ = bool.Parse((string)data["F"]);
            }

            res.name_ = (string)data["N"];
            res.typeAsString_ = (string)data["T"];
            res.loadableAsString_ = (string)data["C"];

            return res;
        }

        /// <summary>
        /// Iterative form of FromJson. For each child it yields null for each step of
        /// Loadable.IterativeFromJson until the child arrives, then it yields the finished list
        /// last. A child that never yields a non-null value is stored as null.
        /// </summary>
        public static IEnumerable<Loadable> IterativeFromJson(JsonNode data, bool loadForEditor)
        {
            LoadableList res = new LoadableList();
            res.loadables_ = new List<Loadable>();

            JsonNode paramNode = data["P"];
            if (paramNode != null)
            {
                foreach (JsonNode jLoadableParam in paramNode.Children)
                {
                    Loadable child = null;
                    foreach (Loadable loadable in Loadable.IterativeFromJson(jLoadableParam, loadForEditor))
                    {
                        yield return null;
                        if (loadable != null)
                        {
                            child = loadable;
                            break;
                        }
                    }
                    res.loadables_.Add(child);
                }
            }

            if (loadForEditor)
            {
                res.foldout_ = bool.Parse((string)data["F"]);
            }

            res.name_ = (string)data["N"];
            res.typeAsString_ = (string)data["T"];
            res.loadableAsString_ = (string)data["C"];

            yield return res;
        }
    }
}
