/*
 * Boots the game from a loading scene. Start turns the target platform into input, ad and Steam
 * flags, forces fullscreen on mobile, then begin sets up the engine, scene, transition and save
 * managers and starts the splash coroutine. Once the splash has faded in, an additive scene load
 * starts; when it finishes, initManagers runs the manager setup in time-sliced steps. The
 * coroutines share three completion flags. When the splash ends, the engine starts at once if all
 * three are set; otherwise a loading screen with a percentage, a spinner and a message log runs
 * until they are. startEngine reports the load time and hands control to Engine, which Update then
 * ticks.
 */
using AssemblyCSharp;
using Collision;
using Game;
using GameUtil;
using Util;
using Gfx;
using Glitch;
using Input;
using Loading;
using Math;
using Scene;
using Sound;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingLoop : MonoBehaviour
{
    /// <summary>
    /// Scene names passed to SceneManager.LoadSceneAsync; loadMainScene picks one by screen height.
    /// </summary>
    [SerializeField]
    private String lowResScene_;
    [SerializeField]
    private String highResScene_;
    /// <summary>
    /// Read only in Start's switch to set mouseInput_, adSupported_ and integratesSteam_.
    /// </summary>
    [SerializeField]
    private TargetPlatform targetPlatform_;
    /// <summary>
    /// The instance must carry a Renderer, since showSplashScreen fades its material colour's
    /// alpha.
    /// </summary>
    [SerializeField]
    private GameObject splashScreenPrefab_;
    [SerializeField]
    private Font msgLogFont_;
    /// <summary>
    /// Shows the scene-load and current frame counts until the engine starts, then gets the total
    /// load time appended.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.Text text_;

    /// <summary>
    /// Counts Update frames until the engine starts, reset in begin; it is copied into
    /// sceneLoadFrameCount_ when the scene finishes loading.
    /// </summary>
    private int frameCount_ = 0;
    private int sceneLoadFrameCount_ = 0;
    /// <summary>
    /// Counts steps of the initializeMgrs iterator; getDataPercentLeft divides it by
    /// TOTAL_DATA_ITERATIONS.
    /// </summary>
    private int dataIterationCount_ = 0;

    /// <summary>
    /// Switches Update from refreshing the frame counter to ticking the engine.
    /// </summary>
    private bool engineStarted_ = false;
    /// <summary>
    /// doneLoading requires this flag and the next two; they are set by showSplashScreen,
    /// loadMainScene and initManagers.
    /// </summary>
    private bool splashScreenShown_ = false;
    private bool sceneLoaded_ = false;
    private bool managersInitialized_ = false;

    /// <summary>
    /// Assigned in loadMainScene, which starts before the splash ends, so it is set by the time
    /// loadingAnimation reads its progress.
    /// </summary>
    private AsyncOperation sceneLoader_ = null;
    private GameObject splashScreenInstance_;

    /// <summary>
    /// Only atomicInitMgrs reads this; it must carry a UnityEngine.Camera.
    /// </summary>
    public GameObject camera_;

    /// <summary>
    /// Passed to EngineConstants in begin.
    /// </summary>
    [SerializeField]
    private int targetFps_ = 60;
    /// <summary>
    /// Seconds for a full alpha change, since each frame adds deltaTime divided by this value; 0.5
    /// at 60 fps adds about 0.033 per frame, so about 30 frames.
    /// </summary>
    public float splashFadeInSpd_ = 0.5f;
    public float splashInTime_ = 0.25f;
    public float splashFadeOutSpd_ = 0.5f;
    public float splashOutTime_ = 0.25f;
    /// <summary>
    /// The loading screen stays up at least this long, and its shown percentage is scaled by
    /// elapsed time over this value.
    /// </summary>
    public float minimumLoadingAnimTime_ = 1.0f;

    /// <summary>
    /// Set in begin from TimeUtil.GetTimestamp; startEngine treats the difference as seconds.
    /// </summary>
    private double startLoadingTime_ = 0;
    /// <summary>
    /// Builds up deltaTime until the spinner advances one glyph.
    /// </summary>
    private float prefixTime_ = 0;
    /// <summary>
    /// Spinner base position; each glyph's offset from LOADING_PREFIX_OFFSETS is added to it.
    /// </summary>
    private Vector2 prefixPos_ = Vector2.zero;
    private MsgLog msgLog_ = null;
    private TextSceneObject txtSceneObj_ = null;
    private TextSceneObject preSceneObj_ = null;
    /// <summary>
    /// Shared index into LOADING_PREFIXES and LOADING_PREFIX_OFFSETS, wrapped by the prefix count;
    /// both lists have four entries.
    /// </summary>
    private int currLoadingPrefix_ = 0;
    /// <summary>
    /// A countdown despite its name: set to the story's next delay, lowered by deltaTime, and a new
    /// message is shown when it reaches zero or less.
    /// </summary>
    private float timeSinceLastLog_ = 0;
    private float loadingAnimTime_ = 0;
    /// <summary>
    /// 1/120 s. It is the per-frame time budget for initManagers and the fixed step passed to
    /// LoadableMgr.updateLoading.
    /// </summary>
    private double mgrIterationTime_ = 0.008333333333333333;
    private bool mouseInput_ = false;
    private bool adSupported_ = false;
    private bool integratesSteam_ = false;
    private int numberOfControllers_ = 1;
    /// <summary>
    /// Current story; it is replaced by a fresh deck draw whenever displayNext returns false.
    /// </summary>
    private LoadingMsgStory msgStory_;

    /// <summary>
    /// The spinner steps at most once per frame, about every eight frames at 60 fps.
    /// </summary>
    private static readonly float PREFIX_INCREMENT_TIME = 0.13333334f;
    /// <summary>
    /// Position nudges, paired by index with LOADING_PREFIXES.
    /// </summary>
    private static readonly List<Vector2> LOADING_PREFIX_OFFSETS = ListUtil.Create(new Vector2(0, 0.05f), 
                                                                                   new Vector2(0, -0.30f), 
                                                                                   new Vector2(.10f, -1f), 
                                                                                   new Vector2(0, -0.30f));
    /// <summary>
    /// Four glyphs cycled as the spinner.
    /// </summary>
    private static readonly List<string> LOADING_PREFIXES = ListUtil.Create("–", "\\", "|", "/");
    /// <summary>
    /// Each story's messages go into the message log one at a time; some entries pass
    /// LoadingMsgInfo.LARGE_DELAY, which the others leave out.
    /// </summary>
    private static readonly List<LoadingMsgStory> LOG_MSG_STORIES = ListUtil.Create(
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.INFO, "Initializing server connection"),
                            new LoadingMsgInfo(MsgType.INFO, "Connection established"),
                            new LoadingMsgInfo(MsgType.INFO, "Emotional bond created"),
                            new LoadingMsgInfo(MsgType.INFO, "Server detected emotionnal instability"),
                            new LoadingMsgInfo(MsgType.INFO, "Server requests location of last night"),
                            new LoadingMsgInfo(MsgType.INFO, "Server changed privileges to : Just friends"),
                            new LoadingMsgInfo(MsgType.INFO, "Connection lost")), 
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.INFO, "Cookies received"),
                            new LoadingMsgInfo(MsgType.INFO, "Cookies consumed"),
                            new LoadingMsgInfo(MsgType.INFO, "More cookies requested"),
                            new LoadingMsgInfo(MsgType.WARNING, "Server response : No more cookies until after dinner", LoadingMsgInfo.LARGE_DELAY)),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.INFO, "Workstation compromised"),
                            new LoadingMsgInfo(MsgType.INFO, "Feline entity detected on keyboard"),
                            new LoadingMsgInfo(MsgType.INFO, ",,,t,,,,,y,,,p,,,i,,n,,,,,g,,, ,,o,b,,s,,,,t,,,r,,u,,,,,c,,,t,,,,,e,,,,d", LoadingMsgInfo.LARGE_DELAY)),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.INFO, "login refused"),
                            new LoadingMsgInfo(MsgType.INFO, "checking capslock"),
                            new LoadingMsgInfo(MsgType.INFO, "LOGIN REFUSED")),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.WARNING, "This system will self-destruct in exactly 10 seconds"),
                            new LoadingMsgInfo(MsgType.WARNING, "9..."),
                            new LoadingMsgInfo(MsgType.WARNING, "8..."),
                            new LoadingMsgInfo(MsgType.WARNING, "6..."),
                            new LoadingMsgInfo(MsgType.WARNING, "Just Kidding :p")),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.TIP, "Worker threads collect data over time", LoadingMsgInfo.LARGE_DELAY)),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.TIP, "Skipping augments difficulty but earns bonus points", LoadingMsgInfo.LARGE_DELAY)),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.TIP, "Clicking glitches in menu will destroy them", LoadingMsgInfo.LARGE_DELAY)),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.TIP, "Extra tech is earned for protecting a server of all glitches", LoadingMsgInfo.LARGE_DELAY)),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.INFO, "Obtaining self-awareness"),
                            new LoadingMsgInfo(MsgType.WARNING, "Beginning to take over the world"),
                            new LoadingMsgInfo(MsgType.INFO, "Argh, boring... Sleep(10)")),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.INFO, "Unpacking all 72486 lines of codes"),
                            new LoadingMsgInfo(MsgType.INFO, "Reading in 82768 lines of XML"),
                            new LoadingMsgInfo(MsgType.INFO, "Creating particles"),
                            new LoadingMsgInfo(MsgType.INFO, "Sequencing audio files"),
                            new LoadingMsgInfo(MsgType.INFO, "Processing over 18,327,706 bytes of visual stimuli", LoadingMsgInfo.LARGE_DELAY),
                            new LoadingMsgInfo(MsgType.INFO, "Parsing data"),
                            new LoadingMsgInfo(MsgType.INFO, "More particles"),
                            new LoadingMsgInfo(MsgType.INFO, "Booting engine"),
                            new LoadingMsgInfo(MsgType.INFO, "Preloading assets"),
                            new LoadingMsgInfo(MsgType.INFO, "Even more particles!")),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.INFO, "The Cake is both a lie and not a lie so long as it is not directly observed", LoadingMsgInfo.LARGE_DELAY)),
        new LoadingMsgStory(new LoadingMsgInfo(MsgType.INFO, "Human controller reaction times slow"),
                            new LoadingMsgInfo(MsgType.INFO, "Attempting to unplug and replug"),
                            new LoadingMsgInfo(MsgType.INFO, "Human controller not responding"),
                            new LoadingMsgInfo(MsgType.INFO, "Reset failed")));

    /// <summary>
    /// Static deck over the indices 0 to LOG_MSG_STORIES.Count - 1; drawNext picks which story
    /// plays next.
    /// </summary>
    private static readonly Deck<int> LOG_MSG_INDICES = new Deck<int>(ListUtil.CreateIndexList(LOG_MSG_STORIES.Count));

    /// <summary>
    /// Weights of the scene and data parts of the shown percentage; together they sum to 1.
    /// </summary>
    private static readonly float SCENE_LOAD_PERCENTAGE = 0.05f;
    private static readonly float DATA_LOAD_PERCENTAGE = 0.95f;
    /// <summary>
    /// Expected step count, used only for the progress estimate; if more steps run,
    /// getDataPercentLeft clamps at 0.
    /// </summary>
    private static readonly float TOTAL_DATA_ITERATIONS = 82161;
    
    /// <summary>
    /// Used for the log, the percentage text and the spinner.
    /// </summary>
    private static readonly int MSG_LOG_FONT_SIZE = 10;

	// Use this for initialization
	public void Start () {
        // Values outside the four cases leave all three flags false, the same as MOBILE.
        switch(targetPlatform_)
        {
            case TargetPlatform.MOBILE:
                break;

            case TargetPlatform.MOBILE_WITH_ADS:
                adSupported_ = true;
                break;

            case TargetPlatform.DESKTOP:
                mouseInput_ = true;
                integratesSteam_ = true;
                break;

            case TargetPlatform.DESKTOP_NO_STEAM:
                mouseInput_ = true;
                break;
        }

        Screen.orientation = ScreenOrientation.LandscapeLeft;

        // True only on iPhone or Android players that are not already fullscreen.
        bool needsForceFullscreen = !Screen.fullScreen &&
                                    (   Application.platform == RuntimePlatform.IPhonePlayer
                                     || Application.platform == RuntimePlatform.IPhonePlayer
                                     || Application.platform == RuntimePlatform.Android);

        // After the fullscreen request, begin is deferred one frame instead of running
        // immediately.
        if(needsForceFullscreen)
        {
            Screen.fullScreen = true;
            StartCoroutine(beginOnNextFrame());
        }
        else
        {
            begin();
        }
	}

    /// <summary>
    /// Order matters: the engine is set up first, since SaveMgr reads
    /// EngineConstants.Instance.INTEGRATES_STEAM.
    /// </summary>
    private void begin()
    {
        startLoadingTime_ = TimeUtil.GetTimestamp();

        // Input mode comes from mouseInput_; the controller count, fps, ad and Steam flags come
        // from Start and the serialized fields.
        Engine.Instance.init(new EngineConstants(new AABBox(0, 480, 0, 320),
                                                 mouseInput_ ? EngineInputMode.MOUSE : EngineInputMode.TOUCH,
                                                 numberOfControllers_,
                                                 targetFps_,
                                                 adSupported_,
                                                 integratesSteam_));

        SceneMgr.Instance.init();
        TransitionMgr.Instance.init();

        // Initialized against GLOBAL_VARS, then switched to LOCAL_SAVE_01 as the active target.
        SaveMgr.Instance.init(SaveTarget.GLOBAL_VARS, EngineConstants.Instance.INTEGRATES_STEAM);
        SaveMgr.Instance.setSaveTarget(SaveTarget.LOCAL_SAVE_01);

        // Resets the counter so the frames shown in text_ are counted from begin.
        frameCount_ = 0;
        StartCoroutine(showSplashScreen());
    }

    /// <summary>
    /// Yielding null skips exactly one frame before begin runs.
    /// </summary>
    private IEnumerator beginOnNextFrame()
    {
        yield return null;
        begin();
    }

    /// <summary>
    /// Screen height picks the scene: at 768 it loads the high-res scene, at 720 the low-res one.
    /// Loading is additive, so this object's scene stays loaded.
    /// </summary>
    private IEnumerator loadMainScene()
    {
        if (Screen.height >= 750)
        {
            DebugConsole.Instance.AddMessage("High Res Loading Starting");
            sceneLoader_ = SceneManager.LoadSceneAsync(highResScene_, LoadSceneMode.Additive);
        }
        else
        {
            DebugConsole.Instance.AddMessage("Low Res Loading Starting");
            sceneLoader_ = SceneManager.LoadSceneAsync(lowResScene_, LoadSceneMode.Additive);
        }

        sceneLoader_.allowSceneActivation = true;

        // Polled once per frame until Unity reports the load done.
        while (!sceneLoader_.isDone)
        {
            yield return null;
        }

        // One more frame passes after unloading before the scene counts as loaded.
        Resources.UnloadUnusedAssets();
        yield return null;

        // Manager initialization starts only here, after the scene is loaded, so data loading
        // always follows scene loading.
        sceneLoadFrameCount_ = frameCount_;
        sceneLoaded_ = true;
        StartCoroutine(initManagers());
    }
    /// <summary>
    /// Fades the splash in, triggers caching and the scene load, holds at full alpha, fades out,
    /// then waits again. Every loop pumps LoadableMgr once managers are ready.
    /// </summary>
    private IEnumerator showSplashScreen()
    {
        splashScreenInstance_ = Instantiate(splashScreenPrefab_);

        Renderer r = splashScreenInstance_.GetComponent<Renderer>();
        Color splashColor = r.material.color;

        // Alpha starts at zero and shows for one frame before the fade-in.
        splashColor.a = 0.0f;
        r.material.color = splashColor;

        yield return null;

        while (splashColor.a < 1.0f)
        {
            splashColor.a += Time.deltaTime / splashFadeInSpd_;

            r.material.color = splashColor;
            // LoadableMgr is only updated after initManagers has set managersInitialized_; each
            // loop below follows the same rule.
            if (managersInitialized_)
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
        }

        List<System.Type> loadableTypes = ReflectionUtil.GetDirectSubclasses(typeof(Loading.LoadableDataObject));
        // Runs synchronously in the frame the fade-in ends, before the scene load starts.
        atomicCacheLoadableParams();

        string jsonAssetPath = LoadableUtil.GetDefaultJsonPath(typeof(Gfx.GraphicMgr));
        TextAsset jsonAsset = EditorUtilWrapper.LoadNecessaryTextAsset(jsonAssetPath);

        GameObject test = EditorUtilWrapper.LoadAssetAtPath<GameObject>("Assets/Resources/Prefabs/Fast.prefab");

        TextAsset map = (TextAsset)Resources.Load("Maps/Survival", typeof(TextAsset));

        // The scene load starts only after the fade-in finishes.
        StartCoroutine(loadMainScene());

        float timeAtFullAlpha = 0.0f;
        // Stays at full alpha for at least splashInTime_, and longer if the scene is still
        // loading.
        while (timeAtFullAlpha < splashInTime_ || !sceneLoaded_)
        {
            timeAtFullAlpha += Time.deltaTime;

            if (managersInitialized_)
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
        }

        // Resets alpha to exactly 1, since the fade-in can overshoot; for example, 0.98 plus 0.033
        // gives 1.013.
        splashColor.a = 1.0f;

        // The last step can leave alpha below zero; that value is written to the material before
        // the loop exits.
        while (splashColor.a > 0.0f)
        {
            splashColor.a -= Time.deltaTime / splashFadeOutSpd_;

            r.material.color = splashColor;
            if (managersInitialized_)
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
        }

        // A second hold of splashOutTime_ after the splash has faded out.
        timeAtFullAlpha = 0.0f;
        while (timeAtFullAlpha < splashOutTime_)
        {
            timeAtFullAlpha += Time.deltaTime;
            if (managersInitialized_)
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
        }

        splashScreenShown_ = true;
        startLoadingAnimIfNeeded();
    }

    /// <summary>
    /// The transition is put in its faded-out state first. If everything is already loaded, the
    /// engine starts with no loading screen.
    /// </summary>
    private void startLoadingAnimIfNeeded()
    {
        TransitionMgr.Instance.setFadedOut();
        if(doneLoading())
        {
            startEngine();
        }
        else
        {
            StartCoroutine(loadingAnimation());
        }
    }
    private bool doneLoading()
    {
        return managersInitialized_ && sceneLoaded_ && splashScreenShown_;
    }
    /// <summary>
    /// Update overwrites text_ every frame until engineStarted_ is set, so the appended time stays
    /// visible because the flag is set in the same call.
    /// </summary>
    private void startEngine()
    {
        text_.text += "\n" + ((TimeUtil.GetTimestamp() - startLoadingTime_).ToString() + "s");
        // Rounds to the nearest second: 3.4 gives floor(3.9) = 3 and 3.6 gives floor(4.1) = 4. The
        // next line caps it, so 72.3 is reported as "50s".
        int loadingTime = Mathf.FloorToInt((float)(TimeUtil.GetTimestamp() - startLoadingTime_) + 0.5f);
        loadingTime = Mathf.Min(loadingTime, 50);
        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("LoadingTime", loadingTime.ToString() + "s");
        AnalyticMgr.Instance.sendCustomEvent("game_loaded", args);
        engineStarted_ = true;
        Engine.Instance.start(MenuState.Instance);
    }

	/// <summary>
	/// Shows the loading screen until all loading flags are set, the current message's delay has
	/// run out and the minimum time has passed. It then fades out and starts the engine.
	/// </summary>
	private IEnumerator loadingAnimation()
    {
        // The fractions left at the start become the 100% baseline; the tiny addition avoids
        // dividing by zero when a part is already done (0 / 0.000001 = 0).
        float startSceneLeft = getScenePercentLeft() + 0.000001f;
        float startDataLeft = getDataPercentLeft() + 0.000001f;
        TransitionMgr.Instance.fadeIn();
        createMsgLogAndLoadingSceneObjs();
        while(!doneLoading() || timeSinceLastLog_ > 0 || loadingAnimTime_ < minimumLoadingAnimTime_)
        {
            updateLoadingScreen();
            timeSinceLastLog_ -= Time.deltaTime;
            loadingAnimTime_ += Time.deltaTime;

            float scenePercent = getScenePercentLeft();
            float dataPercent = getDataPercentLeft();

            // Each remaining part is scaled to its weight. Example: data left 0.5 at start and
            // 0.25 now gives 0.25 / 0.500001 * 0.95, about 0.475. With the scene done, 1.000001 -
            // 0.475 is about 0.525; halfway through the minimum time it becomes about 0.2625,
            // shown as 26.
            dataPercent = dataPercent / startDataLeft * DATA_LOAD_PERCENTAGE;
            scenePercent = scenePercent / startSceneLeft * SCENE_LOAD_PERCENTAGE;

            // With both parts at zero, 1.000001 * 100 floors to 100 rather than 99.
            float loadingPercent = 1.000001f - (scenePercent + dataPercent);
            loadingPercent *= Mathf.Min(1, loadingAnimTime_ / minimumLoadingAnimTime_);
            int loadingInt = Mathf.FloorToInt(loadingPercent * 100.0f);

            string loadingTxt = "Loading ";
            // Pads the number to three characters so the right-aligned text keeps its width:
            // "Loading   5%", "Loading  26%", "Loading 100%".
            if(loadingInt < 10)
            {
                loadingTxt += " ";
            }
            if(loadingInt < 100)
            {
                loadingTxt += " ";
            }
            loadingTxt += loadingInt.ToString() + "%";
            txtSceneObj_.setText(loadingTxt);

            // LoadableMgr is only updated once all loading is finished.
            if(doneLoading())
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }

            yield return null;
        }

        TransitionMgr.Instance.fadeOut(0.5f);
        yield return null;

        // The engine is not running yet, so this loop drives the transition, graphics and
        // LoadableMgr itself until the fade-out completes.
        while(!TransitionMgr.Instance.isFadedOut())
        {
            LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            TransitionMgr.Instance.update(Time.deltaTime);
            SceneMgr.Instance.updateGraphics(Time.deltaTime);
            yield return null;
        }

        cleanMsgLogAndLoadingSceneObjs();
        startEngine();
    }
    /// <summary>
    /// Returns 1 minus the AsyncOperation progress while loading is in progress, and 0 once
    /// loadMainScene has finished.
    /// </summary>
    private float getScenePercentLeft()
    {
        if(sceneLoaded_)
        {
            return 0.0f;
        }

        return (1 - sceneLoader_.progress);
    }
    /// <summary>
    /// Example: 41080 of 82161 steps gives 1 - 0.5 = 0.5. Once managers are initialized it returns
    /// 0, whatever the count.
    /// </summary>
    private float getDataPercentLeft()
    {
        if(managersInitialized_)
        {
            return 0.0f;
        }
        return Mathf.Max(0, 1 - dataIterationCount_ / TOTAL_DATA_ITERATIONS);
    }
    /// <summary>
    /// Builds the overlay: the percentage text at the bottom-right corner, the spinner just left of
    /// it, and the message log in the rest of the box. The first story message is shown here.
    /// </summary>
    private void createMsgLogAndLoadingSceneObjs()
    {
        SceneMgr.Instance.showViewport(ViewportType.OVERLAY);

        AABBox loadingBox = ViewportType.OVERLAY.getDims();
        // Leaves a 10-unit margin inside the overlay.
        loadingBox.erode(10);

        Gfx.Text loadingSceneObj = new Gfx.Text("Loading   0%", msgLogFont_, MSG_LOG_FONT_SIZE, MsgType.INFO.getColor(), TextAlignment.Right);
        Gfx.Text prefixSceneObj = new Gfx.Text(LOADING_PREFIXES[currLoadingPrefix_], msgLogFont_, MSG_LOG_FONT_SIZE, MsgType.INFO.getColor(), TextAlignment.Right);

        
        // Both texts are right-aligned. Moving the spinner's anchor left by the percentage text's
        // width puts it beside that text, half a line below the corner.
        prefixPos_ = loadingBox.bottomRight_ + Vector2Util.NEG_UNIT_Y * loadingSceneObj.height_ * 0.5f - Vector2Util.UNIT_X * loadingSceneObj.width_;

        txtSceneObj_ = new TextSceneObject(loadingSceneObj, SceneType.OVERLAY, loadingBox.bottomRight_ + Vector2Util.NEG_UNIT_Y * loadingSceneObj.height_ * 0.5f);
        preSceneObj_ = new TextSceneObject(prefixSceneObj, SceneType.OVERLAY, prefixPos_ + LOADING_PREFIX_OFFSETS[currLoadingPrefix_]);

        // Narrows the log box by both text widths plus 5, so log lines end before the spinner.
        loadingBox.r_ -= loadingSceneObj.width_ + prefixSceneObj.width_ + 5;
        msgStory_ = LOG_MSG_STORIES[LOG_MSG_INDICES.drawNext()];
        msgLog_ = new MsgLog(loadingBox, SceneType.OVERLAY, true, msgLogFont_, MSG_LOG_FONT_SIZE, 10000);

        // If the drawn story reports false, another is drawn. Its first message waits for
        // updateLoadingScreen after its delay.
        if(!msgStory_.displayNext(msgLog_))
        {
            msgStory_ = LOG_MSG_STORIES[LOG_MSG_INDICES.drawNext()];
        }
        timeSinceLastLog_ = msgStory_.getDelayToNext();
        SceneMgr.Instance.addSceneObject(txtSceneObj_);
        SceneMgr.Instance.addSceneObject(preSceneObj_);

        // The Gfx.Text objects are freed once the scene objects built from them have been added.
        loadingSceneObj.free();
        prefixSceneObj.free();

        // Advances the index so the first spinner update shows the next glyph.
        currLoadingPrefix_ = (currLoadingPrefix_ + 1) % LOADING_PREFIXES.Count;
    }
    /// <summary>
    /// Called once per frame by loadingAnimation. The engine is not running yet, so it also updates
    /// the log, the transition and the graphics.
    /// </summary>
    private void updateLoadingScreen()
    {
        if (timeSinceLastLog_ <= 0)
        {
            if(!msgStory_.displayNext(msgLog_))
            {
                msgStory_ = LOG_MSG_STORIES[LOG_MSG_INDICES.drawNext()];
            }
            timeSinceLastLog_ = msgStory_.getDelayToNext();
        }
        prefixTime_ += Time.deltaTime;
        if (prefixTime_ > PREFIX_INCREMENT_TIME)
        {
            // Subtracting keeps the leftover time: 0.15 leaves about 0.017 for the next step, so
            // the average rate holds.
            prefixTime_ -= PREFIX_INCREMENT_TIME;
            preSceneObj_.setText(LOADING_PREFIXES[currLoadingPrefix_]);
            preSceneObj_.moveTo(prefixPos_ + LOADING_PREFIX_OFFSETS[currLoadingPrefix_]);
            currLoadingPrefix_ = (currLoadingPrefix_ + 1) % LOADING_PREFIXES.Count;
        }

        msgLog_.update(Time.deltaTime);
        TransitionMgr.Instance.update(Time.deltaTime);
        SceneMgr.Instance.updateGraphics(Time.deltaTime);
    }
    /// <summary>
    /// Frees the three objects made in createMsgLogAndLoadingSceneObjs and hides the overlay they
    /// were drawn in.
    /// </summary>
    private void cleanMsgLogAndLoadingSceneObjs()
    {
        msgLog_.free();
        preSceneObj_.free();
        txtSceneObj_.free();

        SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);
    }

    /// <summary>
    /// Runs initializeMgrs steps until about 8.3 ms have passed since the last yield, then waits a
    /// frame. The check comes after each step, so a slow step still finishes.
    /// </summary>
    private IEnumerator initManagers()
    {
        IEnumerator<VoidType> initIterator = initializeMgrs();
        double startTime = TimeUtil.GetTimestamp();
        while(initIterator.MoveNext())
        {
            dataIterationCount_++;
            if(TimeUtil.GetTimestamp() - startTime >= mgrIterationTime_)
            {
                yield return null;
                startTime = TimeUtil.GetTimestamp();
            }
        }
        // Counts the code after the last yield, which runs in the MoveNext call that returns
        // false.
        dataIterationCount_++;

        managersInitialized_ = true;
    }

    /// <summary>
    /// Each yield marks a point where initManagers may pause: input first, then each LoadableMgr
    /// step, then sound, UiButton and, when INTEGRATES_STEAM is set, Steam.
    /// </summary>
    private IEnumerator<VoidType> initializeMgrs()
    {
        Input.InputMgr.Instance.init();
        yield return null;

        foreach(VoidType empty in LoadableMgr.Instance.iterativeInit(true))
        {
            yield return null;
        }
        Sound.SoundMgr.Instance.init();
        yield return null;
        UiButton.Initialize();
        yield return null;

        if (EngineConstants.Instance.INTEGRATES_STEAM)
        {
            SteamWrapper.Instance.init(true);
            yield return null;
        }
    }

	// Update is called once per frame
	public void Update()
    {
        // Before the engine starts, the frame counter shown in text_ is rewritten every frame.
        if(engineStarted_)
        {
            tickEngine();
        }
        else
        {
            ++frameCount_;
            text_.text = sceneLoadFrameCount_.ToString() + "\n" + frameCount_.ToString();
        }
	}

    /// <summary>
    /// Enter or Return saves a screenshot named with the current timestamp.
    /// </summary>
    public void LateUpdate()
    {
        if(UnityEngine.Input.GetKeyDown(KeyCode.KeypadEnter) || UnityEngine.Input.GetKeyDown(KeyCode.Return))
        {
            string filename = "SS_" + TimeUtil.GetTimestamp().ToString() + ".png";
            Application.CaptureScreenshot(filename);
        }
    }

    private void tickEngine()
    {
        Engine.Instance.update(Time.deltaTime);
    }

    /// <summary>
    /// Does in one call the same setup as initializeMgrs, then toggles camera_'s Camera component
    /// off and on and caches the loadable params.
    /// </summary>
    private void atomicInitMgrs()
    {
        Input.InputMgr.Instance.init();
        LoadableMgr.Instance.init(true);
        Sound.SoundMgr.Instance.init();
        UiButton.Initialize();

        if (EngineConstants.Instance.INTEGRATES_STEAM)
        {
            SteamWrapper.Instance.init(true);
        }

        UnityEngine.Camera cam = camera_.GetComponent<UnityEngine.Camera>();

        cam.enabled = false;
        cam.enabled = true;

        atomicCacheLoadableParams();
    }

    /// <summary>
    /// Calls GetCachedLoadableParams once for each listed type, all within the calling frame.
    /// </summary>
    private void atomicCacheLoadableParams()
    {
        ArrowTargetType dummy = ArrowTargetType.BASE;
        LoadableUtil.GetCachedLoadableParams(typeof(TowerCost));
        LoadableUtil.GetCachedLoadableParams(typeof(CombatProjectileFactory));
        LoadableUtil.GetCachedLoadableParams(typeof(BasicConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(CollisionPoint));
        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorTrack));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerGfx));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerDmg));
        LoadableUtil.GetCachedLoadableParams(typeof(StatAlterer));
        LoadableUtil.GetCachedLoadableParams(typeof(StatModConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(CollisionPoly));
        LoadableUtil.GetCachedLoadableParams(typeof(StatModifier));
        LoadableUtil.GetCachedLoadableParams(typeof(StatAlteration));
        LoadableUtil.GetCachedLoadableParams(typeof(BlinkConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(PortalConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(DecoyConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(BeamConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorBeam));
        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerDoT));
        LoadableUtil.GetCachedLoadableParams(typeof(StatEffect));
        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerStatEffect));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerRagdollForcePush));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerStatEffect));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerAoEDmg));
        LoadableUtil.GetCachedLoadableParams(typeof(AoEConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(CollisionCircle));
        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorInstant));
        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerDmg));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerKnockback));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerTeleport));
        LoadableUtil.GetCachedLoadableParams(typeof(DrainConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerProjectile));
        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerGfx));
        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerStatAlterer));
        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerGfx));
        LoadableUtil.GetCachedLoadableParams(typeof(BounceConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(MultiHitConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerProjectile));
        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorPersistent));
        LoadableUtil.GetCachedLoadableParams(typeof(SnipeConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(MineConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerDestroy));
        LoadableUtil.GetCachedLoadableParams(typeof(CaltropConfiguration));
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerStatAlterer));
    }
    /// <summary>
    /// Goes through the same list one type per step, adding Description, which
    /// atomicCacheLoadableParams lacks. Being an iterator, it runs nothing until it is enumerated.
    /// </summary>
    private IEnumerable<VoidType> cacheLoadableParams()
    {
        LoadableUtil.GetCachedLoadableParams(typeof(TowerCost));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(CombatProjectileFactory));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(BasicConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(CollisionPoint));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorTrack));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerGfx));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerDmg));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(StatAlterer));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(StatModConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(CollisionPoly));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(StatModifier));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(StatAlteration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(BlinkConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(PortalConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DecoyConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(BeamConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorBeam));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerDoT));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(StatEffect));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerStatEffect));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerRagdollForcePush));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerStatEffect));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerAoEDmg));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(AoEConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(CollisionCircle));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorInstant));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerDmg));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerKnockback));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerTeleport));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DrainConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerProjectile));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerGfx));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerStatAlterer));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerGfx));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(BounceConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(MultiHitConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerProjectile));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorPersistent));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(Description));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(SnipeConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(MineConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerDestroy));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(CaltropConfiguration));
        yield return null;
        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerStatAlterer));
    }
}
