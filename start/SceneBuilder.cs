// The start's scene 0 (host side, not part of the game): the objects, components, tags, inspector values and
// button wiring that the scripts in src/ look up, plus the prefabs.
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Lean.Touch;

public static class SceneBuilder
{
    // The map frame: Map-local units are metres east/north of the map origin (12.97584 E, 47.78088 N).
    // Screen point of a map position (mx, my) in metres: MapOrigin + MapScale * (mx, my).
    public static readonly Vector3 MapOrigin = new Vector3(6, 426, 0);
    public const float MapScale = 0.356f;

    // The root of the scene built last (a New Game reload builds a new one).
    public static Transform root;
    static GameObject poiPrefab;

    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static GameObject Tagged(GameObject go, string tag)
    {
        go.tag = tag;
        return go;
    }

    static Text Label(string name, Transform parent, bool active = true)
    {
        return Ui(name, parent, active).AddComponent<Text>();
    }

    static Button Btn(string name, Transform parent, UnityAction onClick, bool active = true)
    {
        var button = Ui(name, parent, active).AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    // Gives an object the map frame (the Map's position and scale on the 1080x1920 screen).
    static GameObject MapFrame(GameObject go)
    {
        go.transform.localPosition = MapOrigin;
        go.transform.localScale = new Vector3(MapScale, MapScale, 1);
        return go;
    }

    static GameObject Prefab(string path)
    {
        var go = new GameObject(path, typeof(RectTransform));
        EngineHost.RegisterPrefab(path, go);
        return go;
    }

    // The three prompt prefabs and the place prefab (active, used as GameManager.poiGameObject).
    public static void RegisterPrefabs()
    {
        var prompt = Prefab("DefaultPrompt");
        Label("message", prompt.transform);
        var buttons = Ui("buttons", prompt.transform);
        Label("text", Btn("decline", buttons.transform, null).transform);
        Label("text", Btn("accept", buttons.transform, null).transform);
        prompt.AddComponent<Prompt>();
        prompt.AddComponent<DisableDefMsgPmptOnClick>();

        var message = Prefab("DefaultMessage");
        Label("message", message.transform);
        message.AddComponent<Button>();
        message.AddComponent<DisableDefMsgPmptOnClick>();

        var messageAsPrompt = Prefab("DefaultMessageAsPrompt");
        Label("message", messageAsPrompt.transform);
        messageAsPrompt.AddComponent<Button>();
        messageAsPrompt.AddComponent<MessageAsPrompt>();
        messageAsPrompt.AddComponent<DisableDefMsgPmptOnClick>();

        poiPrefab = Prefab("PointOfInterest");
        poiPrefab.AddComponent<PointOfInterest>();
    }

    // Scene 0's builder: r is the scene's inactive root; components are added after parenting.
    public static void Build(Transform r, string serverUrl)
    {
        root = r;
        RenderSettings.skybox = new Material();

        var gmGo = Tagged(Obj("GameManager", r), "GameManager");
        var gm = gmGo.AddComponent<GameManager>();
        gmGo.AddComponent<InitializeApp>();
        gmGo.AddComponent<DataHandler>();
        var remote = gmGo.AddComponent<RemoteServer>();
        var audio = gmGo.AddComponent<AudioManager>();
        gmGo.AddComponent<TextureManager>();
        gmGo.AddComponent<LocalDevice>();
        gmGo.AddComponent<DiskSpace>();
        if (serverUrl != null)
        {
            string url = serverUrl.TrimEnd('/') + "/";
            remote.urlRoot = url;
            remote.urlVersion = url + "version.txt";
            remote.urlThumbnails = url + "thumbnails/";
            remote.urlTextures = url + "textures/";
        }
        audio.transitionTime = 2;
        foreach (FieldInfo f in typeof(AudioManager).GetFields())
        {
            if (f.FieldType == typeof(AudioSource) && f.Name != "currentMusic")
            {
                var source = Obj(f.Name, gmGo.transform).AddComponent<AudioSource>();
                source.clip = new AudioClip { name = f.Name };
                f.SetValue(audio, source);
            }
            if (f.FieldType == typeof(AudioMixerSnapshot))
            {
                string mixer = f.Name.StartsWith("music") ? "Music" : f.Name.StartsWith("sounds") ? "Sounds" : "Channels";
                f.SetValue(audio, new AudioMixerSnapshot { name = f.Name, mixer = mixer });
            }
        }
        audio.currentMusic = audio.startMenuLoop;

        var player = Tagged(Obj("Player", r), "Player");
        var ui = player.AddComponent<UserInterface>();
        player.AddComponent<UserOptions>();
        player.AddComponent<LeanPitchYawSmooth>();
        Tagged(Obj("Camera", player.transform), "MainCamera").AddComponent<Camera>();
        gm.user = player;
        gm.poiGameObject = poiPrefab;

        var input = Tagged(Obj("UserDeviceInput", r), "UserDeviceInput").AddComponent<UserDeviceInput>();
        input.user = player;
        var loc = Tagged(Obj("UserLocation", r), "UserLocation").AddComponent<UserLocation>();
        var quest = Tagged(Obj("Quest", r), "Quest").AddComponent<Quest>();
        quest.maxDistanceToFinish = 30;
        loc.quest = quest;

        var particlesGo = Tagged(Obj("Particles", r), "ParticlesTag");
        var particles = particlesGo.AddComponent<Particles>();
        particles.snow = Obj("snow", particlesGo.transform);
        particles.rain = Obj("rain", particlesGo.transform);
        particles.leafs = Obj("leafs", particlesGo.transform);
        particles.fireworks = Obj("fireworks", particlesGo.transform);
        particles.fireworks.AddComponent<ParticleSystem>();
        particles.fireworksTargetCenter = Obj("fireworksTarget", particlesGo.transform);
        particles.fireworksTargetCenter.AddComponent<BoxCollider>();
        particles.fireworkDuration = 5;

        Tagged(Obj("AllPointsOfInterest", r), "AllPointsOfInterestTag");
        Tagged(Obj("Background", r), "Background").AddComponent<BackgroundExposure>();
        Obj("EventSystem", r).AddComponent<EventSystem>();

        // The canvas (screen space overlay, world units = screen pixels); later children draw on top.
        var canvas = Tagged(Ui("Canvas", r), "UICanvasTag");
        canvas.AddComponent<Canvas>();
        var c = canvas.transform;

        var pano = Tagged(Ui("PanoramaPanel", c), "PanoramaPanelTag");
        var timerGo = Ui("TimerPanel", pano.transform, false);
        var timer = timerGo.AddComponent<Timer>();
        timer.circularImage = Ui("circularImage", timerGo.transform).AddComponent<Image>();
        timer.timerText = Label("timerText", timerGo.transform);
        timer.userInput = input;
        timer.totalTime = 15;
        var toQuest = Btn("panoramaToQuestButton", pano.transform, gm.RunQuest, false);
        var shortToggle = Btn("shortPanoramaToggle", pano.transform, null);
        var shortPanorama = shortToggle.gameObject.AddComponent<ShortPanoramaToggle>();
        shortPanorama.timer = timer;
        shortToggle.onClick.AddListener(shortPanorama.ToggleShort);
        Btn("gyroSwipeToggle", pano.transform, input.GyroSwipeToggle);

        var markerMap = Tagged(Ui("MarkerMapPanel", c), "MarkerMapPanelTag");
        var mapGo = MapFrame(Tagged(Ui("Map", markerMap.transform), "Map"));
        var map = mapGo.AddComponent<Map>();
        var raycast = mapGo.AddComponent<MarkerGraphicRaycast>();
        map.rect = (RectTransform)mapGo.transform;
        var ghost = Ui("markerGhost", mapGo.transform);
        map.poiDebugMarker = (RectTransform)Ui("poiDebugMarker", mapGo.transform, false).transform;
        var areaGo = Ui("area", mapGo.transform, false);
        areaGo.AddComponent<Area>().map = map;
        map.area = (RectTransform)areaGo.transform;
        var markerGo = Tagged(Ui("marker", MapFrame(Ui("markerFrame", markerMap.transform)).transform, false), "Marker");
        markerGo.transform.localPosition = new Vector3(1500, 1500, 0);
        var markerButton = markerGo.AddComponent<Button>();
        markerGo.AddComponent<Image>();
        markerGo.AddComponent<Marker>().ghost = ghost;
        markerGo.AddComponent<LeanTranslateSmooth>();
        var drag = markerGo.AddComponent<DragTarget>();
        drag.isMarker = true;
        drag.pcTestingEnabled = true;
        markerButton.onClick.AddListener(map.ToggleFingerTap);
        raycast.marker = (RectTransform)markerGo.transform;
        raycast.markerGhost = ghost;
        map.marker = markerGo;
        var markerArrow = Ui("markerArrow", markerMap.transform, false);
        markerArrow.AddComponent<Image>();
        markerArrow.AddComponent<ArrowOverlay>();
        var markerOK = Btn("buttonMarkerOK", markerMap.transform, null, false);
        var markerMapHint = Label("markerMapHint", markerMap.transform, false);
        map.resultPanel = Ui("resultPanel", markerMap.transform, false);
        Label("resultText", map.resultPanel.transform);
        var resultPanel = map.resultPanel.AddComponent<ResultPanel>();
        map.resultPanel.AddComponent<PanelTimeout>();
        resultPanel.buttonMapWeiterGO = Btn("buttonMapWeiterGO", markerMap.transform, map.ContinueToNextScreen, false).gameObject;
        map.leanTap = Ui("leanTap", markerMap.transform, false);
        var backButton = Btn("backButton", markerMap.transform, null, false);
        map.markerDebugText = Label("markerDebugText", markerMap.transform, false);

        var quizOrQuest = Tagged(Ui("QuizOrQuestPanel", c), "QuizOrQuestPanelTag");
        Ui("quizScore", Btn("quizButton", quizOrQuest.transform, gm.RunQuiz).transform);
        Ui("questScore", Btn("questButton", quizOrQuest.transform, loc.InititalizeQuest).transform);
        var quizQuestBack = Btn("quizQuestBack", quizOrQuest.transform, gm.RunSelectionScreenButton, false);

        var quizPanel = Tagged(Ui("QuizPanel", c), "QuizPanelTag");
        var questionPanel = Tagged(Ui("QuizQuestionPanel", quizPanel.transform), "Quiz");
        Label("question", questionPanel.transform);
        var answers = Ui("answers", questionPanel.transform);
        for (int i = 0; i < 4; i++)
        {
            var answer = Btn("answer" + i, answers.transform, null);
            Label("text", answer.transform);
            answer.gameObject.AddComponent<Answer>();
        }
        var info = Btn("questionInfo", quizPanel.transform, null, false);
        Label("text", info.transform);
        info.onClick.AddListener(info.gameObject.AddComponent<DisableQuestionInfoOnClick>().Disable);
        questionPanel.AddComponent<Quiz>().questionInfo = info.gameObject;

        var questMap = Tagged(Ui("QuestMapPanel", c), "QuestMapPanelTag");
        var quad = MapFrame(Ui("questMapQuad", questMap.transform));
        quest.questArea = Ui("questArea", quad.transform);
        quest.questArea.AddComponent<QuestArea>();
        loc.userLocationSymbol = (RectTransform)Ui("userLocationSymbol", quad.transform, false).transform;
        quest.questDistancePanel = Ui("questDistancePanel", questMap.transform);
        Ui("frame", quest.questDistancePanel.transform);
        Btn("questPoiThumbnail", quest.questDistancePanel.transform, gm.RunPanoramaQuestScreen).gameObject.AddComponent<RawImage>();
        quest.questDistanceText = Label("questDistanceText", questMap.transform).gameObject;
        quest.questBackButton = Btn("questBackButton", questMap.transform, gm.RunSelectionScreenButton, false).gameObject;
        quest.questFinishUI = Ui("questFinishUI", questMap.transform, false);
        Btn("questFinishContinue", quest.questFinishUI.transform, quest.QuestFinishedContinue);
        quest.panoramaToQuestButton = toQuest.gameObject;
        loc.gpsImage = Ui("gpsImage", questMap.transform);
        loc.gpsLocImage = Ui("gpsLocImage", questMap.transform);
        loc.questGPSDebug = Label("questGPSDebug", questMap.transform, false);
        Btn("overrideQuestFinish", questMap.transform, quest.OverrideQuestFinish);
        Btn("toggleDebugText", questMap.transform, loc.ToggleDebugText);

        var thumbPanel = Tagged(Ui("ThumbPanel", c), "ThumbPanelTag");
        var poiButtons = Ui("poiButtons", thumbPanel.transform);
        poiButtons.AddComponent<PoiSelectionScreen>();
        for (int i = 0; i < 5; i++)
        {
            var poiButton = Btn("poiButton" + i, poiButtons.transform, null).gameObject;
            poiButton.AddComponent<PoiButton>();
            poiButton.AddComponent<Animator>();
            poiButton.AddComponent<RawImage>();
            var stars = Ui("stars", poiButton.transform);
            for (int j = 0; j < 5; j++)
            {
                Ui("star" + j, stars.transform);
            }
            var quizIcon = Ui("quizIcon", poiButton.transform);
            quizIcon.AddComponent<Image>();
            Ui("quizMark", quizIcon.transform);
            var questIcon = Ui("questIcon", poiButton.transform);
            questIcon.AddComponent<Image>();
            Ui("questMark", questIcon.transform);
        }
        ui.mainHeadline = Label("mainHeadline", thumbPanel.transform);
        ui.secondaryMainText = Label("secondaryMainText", thumbPanel.transform);
        Label("levelText", thumbPanel.transform);
        var sixth = Btn("the6thButton", thumbPanel.transform, null);
        sixth.interactable = false;
        Ui("starIcon", sixth.transform);
        Label("starsText", sixth.transform);
        Btn("retryLevel", sixth.transform, gm.RetryLevel).gameObject.AddComponent<Text>();
        var nextLevel = Btn("nextLevel", sixth.transform, gm.NextLevel).gameObject;
        nextLevel.AddComponent<Animator>();
        nextLevel.AddComponent<Text>();

        var startPanel = Tagged(Ui("StartPanel", c), "StartPanel");
        var startButton = Btn("startButton", startPanel.transform, gm.CloseStartScreen);
        startButton.interactable = false;

        var footer = Tagged(Ui("FooterPanel", c), "FooterPanel");
        var loadSymbol = Ui("loadSymbol", footer.transform, false);
        Ui("spinner", loadSymbol.transform).AddComponent<LoadingSymbol>();
        Label("loadText", loadSymbol.transform);
        var dropdownGo = Ui("optionsDropdown", footer.transform);
        var dropdown = dropdownGo.AddComponent<Dropdown>();
        for (int i = 0; i < 7; i++)
        {
            dropdown.options.Add(new Dropdown.OptionData());
        }
        dropdownGo.AddComponent<DropdownHelper>();
        // The footer line, shown while one of the app's back buttons is (ButtonAppNav on each).
        var line = Ui("lineFooter", footer.transform, false).AddComponent<LineFooter>();
        line.buttonObjects = new[] { quizQuestBack.gameObject, quest.questBackButton };
        foreach (var nav in line.buttonObjects)
        {
            nav.AddComponent<ButtonAppNav>().line = line.gameObject;
        }

        var statsPanel = Ui("statsPanel", c, false);
        statsPanel.AddComponent<Stats>().dynStats = Label("dynStats", statsPanel.transform);
        Btn("statsClose", statsPanel.transform, () => statsPanel.SetActive(false));

        var debugText = Label("debugText", c);
        debugText.gameObject.AddComponent<DebugText>();
        debugText.gameObject.AddComponent<DebugMode>().debugModeOn = false;
        Ui("UI_overlay", c, false);
        var transitionOverlay = Ui("transitionOverlay", c, false);
        transitionOverlay.AddComponent<Image>();

        ui.statsPanel = statsPanel;
        ui.transitionOverlay = transitionOverlay;
        ui.startButton = startButton;
        ui.the6thButton = sixth;
        ui.backButton = backButton;
        ui.quizQuestBack = quizQuestBack;
        ui.marker = markerButton;
        ui.markerArrow = markerArrow;
        ui.buttonMarkerOK = markerOK.gameObject;
        ui.buttonColorGreen = new Color(0.3f, 0.75f, 0.3f, 1f);
        ui.buttonMapWeiterGO = resultPanel.buttonMapWeiterGO;
        ui.markerMapHint = markerMapHint.gameObject;
    }
}
