/*
 * Central controller for game flow and progress. Awake copies inspector flags into statics, builds
 * the storage paths and caches sibling components and tagged scene objects, many in static fields
 * that other classes read; Start hands control to InitializeApp's InitSequence. Each Run...Screen
 * method starts a transition, calls ClearScreen to deactivate the panels and then activates its
 * own. Stars earned in the current level live in currentStars, and UpdateStats writes them to
 * PlayerPrefs and lvlStats when levels change, retry or show the selection screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
  /// <summary>
  /// Set only when dontDestroyOnLoad is ticked; otherwise it stays null.
  /// </summary>
  public static GameManager instance = null;
  ///////// VERSION CONTROL ////////
  public static int localVersionNumber = 14;
  public bool dontDestroyOnLoad;
  public bool _PCTestingEnabled;
  public static bool pcTestingEnabled;
  public bool _PCTestingIsOnline;
  public static bool pcTestingIsOnline;
  public static int initialLevel = 1;


  public static int totalStars = 0;
  public static int defaultTotalStars = 12;

  public GameObject user;
  public GameObject poiGameObject;
  public static GameObject background0;
  public static GameObject startPanel;
  public static GameObject thumbPanel;
  public static GameObject panoramaPanel;
  public static GameObject markerMapPanel;
  public static GameObject quizOrQuestPanel;
  public static GameObject quizPanel;
  public static GameObject questMapPanel;
  public static GameObject timerPanel;
  public static GameObject mapQuad;
  public static GameObject questMapQuad;


  public static string dataPath;
  public static string rootPath;

  private InitializeApp initializeApp;
  private DataHandler dataHandler;
  private RemoteServer remoteServer;
  private UserInterface userInterface;
  private Quiz quiz;
  private Quest quest;
  private AudioManager audioManager;
  private UserDeviceInput userDeviceInput;
  private Particles particles;
  private TextureManager textureManager;

  public List<GameObject> allLevelPoiGoList = new List<GameObject>();
  /// <summary>
  /// Point-of-interest GameObjects of the loaded level; retry and button refresh read a
  /// PointOfInterest from each, so every entry must carry one.
  /// </summary>
  public List<GameObject> currentSet = new List<GameObject>();
  public List<int> currentSetIDList = new List<int>();


  public static bool reset;

  public static int currentLevel;
  public static string language;
  public static bool musicOn;
  public static bool soundsOn;
  public static int currentStars;
  /// <summary>
  /// Indexed by level number, so UpdateStats leaves index 0 unused; ResetStats and UpdateStats need
  /// at least six entries.
  /// </summary>
  public static List<int> lvlStats = new List<int>();
  public static int currentPoiID;
  /// <summary>
  /// Must be set before RunPanoramaScreen, RunPanoramaQuestScreen or RunQuest, which read its
  /// PointOfInterest.
  /// </summary>
  public static GameObject currentPOI;



  void Awake()
  {

    // Singleton setup only runs when dontDestroyOnLoad is ticked: the first GameManager becomes
    // instance, a later one destroys its own GameObject, and the kept one survives scene loads.
    if (dontDestroyOnLoad)
    {
      if (instance == null)
        instance = this;
      else if (instance != this)
        Destroy(gameObject);

      if (dontDestroyOnLoad)
        DontDestroyOnLoad(gameObject);
    }
    // The statics mirror the inspector values so other classes can read them without a GameManager
    // reference.
    pcTestingEnabled = _PCTestingEnabled;
    pcTestingIsOnline = _PCTestingIsOnline;


    // dataPath has a trailing slash so a file name can be appended directly; rootPath is the bare
    // persistent data folder.
    dataPath = Application.persistentDataPath + "/local/";
    rootPath = Application.persistentDataPath;

    Debug.Log("Data Path = '" + dataPath + "'.");


    // InitializeApp, DataHandler, RemoteServer, AudioManager and TextureManager must sit on this
    // same GameObject; each tag lookup chained to GetComponent throws if no active object carries
    // that tag.
    initializeApp = GetComponent<InitializeApp>();
    dataHandler = GetComponent<DataHandler>();
    remoteServer = GetComponent<RemoteServer>();
    quiz = GameObject.FindGameObjectWithTag("Quiz").GetComponent<Quiz>();
    quest = GameObject.FindGameObjectWithTag("Quest").GetComponent<Quest>();
    userInterface = user.GetComponent<UserInterface>();
    userDeviceInput = GameObject.FindGameObjectWithTag("UserDeviceInput").GetComponent<UserDeviceInput>();

    audioManager = GetComponent<AudioManager>();
    // FindWithTag only returns active objects, so every panel must be active when Awake runs;
    // ClearScreen hides them later.
    thumbPanel = GameObject.FindWithTag("ThumbPanelTag");
    background0 = GameObject.FindWithTag("Background");
    startPanel = GameObject.FindWithTag("StartPanel");
    panoramaPanel = GameObject.FindWithTag("PanoramaPanelTag");
    markerMapPanel = GameObject.FindWithTag("MarkerMapPanelTag");
    quizOrQuestPanel = GameObject.FindWithTag("QuizOrQuestPanelTag");
    quizPanel = GameObject.FindWithTag("QuizPanelTag");
    questMapPanel = GameObject.FindWithTag("QuestMapPanelTag");
    // Relies on hierarchy order: the timer is panoramaPanel's first child, and questMapQuad below
    // is questMapPanel's first child.
    timerPanel = panoramaPanel.transform.GetChild(0).gameObject;
    mapQuad = GameObject.FindWithTag("Map");
    particles = GameObject.FindWithTag("ParticlesTag").GetComponent<Particles>();
    textureManager = GetComponent<TextureManager>();
    questMapQuad = questMapPanel.transform.GetChild(0).gameObject;
  }

  void Start()
  {
    InitGame();
  }

  void InitGame()
  {
    Debug.Log("Init");

    // Started by method name on initializeApp, so the coroutine runs on that component and the
    // string must match the method InitSequence.
    initializeApp.StartCoroutine("InitSequence");

  }

  /// <summary>
  /// Only "de" and "en" update language, though any string is saved in PlayerPrefs and passed to
  /// both parses. Messages are parsed before quiz data, and the routine ends only after both, which
  /// DropdownHelper waits for before relabelling.
  /// </summary>
  public IEnumerator ChangeLanguage(string lang)
  {
    if (lang == "de")
    {
      language = lang;
    }
    if (lang == "en")
    {
      language = lang;
    }
    PlayerPrefs.SetString("language", lang);
    Debug.Log("Changed Language in player prefs to " + lang + ".");
    yield return dataHandler.JSONParseMessages(lang);
    yield return dataHandler.JSONParseQuizData(lang);
  }

  /// <summary>
  /// Flips musicOn and stores it as 1 or 0 under "music"; ToggleMusic is started without waiting,
  /// and one frame is yielded.
  /// </summary>
  public IEnumerator ChangeMusicSettings()
  {
    if (musicOn)
    {
      PlayerPrefs.SetInt("music", 0);
      musicOn = false;
      Debug.Log("Music is Off now");
    }
    else
    {
      PlayerPrefs.SetInt("music", 1);
      musicOn = true;
      Debug.Log("Music is On now");
    }
    StartCoroutine(audioManager.ToggleMusic());
    yield return null;
  }

  /// <summary>
  /// Same pattern as music, stored under "sounds".
  /// </summary>
  public IEnumerator ChangeSoundsSettings()
  {
    if (soundsOn)
    {
      PlayerPrefs.SetInt("sounds", 0);
      soundsOn = false;
      Debug.Log("Sounds Off");
    }
    else
    {
      PlayerPrefs.SetInt("sounds", 1);
      soundsOn = true;
      Debug.Log("Sounds On");
    }
    StartCoroutine(audioManager.ToggleSounds());
    yield return null;
  }


  /// <summary>
  /// Order matters: the local JSON is parsed first, then the remote JSON is fetched, then the local
  /// data is updated. Only after that is the remote appVersion stored, before init continues.
  /// </summary>
  public IEnumerator RunUpdate()
  {

    Debug.Log("Update:JSON parse local");
    yield return dataHandler.JSONParseLocal("localData");
    Debug.Log("Update:JSON get remote JSON");
    yield return StartCoroutine(remoteServer.GetRemoteJSON());
    Debug.Log("Update: Continue.");

    yield return StartCoroutine(dataHandler.UpdateLocalJSON());

    Debug.Log("Old version number: " + localVersionNumber);
    SetNewVersionNumber();
    Debug.Log("Set new version number. New version number: " + localVersionNumber);

    Debug.Log("PlayerPrefs version number: " + PlayerPrefs.GetInt("version"));
    Debug.Log("Update: ContinueInit.");
    yield return StartCoroutine(initializeApp.ContinueInitSquenceAfterUpdateCheck());
    Debug.Log("Update successful.");

    yield return null;
  }

  /// <summary>
  /// Copies the remote appVersion into both the static number and the PlayerPrefs key "version".
  /// </summary>
  public void SetNewVersionNumber()
  {
    localVersionNumber = remoteServer.appVersion;

    PlayerPrefs.SetInt("version", remoteServer.appVersion);
    Debug.Log("New version number set.");
  }

  /// <summary>
  /// Resets each point of the set one after another, then zeroes currentStars before UpdateStats,
  /// so retrying writes 0 over the level's saved stars: level 2 with 3 stars ends with "lvl2" at 0.
  /// The same level's set is then reloaded.
  /// </summary>
  public IEnumerator IRetryLevel()
  {

    foreach (var go in currentSet)
    {
      yield return StartCoroutine(go.GetComponent<PointOfInterest>().ResetPoi());
    }



    Quest.levelPoiQuestActiveList.Clear();
    currentStars = 0;

    UpdateStats();
    Debug.Log("Retry Level: " + currentLevel);
    yield return StartCoroutine(dataHandler.LoadNewSet(currentLevel));
    userInterface.The6thButtonTextAndStar(true);

    yield return StartCoroutine(initializeApp.ContinueAfterRetryLevel());
    yield return null;
  }

  public void RetryLevel()
  {
    StartCoroutine(IRetryLevel());
  }

  public void NextLevel()
  {
    StartCoroutine(INextLevel());
  }

  /// <summary>
  /// UpdateStats runs while currentLevel still names the finished level; moving it after the
  /// increment would store its stars under the next level. Example: finishing level 1 with 3 stars
  /// saves "lvl1" as 3, then currentLevel becomes 2.
  /// </summary>
  public IEnumerator INextLevel()
  {
    UpdateStats();
    currentStars = 0;
    RunTransition();
    ClearScreen();
    Quest.levelPoiQuestActiveList.Clear();


    currentLevel += 1;
    Debug.Log("Set next Level: " + currentLevel);


    // The new level is saved before its set loads.
    PlayerPrefs.SetInt("currentLevel", currentLevel);

    yield return StartCoroutine(dataHandler.LoadNewSet(currentLevel));
    userInterface.The6thButtonTextAndStar(true);
    userInterface.UpdateSecondaryText(0);

    RunSelectionScreen();
  }

  /// <summary>
  /// Turns off panorama input, starts the transition coroutine without waiting for it and resets
  /// the user rotation.
  /// </summary>
  public void RunTransition()
  {
    userDeviceInput.panoramaScreenEnabled = false;
    StartCoroutine(userInterface.TransitionRoutine());
    userDeviceInput.ResetUserRotation();
  }

  public void RunSelectionScreenButton() {
    audioManager.PlayButtonConfirm();
    RunSelectionScreen();
  }

  /// <summary>
  /// currentStars is zeroed before each point's UpdateButtonAppearence coroutine starts; the
  /// coroutines run unawaited.
  /// </summary>
  public void UpdateButtonAppearenceOfSet(){
    currentStars = 0;
    foreach (var go in currentSet)
    {
      StartCoroutine(go.GetComponent<PointOfInterest>().UpdateButtonAppearence());
    }
  }
  /// <summary>
  /// ClearScreen runs after RunTransition and before thumbPanel is shown, since it deactivates
  /// thumbPanel along with the other panels.
  /// </summary>
  public void RunSelectionScreen()
  {
    Debug.LogWarning("RUN Selection Screen.");
    quest.HideQuestBackButton();
    UpdateButtonAppearenceOfSet();
    userInterface.UpdateLevelStars();
    audioManager.PlaySelectionScreenSound();
    RunTransition();
    ClearScreen();
    EnableBackground();
    UpdateStats();
    thumbPanel.SetActive(true);
    particles.DisableAll();
  }

  public void CloseStartScreen()
  {
    UpdateButtonAppearenceOfSet();
    startPanel.SetActive(false);
  }

  /// <summary>
  /// Particles use the current point's ptcls id, and the timer is shown here because ClearScreen
  /// leaves it as it was.
  /// </summary>
  public void RunPanoramaScreen()
  {
    RunTransition();
    ClearScreen();
    DisableBackground();
    userDeviceInput.panoramaScreenEnabled = true;
    panoramaPanel.SetActive(true);
    timerPanel.SetActive(true);
    particles.EnableParticlesWithId(currentPOI.GetComponent<PointOfInterest>().ptcls);
  }
  public void RunPanoramaQuestScreen()
  {
    // The skybox load is started before the transition and is not awaited.
    StartCoroutine(textureManager.LoadSkybox(currentPOI.GetComponent<PointOfInterest>().skyboxTexture));
    RunTransition();
    ClearScreen();
    DisableBackground();
    userDeviceInput.panoramaScreenEnabled = true;
    panoramaPanel.SetActive(true);
    quest.ShowPanoramaToQuestButton();
  }

  public void RunQuizQuestScreen()
  {
    audioManager.PlayQuizOrQuestScreenSound();
    RunTransition();
    ClearScreen();
    EnableBackground();
    quizOrQuestPanel.SetActive(true);
    userInterface.ReloadQuizQuestPanel();
    userInterface.quizQuestBack.gameObject.SetActive(true);
  }

  public void RunMarkerMapScreen()
  {
    audioManager.PlayMarkerMapScreenSound();
    RunTransition();
    ClearScreen();
    // ClearScreen does not touch timerPanel, so it is hidden here; the marker is activated after
    // ClearScreen because ClearScreen deactivates it.
    timerPanel.SetActive(false);
    userInterface.marker.gameObject.SetActive(true);
    Debug.Log("Marker gameObject active.");
    DisableBackground();
    markerMapPanel.SetActive(true);
    mapQuad.SetActive(true);

  }
  public void RunQuiz()
  {
    RunTransition();
    ClearScreen();
    EnableBackground();
    quizPanel.SetActive(true);
    audioManager.PlayQuizScreenSound();
    Debug.Log("sound playing");
    quiz.StartQuiz();
  }

  public void RunQuest()
  {
    audioManager.PlayQuestScreenSound();
    RunTransition();
    ClearScreen();
    DisableBackground();
    // The point is marked quest-active before the quest map is initialized.
    currentPOI.GetComponent<PointOfInterest>().questActive = true;
    questMapPanel.SetActive(true);
    questMapQuad.SetActive(true);
    quest.InitializeCurrentPoisQuest();
    mapQuad.SetActive(true);
    quest.ShowQuestBackButton();
  }

  /// <summary>
  /// Deactivates every panel, both map quads, the marker and its OK button, the arrow, the stats
  /// panel and the back buttons; timerPanel and the skybox are left as they are.
  /// </summary>
  public void ClearScreen()
  {
    userDeviceInput.ResetCam();
    userInterface.markerArrow.SetActive(false);
    userInterface.statsPanel.SetActive(false);
    userInterface.marker.gameObject.SetActive(false);
    userInterface.buttonMarkerOK.SetActive(false);
    userInterface.quizQuestBack.gameObject.SetActive(false);
    quest.HidePanoramaToQuestButton();
    userInterface.ButtonBack(false);
    questMapQuad.SetActive(false);
    mapQuad.SetActive(false);
    startPanel.SetActive(false);
    thumbPanel.SetActive(false);
    panoramaPanel.SetActive(false);
    quizPanel.SetActive(false);
    markerMapPanel.SetActive(false);
    questMapPanel.SetActive(false);
    quizOrQuestPanel.SetActive(false);
  }

  /// <summary>
  /// Restores the default skybox through TextureManager.
  /// </summary>
  public static void EnableBackground()
  {
    TextureManager.SetDefaultSkybox();
  }
  public static void DisableBackground()
  {
  }

  public void ShowReward(int poi_id)
  {
  }

  /// <summary>
  /// Writes currentStars for the current level to key "lvlN" and lvlStats[N], for N from 1 to 5
  /// only; other levels store nothing. Example: level 3 with 2 stars sets "lvl3" and lvlStats[3] to
  /// 2.
  /// </summary>
  public void UpdateStats()
  {
    if (currentLevel == 1)
    {
      PlayerPrefs.SetInt("lvl1", currentStars);
      lvlStats[1] = currentStars;
    }
    if (currentLevel == 2)
    {
      PlayerPrefs.SetInt("lvl2", currentStars);
      lvlStats[2] = currentStars;
    }
    if (currentLevel == 3)
    {
      PlayerPrefs.SetInt("lvl3", currentStars);
      lvlStats[3] = currentStars;
    }
    if (currentLevel == 4)
    {
      PlayerPrefs.SetInt("lvl4", currentStars);
      lvlStats[4] = currentStars;
    }
    if (currentLevel == 5)
    {
      PlayerPrefs.SetInt("lvl5", currentStars);
      lvlStats[5] = currentStars;
    }
  }

  /// <summary>
  /// Zeroes lvlStats[0] to [5] and keys lvl1 to lvl5; with fewer than six entries, the list indexer
  /// throws ArgumentOutOfRangeException.
  /// </summary>
  public static void ResetStats()
  {
    lvlStats[0] = 0;
    PlayerPrefs.SetInt("lvl1", 0);
    lvlStats[1] = 0;
    PlayerPrefs.SetInt("lvl2", 0);
    lvlStats[2] = 0;
    PlayerPrefs.SetInt("lvl3", 0);
    lvlStats[3] = 0;
    PlayerPrefs.SetInt("lvl4", 0);
    lvlStats[4] = 0;
    PlayerPrefs.SetInt("lvl5", 0);
    lvlStats[5] = 0;
  }

}
