/*
 * Provides one static class whose members mirror editor-style GUI and asset calls, using only
 * UnityEngine, System.IO and System.Collections.Generic. Asset loading is the part with real
 * behaviour. GetResourceNameFromAssetPath turns an Assets-style file path into a name relative to
 * the nearest Resources folder, and the Load methods pass that name to Resources.Load or
 * Resources.LoadAsync. The LoadNecessary helpers add fallbacks for a missing asset. The GUI
 * members keep no state and draw nothing: field and popup calls hand back the value they were
 * given, begin-calls return an empty Rect or their input, and void calls return at once.
 */
using UnityEngine;

using Object = UnityEngine.Object;
using System.IO;
using System.Collections.Generic;

namespace Util
{
    /**
     * 게임 개발에 쓰이는 Editor utility wrapper 입니다.
     */
    public static class EditorUtilWrapper
    {
        #region TempIndent

        static List<int> IndentationStack_ = new List<int>();

        #endregion

        #region static method

        /**
         * 게임모드입니다. 에디터에서 개발시 에디터에서 테스트 기능을 구현할 지, Assets Resource 폴더로부터 읽을 지 판별할 때 사용합니다.
         */
        public static bool IN_GAME_MODE
        {
            // True outside the editor, and inside it whenever isPlaying is true. Because isPlaying
            // always returns true, both cases give true. For example, in the editor the expression
            // is !true || true, which is true.
            get
            {
                return !Application.isEditor || isPlaying;
            }
        }

        /// <summary>
        /// Returns the constant true whatever the player or editor state, with no setter;
        /// IN_GAME_MODE depends on it.
        /// </summary>
        public static bool isPlaying
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The body is empty: the target is neither read nor marked, so calling this records no
        /// change.
        /// </summary>
        public static void SetDirty(Object target)
        {
        }

        /// <summary>
        /// Draws nothing and keeps no layout state; the label argument is ignored.
        /// </summary>
        public static void IndentedPrefixLabel(string label)
        {
        }

        /// <summary>
        /// Passes indent level 0 to the overload below. That overload, like EndTempIndent,
        /// IncrementIndent and DecrementIndent, has an empty body, so no indentation is tracked and
        /// Begin and End calls need not be balanced.
        /// </summary>
        public static void BeginTempIndent()
        {
            BeginTempIndent(0);
        }

        public static void BeginTempIndent(int indentLevel)
        {
        }

        public static void EndTempIndent()
        {
        }

        public static void IncrementIndent()
        {
        }

        public static void DecrementIndent()
        {
        }

        /**
         * 에디터에서 쓰이는 파일 경로를 런타임에서 쓰는 파일 경로로 바꿉니다.
         * @parm assetPath
         * @return
         */
        public static string GetResourceNameFromAssetPath(string assetPath)
        {
            // example: resource_name/subfolder_name/file_name

            FileInfo file = new FileInfo(assetPath);
            // Starts from the file name without its extension, because Resources.Load takes names
            // without extensions. For Assets/Resources/ui/icons/sword.png this gives sword.
            string ret = Path.GetFileNameWithoutExtension(file.Name);
            // Walks up through parent folders, putting each folder name and a slash in front,
            // until it meets a folder named exactly Resources (the match is case-sensitive). For
            // the example, icons and then ui are added, giving ui/icons/sword. The nearest
            // Resources ancestor ends the walk, so Assets/Resources/a/Resources/b.png gives b. If
            // no ancestor matches, the loop runs until Parent is null at the root. FileInfo
            // resolves a relative path against the current directory, so folders above the given
            // path can end up in the name.
            for (DirectoryInfo folder = file.Directory; folder != null && folder.Name != "Resources"; folder = folder.Parent)
            {
                // Joins with a forward slash whatever the platform's separator, matching the
                // slash-separated names Resources.Load expects.
                ret = folder.Name + "/" + ret;
            }
            return ret;

        }

        /**
         * GUIStyle 의 id 입니다.
         */
        public static GUIStyle foldout
        {
            // Each read builds a new default GUIStyle, so two reads give different objects.
            // Changes made to one are lost on the next read, and reference comparisons between
            // reads are never equal.
            get
            {
                return new GUIStyle();
            }
        }

        /**
         * GUIStyle 의 id 입니다.
         */
        public static GUIStyle miniButton
        {
            // Like foldout, returns a new default GUIStyle on each read, so miniButton,
            // miniButtonLeft, miniButtonMid and miniButtonRight carry identical settings.
            get
            {
                return new GUIStyle();
            }
        }

        /**
         * GUIStyle 의 id 입니다.
         */
        public static GUIStyle miniButtonLeft
        {
            get
            {
                return new GUIStyle();
            }
        }

        /**
         * GUIStyle 의 id 입니다.
         */
        public static GUIStyle miniButtonMid
        {
            get
            {
                return new GUIStyle();
            }
        }

        /**
         * GUIStyle 의 id 입니다.
         */
        public static GUIStyle miniButtonRight
        {
            get
            {
                return new GUIStyle();
            }
        }

        /**
         * asset folder의 asset을 디스크로 저정합니다.
         */
        public static void SaveAssets()
        {
        }

        /**
         * asset folder의 asset을 디스크로부터 읽어옵니다.
         * @parm path
         */
        public static void ImportAsset(string path)
        {
        }

        /**
         * Asset 의 Instance ID를 받아 Asset Path 를 반환합니다.
         * @parm instanceID
         * @return
         */
        public static string GetAssetPath(int instanceID)
        {
            // Returns string.Empty whatever the instance ID, so callers cannot tell assets apart
            // by this result.
            return string.Empty;
        }

        /**
         * Asset obj가 지칭하는 Asset Path 를 반환합니다.
         * @parm assetObject
         * @return
         */
        public static string GetAssetPath(Object assetObject)
        {
            // Likewise returns string.Empty for any object passed, null included.
            return string.Empty;
        }

        /**
         * Asset Folder 경로를 받아 메모리에 로드합니다. resource folder가 아니면 로드되지 않습니다. Async 로드합니다.
         * @parm assetPath
         * @parm type
         * @return
         */
        public static ResourceRequest LoadAssetAtPathAsync(string assetPath, System.Type type)
        {
            // Converts the path to its Resources-relative name first. A path with no Resources
            // ancestor still produces a name, built from every folder up to the root.
            assetPath = GetResourceNameFromAssetPath(assetPath);
            // Starts an asynchronous load. The caller reads the returned request's asset once
            // isDone is true; it is null when nothing matches the name and type.
            return Resources.LoadAsync(assetPath, type);
        }

        /**
         * Asset Folder 경로를 받아 메모리에 로드합니다. resource folder가 아니면 로드되지 않습니다.
         * @parm assetPath
         * @parm type
         * @return
         */
        public static Object LoadAssetAtPath(string assetPath, System.Type type)
        {
            // Same conversion as the async form; Resources.Load returns null when no asset of the
            // given type exists under that name.
            assetPath = GetResourceNameFromAssetPath(assetPath);
            return Resources.Load(assetPath, type);
        }

        /**
         * Asset Folder 경로를 받아 메모리에 로드합니다. resource folder가 아니면 로드되지 않습니다.
         * @parm assetPath
         * @return
         */
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            // The generic form that the LoadNecessary helpers call; a missing asset, or one not of
            // type T, comes back as null.
            assetPath = GetResourceNameFromAssetPath(assetPath);
            return Resources.Load<T>(assetPath);
        }

        /**
         * Asset Folder 경로를 받아 메모리에 로드하고 로드된 파일이 없으면 메모리에 파일을 생성하고 반환합니다. 필수적인 asset이 로드되야 할 때 쓰입니다.
         * @parm assetPath
         * @return
         */
        public static T LoadNecessaryAsset<T>(string assetPath) where T : ScriptableObject, new()
        {
            // assetPath 에 해당하는 폴더가 없으면 만들어 버린다.
            string folder = new FileInfo(assetPath).Directory.FullName;
            // Creates the folder holding assetPath, with any missing parents, before loading. A
            // relative path is resolved by FileInfo against the current directory.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            T ret = LoadAssetAtPath<T>(assetPath);
            // This comparison uses UnityEngine.Object equality, so a destroyed asset also counts
            // as missing.
            if (ret == null)
            {
                // The fallback exists only in memory and is not written to assetPath. Each call
                // that misses the asset therefore returns a new, separate instance with default
                // field values.
                ret = ScriptableObject.CreateInstance<T>();
            }
            return ret;
        }

        /**
         * Asset Folder 경로를 받아 메모리에 로드하고 로드된 파일이 없으면 defaultVal을 반환합니다. 필수적인 asset이 로드되야 할 때 쓰입니다.
         * @parm assetPath
         * @parm defaultVal
         * @return
         */
        public static T LoadNecessaryAsset<T>(string assetPath, T defaultVal) where T : ScriptableObject
        {
            // Unlike the one-argument overload, this one creates no folder and builds no instance.
            // On a miss it returns defaultVal, so a null defaultVal gives null.
            T ret = LoadAssetAtPath<T>(assetPath);
            if (ret == null)
            {
                ret = defaultVal;
            }
            return ret;
        }

        /**
         * 사용할 수 있는 Text asset을 반환합니다. Text asset 경로를 받아 메모리에서 검색합니다. 없으면 새로운 TextAsset 인스턴스를 생성해서 반환합니다.
         * @parm assetPath
         * @return
         */
        public static TextAsset LoadNecessaryTextAsset(string assetPath)
        {
            TextAsset ret = LoadAssetAtPath<TextAsset>(assetPath);
            if (ret == null)
            {
                // A miss yields a new TextAsset held only in memory, so callers get a non-null
                // object instead of null.
                ret = new TextAsset();
            }
            return ret;
        }

        /// <summary>
        /// A fixed number with no setter; widths cannot be changed through this class.
        /// </summary>
        public static float fieldWidth
        {
            get
            {
                return 100f;
            }
        }

        /// <summary>
        /// Also a constant; every read gives the same number.
        /// </summary>
        public static float labelWidth
        {
            get
            {
                return 20f;
            }
        }

        /// <summary>
        /// Always returns true and ignores value, so code that draws a fade group's contents only
        /// when this is true always draws them.
        /// </summary>
        public static bool BeginFadeGroup(float value)
        {
            return true;
        }

        /// <summary>
        /// Horizontal begins return a zero-sized Rect at the origin and open no group, so a missing
        /// or extra EndHorizontal causes no error.
        /// </summary>
        public static Rect BeginHorizontal(params GUILayoutOption[] options)
        {
            return new Rect();
        }

        public static Rect BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            return new Rect();
        }

        /// <summary>
        /// Every BeginScrollView overload returns scrollPosition unchanged, so a caller that stores
        /// the result keeps its position. The style and always-show arguments are ignored.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollBar, GUIStyle verticalScrollBar, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollBar, GUIStyle verticalScrollBar, GUIStyle background, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        /// <summary>
        /// Returns toggle unchanged, so the group's enabled state stays whatever the caller already
        /// holds.
        /// </summary>
        public static bool BeginToggleGroup(GUIContent label, bool toggle)
        {
            return toggle;
        }

        public static bool BeginToggleGroup(string label, bool toggle)
        {
            return toggle;
        }

        /// <summary>
        /// Works like the horizontal begins: an empty Rect and no state.
        /// </summary>
        public static Rect BeginVertical(params GUILayoutOption[] options)
        {
            return new Rect();
        }

        public static Rect BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            return new Rect();
        }

        /// <summary>
        /// Returns value as passed. The same pass-through holds for the Color, Curve, Float, Int,
        /// Rect and Vector field overloads below; for example, ColorField gives back the color it
        /// was handed.
        /// </summary>
        public static Bounds BoundsField(Bounds value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Bounds BoundsField(GUIContent label, Bounds value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Bounds BoundsField(string label, Bounds value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Color ColorField(Color color, params GUILayoutOption[] options)
        {
            return color;
        }

        public static Color ColorField(GUIContent label, Color color, params GUILayoutOption[] options)
        {
            return color;
        }

        public static Color ColorField(string label, Color color, params GUILayoutOption[] options)
        {
            return color;
        }

        public static AnimationCurve CurveField(AnimationCurve value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static AnimationCurve CurveField(GUIContent label, AnimationCurve value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static AnimationCurve CurveField(string label, AnimationCurve value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static AnimationCurve CurveField(AnimationCurve value, Color color, Rect ranges, params GUILayoutOption[] options)
        {
            return value;
        }

        public static AnimationCurve CurveField(GUIContent label, AnimationCurve value, Color color, Rect ranges, params GUILayoutOption[] options)
        {
            return value;
        }

        public static AnimationCurve CurveField(string label, AnimationCurve value, Color color, Rect ranges, params GUILayoutOption[] options)
        {
            return value;
        }

        /// <summary>
        /// The End calls have empty bodies, so none of them needs a matching Begin call.
        /// </summary>
        public static void EndFadeGroup()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void EndScrollView()
        {
        }

        public static void EndToggleGroup()
        {
        }

        public static void EndVertical()
        {
        }

        /// <summary>
        /// Returns enumValue as passed, with no flags added or cleared; the label and style are
        /// ignored.
        /// </summary>
        public static System.Enum EnumMaskField(System.Enum enumValue, params GUILayoutOption[] options)
        {
            return enumValue;
        }

        public static System.Enum EnumMaskField(string label, System.Enum enumValue, params GUILayoutOption[] options)
        {
            return enumValue;
        }

        public static System.Enum EnumMaskField(System.Enum enumValue, GUIStyle style, params GUILayoutOption[] options)
        {
            return enumValue;
        }

        public static System.Enum EnumMaskField(GUIContent label, System.Enum enumValue, params GUILayoutOption[] options)
        {
            return enumValue;
        }

        public static System.Enum EnumMaskField(GUIContent label, System.Enum enumValue, GUIStyle style, params GUILayoutOption[] options)
        {
            return enumValue;
        }

        public static System.Enum EnumMaskField(string label, System.Enum enumValue, GUIStyle style, params GUILayoutOption[] options)
        {
            return enumValue;
        }

        /// <summary>
        /// Returns selected unchanged, so the chosen enum member stays as the caller stored it.
        /// </summary>
        public static System.Enum EnumPopup(System.Enum selected, params GUILayoutOption[] options)
        {
            return selected;
        }

        public static System.Enum EnumPopup(GUIContent label, System.Enum selected, params GUILayoutOption[] options)
        {
            return selected;
        }

        public static System.Enum EnumPopup(string label, System.Enum selected, params GUILayoutOption[] options)
        {
            return selected;
        }

        public static System.Enum EnumPopup(System.Enum selected, GUIStyle style, params GUILayoutOption[] options)
        {
            return selected;
        }

        public static System.Enum EnumPopup(GUIContent label, System.Enum selected, GUIStyle style, params GUILayoutOption[] options)
        {
            return selected;
        }

        public static System.Enum EnumPopup(string label, System.Enum selected, GUIStyle style, params GUILayoutOption[] options)
        {
            return selected;
        }

        /// <summary>
        /// Returns value as given; no parsing, rounding or range check takes place in any overload.
        /// </summary>
        public static float FloatField(float value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static float FloatField(GUIContent label, float value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static float FloatField(string label, float value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static float FloatField(float value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        public static float FloatField(GUIContent label, float value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        public static float FloatField(string label, float value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        /// <summary>
        /// Returns the given fold state, so a foldout stays open or closed exactly as the caller
        /// stored it.
        /// </summary>
        public static bool Foldout(bool foldout, GUIContent content)
        {
            return foldout;
        }

        public static bool Foldout(bool foldout, string content)
        {
            return foldout;
        }

        public static bool Foldout(bool foldout, GUIContent content, GUIStyle style)
        {
            return foldout;
        }

        public static bool Foldout(bool foldout, string content, GUIStyle style)
        {
            return foldout;
        }

        /// <summary>
        /// Every GetControlRect overload returns a zero-sized Rect at the origin, whatever height
        /// or label flag is asked for. For example, a height of 18 still gives a Rect of height 0.
        /// </summary>
        public static Rect GetControlRect(params GUILayoutOption[] options)
        {
            return new Rect();
        }

        public static Rect GetControlRect(bool hasLabel, params GUILayoutOption[] options)
        {
            return new Rect();
        }

        public static Rect GetControlRect(bool hasLabel, float height, params GUILayoutOption[] options)
        {
            return new Rect();
        }

        public static Rect GetControlRect(bool hasLabel, float height, GUIStyle style, params GUILayoutOption[] options)
        {
            return new Rect();
        }

        /// <summary>
        /// Returns foldout unchanged; the target objects, even null or empty, are never read.
        /// </summary>
        public static bool InspectorTitlebar(bool foldout, Object[] targetObjs)
        {
            return foldout;
        }

        public static bool InspectorTitlebar(bool foldout, Object targetObj)
        {
            return foldout;
        }

        public static int IntField(int value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static int IntField(GUIContent label, int value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static int IntField(string label, int value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static int IntField(int value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        public static int IntField(GUIContent label, int value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        public static int IntField(string label, int value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        /// <summary>
        /// Returns selectedValue without checking it against optionValues. A value missing from
        /// that array, such as 7 when optionValues is {1, 2, 3}, comes back as 7.
        /// </summary>
        public static int IntPopup(int selectedValue, GUIContent[] displayedOptions, int[] optionValues, params GUILayoutOption[] options)
        {
            return selectedValue;
        }

        public static int IntPopup(int selectedValue, string[] displayedOptions, int[] optionValues, params GUILayoutOption[] options)
        {
            return selectedValue;
        }

        public static int IntPopup(GUIContent label, int selectedValue, GUIContent[] displayedOptions, int[] optionValues, params GUILayoutOption[] options)
        {
            return selectedValue;
        }

        public static int IntPopup(string label, int selectedValue, string[] displayedOptions, int[] optionValues, params GUILayoutOption[] options)
        {
            return selectedValue;
        }

        public static int IntPopup(int selectedValue, string[] displayedOptions, int[] optionValues, GUIStyle style, params GUILayoutOption[] options)
        {
            return selectedValue;
        }

        public static int IntPopup(GUIContent label, int selectedValue, GUIContent[] displayedOptions, int[] optionValues, GUIStyle style, params GUILayoutOption[] options)
        {
            return selectedValue;
        }

        public static int IntPopup(string label, int selectedValue, string[] displayedOptions, int[] optionValues, GUIStyle style, params GUILayoutOption[] options)
        {
            return selectedValue;
        }

        /// <summary>
        /// No clamping to the range: value 15 with leftValue 0 and rightValue 10 returns 15, and a
        /// reversed range is accepted as well.
        /// </summary>
        public static int IntSlider(int value, int leftValue, int rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        public static int IntSlider(GUIContent label, int value, int leftValue, int rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        public static int IntSlider(string label, int value, int leftValue, int rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        /// <summary>
        /// Every LabelField overload has an empty body and draws nothing.
        /// </summary>
        public static void LabelField(GUIContent label, params GUILayoutOption[] options)
        {
        }

        public static void LabelField(string label, params GUILayoutOption[] options)
        {
        }

        public static void LabelField(GUIContent label, GUIContent label2, params GUILayoutOption[] options)
        {
        }

        public static void LabelField(string label, string label2, params GUILayoutOption[] options)
        {
        }

        public static void LabelField(GUIContent label, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void LabelField(GUIContent label, GUIContent label2, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void LabelField(string label, string label2, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        /// <summary>
        /// Returns layer without checking that it is a valid layer index; 40 passes through as 40.
        /// </summary>
        public static int LayerField(int layer, params GUILayoutOption[] options)
        {
            return layer;
        }

        public static int LayerField(GUIContent label, int layer, params GUILayoutOption[] options)
        {
            return layer;
        }

        public static int LayerField(string label, int layer, params GUILayoutOption[] options)
        {
            return layer;
        }

        public static int LayerField(int layer, GUIStyle style, params GUILayoutOption[] options)
        {
            return layer;
        }

        public static int LayerField(GUIContent label, int layer, GUIStyle style, params GUILayoutOption[] options)
        {
            return layer;
        }

        public static int LayerField(string label, int layer, GUIStyle style, params GUILayoutOption[] options)
        {
            return layer;
        }

        /// <summary>
        /// Returns the mask bits as passed, even bits beyond the count of displayedOptions. For
        /// example, mask 8 with two options stays 8.
        /// </summary>
        public static int MaskField(int mask, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return mask;
        }

        public static int MaskField(GUIContent label, int mask, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return mask;
        }

        public static int MaskField(string label, int mask, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return mask;
        }

        public static int MaskField(int mask, GUIStyle style, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return mask;
        }

        public static int MaskField(GUIContent label, int mask, GUIStyle style, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return mask;
        }

        public static int MaskField(string label, int mask, GUIStyle style, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return mask;
        }

        /// <summary>
        /// minValue and maxValue are passed by ref but never assigned, so the caller's variables
        /// keep their values. This holds even when minValue exceeds maxValue or lies outside the
        /// limits.
        /// </summary>
        public static void MinMaxSlider(ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options)
        {
        }

        public static void MinMaxSlider(GUIContent label, ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options)
        {
        }

        /// <summary>
        /// Returns obj without checking it against objType or allowSceneObjects, so an object of
        /// another type passes through unchanged.
        /// </summary>
        public static Object ObjectField(Object obj, System.Type objType, bool allowSceneObjects, params GUILayoutOption[] options)
        {
            return obj;
        }

        public static Object ObjectField(GUIContent label, Object obj, System.Type objType, bool allowSceneObjects, params GUILayoutOption[] options)
        {
            return obj;
        }

        public static Object ObjectField(string label, Object obj, System.Type objType, bool allowSceneObjects, params GUILayoutOption[] options)
        {
            return obj;
        }

        /// <summary>
        /// Returns the password string as passed; nothing is masked or stored here.
        /// </summary>
        public static string PasswordField(string password, params GUILayoutOption[] options)
        {
            return password;
        }

        public static string PasswordField(GUIContent label, string password, params GUILayoutOption[] options)
        {
            return password;
        }

        public static string PasswordField(string label, string password, params GUILayoutOption[] options)
        {
            return password;
        }

        public static string PasswordField(string password, GUIStyle style, params GUILayoutOption[] options)
        {
            return password;
        }

        public static string PasswordField(GUIContent label, string password, GUIStyle style, params GUILayoutOption[] options)
        {
            return password;
        }

        public static string PasswordField(string label, string password, GUIStyle style, params GUILayoutOption[] options)
        {
            return password;
        }

        /// <summary>
        /// Returns selectedIndex without checking it against the length of displayedOptions, so -1
        /// or an index past the end comes back as it is.
        /// </summary>
        public static int Popup(int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options)
        {
            return selectedIndex;
        }

        public static int Popup(int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return selectedIndex;
        }

        public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options)
        {
            return selectedIndex;
        }

        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options)
        {
            return selectedIndex;
        }

        public static int Popup(int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options)
        {
            return selectedIndex;
        }

        public static int Popup(int selectedIndex, GUIContent[] displayedOptions, GUIStyle style, params GUILayoutOption[] options)
        {
            return selectedIndex;
        }

        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, GUIStyle style, params GUILayoutOption[] options)
        {
            return selectedIndex;
        }

        public static int Popup(string label, int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options)
        {
            return selectedIndex;
        }

        /// <summary>
        /// Each PrefixLabel overload has an empty body: no label is drawn and following controls
        /// are not shifted.
        /// </summary>
        public static void PrefixLabel(GUIContent label)
        {
        }

        public static void PrefixLabel(string label)
        {
        }

        public static void PrefixLabel(GUIContent label, GUIStyle style)
        {
        }

        public static void PrefixLabel(string label, GUIStyle style)
        {
        }

        public static void PrefixLabel(GUIContent label, GUIStyle followingStyle, GUIStyle labelStyle)
        {
        }

        public static void PrefixLabel(string label, GUIStyle followingStyle, GUIStyle labelStyle)
        {
        }

        public static Rect RectField(Rect value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Rect RectField(GUIContent label, Rect value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Rect RectField(string label, Rect value, params GUILayoutOption[] options)
        {
            return value;
        }

        /// <summary>
        /// Draws nothing; the text is not read.
        /// </summary>
        public static void SelectableLabel(string text, params GUILayoutOption[] options)
        {
        }

        public static void SelectableLabel(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        /// <summary>
        /// Like IntSlider, value is not clamped: 1.5 with a range of 0 to 1 returns 1.5.
        /// </summary>
        public static float Slider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        public static float Slider(GUIContent label, float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        /// <summary>
        /// Adds no spacing and returns at once.
        /// </summary>
        public static void Space()
        {
        }

        /// <summary>
        /// Returns tag as passed, without checking it against any defined tags.
        /// </summary>
        public static string TagField(string tag, params GUILayoutOption[] options)
        {
            return tag;
        }

        public static string TagField(GUIContent label, string tag, params GUILayoutOption[] options)
        {
            return tag;
        }

        public static string TagField(string label, string tag, params GUILayoutOption[] options)
        {
            return tag;
        }

        public static string TagField(string tag, GUIStyle style, params GUILayoutOption[] options)
        {
            return tag;
        }

        public static string TagField(GUIContent label, string tag, GUIStyle style, params GUILayoutOption[] options)
        {
            return tag;
        }

        public static string TagField(string label, string tag, GUIStyle style, params GUILayoutOption[] options)
        {
            return tag;
        }

        /// <summary>
        /// Returns text unchanged, null included, and the same holds for the TextField overloads.
        /// </summary>
        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return text;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static string TextField(GUIContent label, string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static string TextField(string label, string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return text;
        }

        public static string TextField(GUIContent label, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return text;
        }

        public static string TextField(string label, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return text;
        }

        /// <summary>
        /// Returns value unchanged, so a toggle never flips through this call; the ToggleLeft
        /// overloads behave the same way.
        /// </summary>
        public static bool Toggle(bool value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool Toggle(GUIContent label, bool value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool Toggle(string label, bool value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool Toggle(bool value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool Toggle(GUIContent label, bool value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool Toggle(string label, bool value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool ToggleLeft(GUIContent label, bool value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool ToggleLeft(string label, bool value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool ToggleLeft(GUIContent label, bool value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool ToggleLeft(string label, bool value, GUIStyle style, params GUILayoutOption[] options)
        {
            return value;
        }

        /// <summary>
        /// Returns value unchanged. Vector2Field and Vector3Field take a GUIContent or string
        /// label, while Vector4Field takes only a string label.
        /// </summary>
        public static Vector2 Vector2Field(GUIContent label, Vector2 value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Vector2 Vector2Field(string label, Vector2 value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Vector3 Vector3Field(GUIContent label, Vector3 value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Vector3 Vector3Field(string label, Vector3 value, params GUILayoutOption[] options)
        {
            return value;
        }

        public static Vector4 Vector4Field(string label, Vector4 value, params GUILayoutOption[] options)
        {
            return value;
        }

        #endregion

    }
}
