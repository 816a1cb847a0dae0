/*
 * Loads, keeps and writes back the game's JSON data: point-of-interest definitions (localData),
 * player progress (saveData), and English and German message and quiz files.
 * CreateLocalJSONFromResources copies the bundled files into GameManager.dataPath, and later
 * parses and writes use those copies. Parsed trees live in static JSONNode fields that other
 * classes can read. Remote trees are parsed into separate fields and merged in by UpdateLocalJSON.
 * LoadJSON then builds POI GameObjects for the current level, queues missing textures for
 * download, and restores or draws a set of up to five POIs that it binds to the selection buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using SimpleJSON;
using System.IO;

public class DataHandler : MonoBehaviour {

    /// <summary>
    /// Parsed localData.json. Each POINTSOFINTEREST entry is an array of one-key objects read by
    /// position and then by key: 0 ID, 1 MAP_X, 2 MAP_Y, 3 LEVEL, 4 GLOBALAUDIO, 5 PARTICLES, 6
    /// REWARD_IDS. Reordering these positions breaks every reader in this class.
    /// </summary>
    public static JSONNode jsonLocalData_node = null;
    /// <summary>
    /// Parsed saveData.json. It holds POINTSOFINTEREST (positions 0 to 17, ID first, then progress
    /// fields), LEVELSET_IDS (one id array per level) and ID_DUMP (ids already used in earlier
    /// sets).
    /// </summary>
    public static JSONNode jsonSaveData_node = null;
    /// <summary>
    /// Message tree for the active language. JSONParseMessages reassigns it, and the last language
    /// parsed wins.
    /// </summary>
    public static JSONNode jsonMessage_node = null;
    /// <summary>
    /// Written out by WriteQuizAndMessagesToJSON. In this class it is only assigned from the remote
    /// English messages in UpdateLocalQuizAndMessages.
    /// </summary>
    public static JSONNode jsonMessage_en_node = null;
    public static JSONNode jsonMessage_de_node = null;
    /// <summary>
    /// Refers to the same object as jsonQuiz_en_node or jsonQuiz_de_node, whichever was chosen
    /// last. Edits made through it therefore change that language tree directly.
    /// </summary>
    public static JSONNode jsonQuiz_node = null;
    public static JSONNode jsonQuiz_en_node = null;
    public static JSONNode jsonQuiz_de_node = null;
    /// <summary>
    /// Filled by the Parse*Remote methods from text fetched elsewhere. These trees are only applied
    /// to local data by UpdateLocalJSON and UpdateLocalQuizAndMessages.
    /// </summary>
    public static JSONNode jsonRemoteData_node = null;
    public static JSONNode jsonMessageRemote_de_node = null;
    public static JSONNode jsonMessageRemote_en_node = null;
    public static JSONNode jsonQuizRemote_en_node = null;
    public static JSONNode jsonQuizRemote_de_node = null;

    /// <summary>
    /// Raw text from the most recent file read for each kind of data. It is hidden from the
    /// inspector but stays public.
    /// </summary>
    [HideInInspector]
    public string jsonMessage_de_string = null;
    [HideInInspector]
    public string jsonMessage_en_string = null;
    [HideInInspector]
    public string jsonQuiz_de_string = null;
    [HideInInspector]
    public string jsonQuiz_en_string = null;
    [HideInInspector]
    public string jsonLocal_string = null;
    [HideInInspector]
    public string jsonLocalSave_string = null;

    GameManager gameManager;
    GameObject allPointsOfInterest;
    LocalDevice localDevice;
    GameObject thumbnailPanel;
    TextureManager textureManager;
    PoiSelectionScreen poiSelectionScreen;
    UserInterface userInterface;
    RemoteServer remoteServer;

    /// <summary>
    /// Makes LoadJSON create the level's POI GameObjects only once. LoadAllPoiGos sets it, and
    /// nothing in this class sets it back after Start.
    /// </summary>
    bool allPoiObjectsLoaded;
    /// <summary>
    /// True while LoadNewSet is running, so other components can see that a set is still being
    /// built.
    /// </summary>
    public bool isCreatingNewSet = false;
    /// <summary>
    /// Ids drawn for the new set in LoadNewSet. SaveSet stores them in LEVELSET_IDS.
    /// </summary>
    public List<int> newSetIdList = new List<int>();
    /// <summary>
    /// Candidate ids for the next set. LoadNewSet empties it when it starts and again when it
    /// finishes.
    /// </summary>
    public List<int> possibleIdsList = new List<int>();
    /// <summary>
    /// Ids treated as used: ID_DUMP plus the current set. New candidates exclude them unless the
    /// level has too few fresh POIs.
    /// </summary>
    public List<int> dumpList = new List<int>();
    /// <summary>
    /// Dump ids taken back as candidates. They are removed from dumpList after selection so that
    /// SaveSet no longer stores them as used.
    /// </summary>
    List<int> listToRemove = new List<int>();

    /// <summary>
    /// Needs GameManager, LocalDevice, TextureManager and RemoteServer on this GameObject. It also
    /// needs scene objects tagged AllPointsOfInterestTag, ThumbPanelTag and Player. The thumbnail
    /// panel's first child carries PoiSelectionScreen, and that child's own children are the POI
    /// buttons that ApplyButton indexes.
    /// </summary>
    void Awake()
    {
        gameManager = GetComponent<GameManager>();
        localDevice = GetComponent<LocalDevice>();
        allPointsOfInterest = GameObject.FindGameObjectWithTag("AllPointsOfInterestTag");
        thumbnailPanel = GameObject.FindGameObjectWithTag("ThumbPanelTag");
        poiSelectionScreen = thumbnailPanel.transform.GetChild(0).GetComponent<PoiSelectionScreen>();
        textureManager = GetComponent<TextureManager>();
        userInterface = GameObject.FindGameObjectWithTag("Player").GetComponent<UserInterface>();
        remoteServer = GetComponent<RemoteServer>();
    }

    /// <summary>
    /// Awake has already run by now, so the flag is cleared before any coroutine started after
    /// Start can check it.
    /// </summary>
    void Start () {
        allPoiObjectsLoaded = false;
    }

    /// <summary>
    /// Order matters: the files must be copied before they are parsed, because every parse reads
    /// from GameManager.dataPath. JSONParseAllQuiz parses German last, so jsonQuiz_node ends on the
    /// German tree whatever GameManager.language is.
    /// </summary>
    public IEnumerator CreateLocalJSONFromResources()
    {
        yield return StartCoroutine(CopyAllLocalJSON());
        Debug.Log("JSONs copied successfully.");

        // The parse runs synchronously inside the call. Yielding the returned node only makes
        // Unity resume on the next frame.
        yield return JSONParseLocal("localData");
        Debug.Log("localData Parsed");

        yield return JSONParseMessages(GameManager.language);

        yield return JSONParseAllQuiz();
    }

    /// <summary>
    /// Copies the six bundled JSON files into GameManager.dataPath, either from Assets/Resources on
    /// disk (pcTestingEnabled) or from Resources TextAssets. Each call overwrites the existing
    /// copies, including saveData.json, so progress saved there is replaced by the bundled file.
    /// </summary>
    IEnumerator CopyAllLocalJSON()
    {
        string resourceJSONmessageEnText;
        string resourceJSONmessageDeText;
        string resourceJSONquizEnText;
        string resourceJSONquizDeText;
        string resourceJSONsavetext;
        string resourceJSONtext;

        if (GameManager.pcTestingEnabled)
        {
            // Application.dataPath points at the project's Assets folder in the editor, so these
            // paths read the source files directly rather than through the Resources API.
            string localdatafile = Application.dataPath + "/Resources/localData.json";
            string jsonsavedatafile = Application.dataPath + "/Resources/saveData.json";
            string msgfile_en = Application.dataPath + "/Resources/msg_en.json";
            string msgfile_de = Application.dataPath + "/Resources/msg_de.json";
            string qdatafile_en = Application.dataPath + "/Resources/qdata_en.json";
            string qdatafile_de = Application.dataPath + "/Resources/qdata_de.json";

            resourceJSONmessageEnText = File.ReadAllText(msgfile_en);
            resourceJSONmessageDeText = File.ReadAllText(msgfile_de);
            resourceJSONquizEnText = File.ReadAllText(qdatafile_en);
            resourceJSONquizDeText = File.ReadAllText(qdatafile_de);
            resourceJSONsavetext = File.ReadAllText(jsonsavedatafile);
            resourceJSONtext = File.ReadAllText(localdatafile);
            Debug.Log("Created local JSON from resources.");
        }
        else
        {
            // Resources.Load takes the asset name without its .json extension, and the text comes
            // back as a TextAsset.
            var jsondata_TAsset = Resources.Load("localData") as TextAsset;
            if (jsondata_TAsset == null)
            {
                DebugMode.DebugThis("jsondata_TAsset=NULL");
            }
            resourceJSONtext = jsondata_TAsset.ToString();

            var jsonsavedata_TAsset = Resources.Load("saveData") as TextAsset;
            if (jsonsavedata_TAsset == null)
            {
                DebugMode.DebugThis("jsonsavedata_TAsset=NULL");
            }
            resourceJSONsavetext = jsonsavedata_TAsset.ToString();

            var resourceJSONmessageEn = Resources.Load("msg_en") as TextAsset;
            resourceJSONmessageEnText = resourceJSONmessageEn.ToString();

            var resourceJSONmessageDe = Resources.Load("msg_de") as TextAsset;
            resourceJSONmessageDeText = resourceJSONmessageDe.ToString();

            var resourceJSONquizEn = Resources.Load("qdata_en") as TextAsset;
            resourceJSONquizEnText = resourceJSONquizEn.ToString();

            var resourceJSONquizDe = Resources.Load("qdata_de") as TextAsset;
            resourceJSONquizDeText = resourceJSONquizDe.ToString();
        }

        // File names are appended directly to GameManager.dataPath, with no separator added here.
        string filepathJSON = GameManager.dataPath + "localData.json";
        string filepathSaveJSON = GameManager.dataPath + "saveData.json";
        DebugMode.DebugThis("jsonPath:" + filepathJSON);

        string filepathJSONmessageEn = GameManager.dataPath + "msg_en.json";
        string filepathJSONmessageDe = GameManager.dataPath + "msg_de.json";
        string filepathJSONquizEn = GameManager.dataPath + "qdata_en.json";
        string filepathJSONquizDe = GameManager.dataPath + "qdata_de.json";

        // File.WriteAllText creates or truncates each target file, so nothing is merged with
        // existing content.
        File.WriteAllText(filepathJSON, resourceJSONtext);
        File.WriteAllText(filepathSaveJSON, resourceJSONsavetext);

        File.WriteAllText(filepathJSONmessageEn, resourceJSONmessageEnText);
        File.WriteAllText(filepathJSONmessageDe, resourceJSONmessageDeText);

        File.WriteAllText(filepathJSONquizEn, resourceJSONquizEnText);
        File.WriteAllText(filepathJSONquizDe, resourceJSONquizDeText);

        // All copying finishes synchronously before this single yield.
        yield return null;
    }
    
    /// <summary>
    /// Both calls write jsonMessage_node, so it holds the German messages afterwards.
    /// </summary>
    public IEnumerator JSONParseAllMessages()
    {
        yield return JSONParseMessages("en");
        yield return JSONParseMessages("de");
    }

    /// <summary>
    /// Each call rereads both quiz files, and the final German call leaves jsonQuiz_node on the
    /// German tree.
    /// </summary>
    public IEnumerator JSONParseAllQuiz()
    {
        yield return JSONParseQuizData("en");
        yield return JSONParseQuizData("de");
    }

    /// <summary>
    /// Reads the copied msg_de.json or msg_en.json and parses it into jsonMessage_node, then
    /// returns that node. With pcTestingEnabled, or a code other than "de" or "en", nothing is
    /// read, and the language string itself is returned through SimpleJSON's implicit
    /// string-to-node conversion.
    /// </summary>
    public JSONNode JSONParseMessages(string language)
    {    
        if (GameManager.pcTestingEnabled)
        {  
            // PC testing...
        }
        else
        {
            // Matching is exact and case-sensitive: "DE" or "en-US" fall through to the final
            // return.
            if (language == "de")
            {
                jsonMessage_de_string = File.ReadAllText(GameManager.dataPath + "msg_de.json");

                if (jsonMessage_de_string != null)
                {
                    jsonMessage_node = JSON.Parse(jsonMessage_de_string);
                }
                else
                {
                    Debug.LogWarning("No json (de) found to parse in: '" + GameManager.dataPath + "msg_de.json");
                }

                return jsonMessage_node;
            }
            else if (language == "en")
            {
                jsonMessage_en_string = File.ReadAllText(GameManager.dataPath + "msg_en.json");

                if (jsonMessage_en_string != null)
                {
                    jsonMessage_node = JSON.Parse(jsonMessage_en_string);
                }
                else
                {
                    Debug.LogWarning("No Message (en) json found to parse in: '" + GameManager.dataPath + "msg_en.json");
                }
                return jsonMessage_node;
            }
        }
        return language;
    }
    
    /// <summary>
    /// Reads and parses both quiz files on every call, replacing jsonQuiz_en_node and
    /// jsonQuiz_de_node with the disk contents. Only then does it point jsonQuiz_node at the
    /// requested language. Unsaved in-memory quiz edits in either tree are lost by calling this.
    /// </summary>
    public JSONNode JSONParseQuizData(string language)
    {
        if (GameManager.pcTestingEnabled)
        {
            // Pc testing...
        }
        else
        {
            jsonQuiz_de_string = File.ReadAllText(GameManager.dataPath + "qdata_de.json");
            jsonQuiz_en_string = File.ReadAllText(GameManager.dataPath + "qdata_en.json");

            jsonQuiz_de_node = JSON.Parse(jsonQuiz_de_string);
            jsonQuiz_en_node = JSON.Parse(jsonQuiz_en_string);

            // With "de" or "en" the method returns here, so the debug line below runs only for
            // other language codes.
            if (language == "de")
            {
                if (jsonQuiz_de_node != null)
                {
                    jsonQuiz_node = jsonQuiz_de_node;
                    Debug.Log("Local Message (de) JSON " + GameManager.dataPath + "qdata_de.json" + " parsed successfully!");
                }
                else
                {
                    Debug.LogWarning("No json (de) found to parse in: '" + GameManager.dataPath + "qdata_de.json");
                }
                return jsonQuiz_node;
            }
            else if (language == "en")
            {
                if (jsonQuiz_en_node != null)
                {
                    jsonQuiz_node = jsonQuiz_en_node;
                    Debug.Log("Local Message (en) JSON " + GameManager.dataPath + "qdata_en.json" + " parsed successfully!");
                }
                else
                {
                    Debug.LogWarning("No Message (en) json found to parse in: '" + GameManager.dataPath + "qdata_en.json");
                }
                return jsonQuiz_node;
            }
            // The cast to string prints the node's value before the language code. The method then
            // returns the code itself as a string node.
            DebugMode.DebugThis((string)jsonQuiz_node + "lang=" + language + " parsed");
        }   
        
        return language;
    }

    /// <summary>
    /// Parses a data file into jsonLocalData_node and returns it. In PC testing a backslash is
    /// inserted before the file name; otherwise the verbatim empty string adds nothing, so dataPath
    /// must already end with a separator. This replaces any in-memory merge that has not yet been
    /// written to disk.
    /// </summary>
    public JSONNode JSONParseLocal(string file)
    {
        if (GameManager.pcTestingEnabled)
        {   
            jsonLocal_string = File.ReadAllText(GameManager.dataPath + @"\" + file + ".json");
        }
        else
        {
            jsonLocal_string = File.ReadAllText(GameManager.dataPath + @"" + file + ".json");
        }

        if (jsonLocal_string != null)
        {
            jsonLocalData_node = JSON.Parse(jsonLocal_string);
            Debug.Log("Local JSON " + file + " parsed successfully!");
        }
        else
        {
            Debug.LogWarning("No json found to parse in: '" + GameManager.dataPath + file + "'");
        }
        return jsonLocalData_node;
    }

    /// <summary>
    /// Same pattern as JSONParseLocal, but for jsonSaveData_node. Progress changes not yet written
    /// through WriteSaveDataJSON are dropped.
    /// </summary>
    public JSONNode JSONParseLocalSave(string file)
    {
        if (GameManager.pcTestingEnabled)
        {
            jsonLocalSave_string = File.ReadAllText(GameManager.dataPath + @"\" + file + ".json");
        }
        else
        {
            jsonLocalSave_string = File.ReadAllText(GameManager.dataPath + @"" + file + ".json");
        }

        if (jsonLocalSave_string != null)
        {
            jsonSaveData_node = JSON.Parse(jsonLocalSave_string);
            Debug.Log("LocalSave JSON " + file + " parsed successfully!");
        }
        else
        {
            Debug.LogWarning("No json found to parse in: '" + GameManager.dataPath + file + "'");
        }
        return jsonSaveData_node;
    }

    /// <summary>
    /// Parses remote POI data that a caller has already fetched. With null input the previous
    /// jsonRemoteData_node stays and is returned.
    /// </summary>
    public JSONNode JSONParseRemote(string jsonRemote_string) 
    {
        if (jsonRemote_string != null)
        {
            jsonRemoteData_node = JSON.Parse(jsonRemote_string);
            Debug.Log("Remote JSON parsed successfully!");
        }
        else
        {
            Debug.LogWarning("No remote json found to parse ");
        }
        return jsonRemoteData_node;
    }

    /// <summary>
    /// Stores the parsed text in the English or German remote message field chosen by lingo. For
    /// any other value nothing is parsed and lingo is returned as a string node.
    /// </summary>
    public JSONNode JSONMessagesParseRemote(string jsonMessageRemote_string, string lingo)
    {
        if (lingo == "en")
        {
            if (jsonMessageRemote_string != null)
            {
                jsonMessageRemote_en_node = JSON.Parse(jsonMessageRemote_string);
                Debug.Log("Remote JSON Messages (en) parsed successfully!");
            }
            else
            {
                Debug.LogWarning("No remote json messages (en) found to parse ");
            }
            return jsonMessageRemote_en_node;
        }
        else if (lingo == "de")
        {
            if (jsonMessageRemote_string != null)
            {
                jsonMessageRemote_de_node = JSON.Parse(jsonMessageRemote_string);
                Debug.Log("Remote JSON Message (de) parsed successfully!");
            }
            else
            {
                Debug.LogWarning("No remote json messages (de) found to parse ");
            }
            return jsonMessageRemote_de_node;
        }
        else
        {
            Debug.Log("unknown lanuage");
        }
        return lingo;
    }

    /// <summary>
    /// Same language dispatch as JSONMessagesParseRemote, but for the remote quiz fields.
    /// </summary>
    public JSONNode JSONQuizParseRemote(string jsonQuizRemote_string, string lingo)
    {
        if (lingo == "en")
        {
            if (jsonQuizRemote_string != null)
            {
                jsonQuizRemote_en_node = JSON.Parse(jsonQuizRemote_string);
                Debug.Log("Remote JSON Quiz (en) parsed successfully!");
            }
            else
            {
                Debug.LogWarning("No remote json Quiz (en) found to parse ");
            }
            return jsonQuizRemote_en_node;
        }
        else if (lingo == "de")
        {
            if (jsonQuizRemote_string != null)
            {
                jsonQuizRemote_de_node = JSON.Parse(jsonQuizRemote_string);
                Debug.Log("Remote JSON Quiz (de) parsed successfully!");
            }
            else
            {
                Debug.LogWarning("No remote json quiz (de) found to parse ");
            }
            return jsonQuizRemote_de_node;
        }
        else
        {
            Debug.Log("unknown lanuage");
        }
        return lingo; 
    }

    /// <summary>
    /// Copies remote POI fields into local data by array index, so the local and remote entries at
    /// the same position must describe the same POI. For REWARD_IDS only the remote count is
    /// copied: local rewards beyond that count stay as they were. jsonRemoteData_node must be
    /// parsed before this runs.
    /// </summary>
    public IEnumerator UpdateLocalJSON()
    {
        int allPoiInRemoteJSON = jsonRemoteData_node["POINTSOFINTEREST"].AsArray.Count;
        for (int i = 0; i < allPoiInRemoteJSON; i++)
        {
            jsonLocalData_node["POINTSOFINTEREST"][i][0]["ID"] = jsonRemoteData_node["POINTSOFINTEREST"][i][0]["ID"];
            jsonLocalData_node["POINTSOFINTEREST"][i][1]["MAP_X"] = jsonRemoteData_node["POINTSOFINTEREST"][i][1]["MAP_X"];
            jsonLocalData_node["POINTSOFINTEREST"][i][2]["MAP_Y"] = jsonRemoteData_node["POINTSOFINTEREST"][i][2]["MAP_Y"];
            jsonLocalData_node["POINTSOFINTEREST"][i][3]["LEVEL"] = jsonRemoteData_node["POINTSOFINTEREST"][i][3]["LEVEL"];
            jsonLocalData_node["POINTSOFINTEREST"][i][4]["GLOBALAUDIO"] = jsonRemoteData_node["POINTSOFINTEREST"][i][4]["GLOBALAUDIO"];
            jsonLocalData_node["POINTSOFINTEREST"][i][5]["PARTICLES"] = jsonRemoteData_node["POINTSOFINTEREST"][i][5]["PARTICLES"];
            int rewardCount = jsonRemoteData_node["POINTSOFINTEREST"][i][6]["REWARD_IDS"].AsArray.Count;
            for (int j = 0; j < rewardCount; j++)
            {
                jsonLocalData_node["POINTSOFINTEREST"][i][6]["REWARD_IDS"][j] = jsonRemoteData_node["POINTSOFINTEREST"][i][6]["REWARD_IDS"][j];
            }

        }
        Debug.Log("Success: Local JSON updated!");
        // Quiz and message files are written first. WriteLocalDataJSON is started without waiting,
        // but its file write runs before its first yield, so localData.json is already written
        // when StartCoroutine returns.
        yield return StartCoroutine(UpdateLocalQuizAndMessages());
        StartCoroutine(WriteLocalDataJSON());
        yield return null;
    }
    
    /// <summary>
    /// Replaces the local quiz and message trees with the remote ones by reference, then writes all
    /// four files. All four remote nodes must be parsed first, because the write calls ToString on
    /// each of them.
    /// </summary>
    public IEnumerator UpdateLocalQuizAndMessages()
    {
        jsonQuiz_en_node = jsonQuizRemote_en_node;
        jsonQuiz_de_node = jsonQuizRemote_de_node;
        jsonMessage_en_node = jsonMessageRemote_en_node;
        jsonMessage_de_node = jsonMessageRemote_de_node;

        yield return StartCoroutine(WriteQuizAndMessagesToJSON());
        yield return null;
    }

    /// <summary>
    /// Reparses the message file for GameManager.language and discards the return value; callers
    /// read jsonMessage_node instead.
    /// </summary>
    public void LoadMessages()
    {
        JSONParseMessages(GameManager.language);
    }

    /// <summary>
    /// Load Save JSON. Load current Set. Load current Set Pois.
    /// </summary>
    public IEnumerator LoadResetSaveJSON()
    {
        // Reloads progress from disk, discarding unsaved in-memory save changes, and then restores
        // or creates the level set. POI GameObjects are not rebuilt here.
        JSONParseLocalSave("saveData");
        yield return StartCoroutine(LoadSet());
        yield return StartCoroutine(LoadCurrentSetPois());
        yield return null;
    }

    /// <summary>
    /// Parse json. Load all level pois. Check for skybox and thumbnail download.
    /// (Download all if necessary). Load Set. LOAD CURRENT SET POIS.
    /// </summary>
    public IEnumerator LoadJSON()
    {
        // Quiz, local and save data are reparsed on every call, but GameObjects are built only on
        // the first. Any POI that CreateNewPoiGO found without a local thumbnail or skybox is
        // queued, and the download prompt runs before the set is chosen. The queue check runs
        // straight after LoadAllPoiGos, while the POI coroutines it started may still be running.
        yield return StartCoroutine(JSONParseAllQuiz());
        JSONParseLocal("localData");
        JSONParseLocalSave("saveData");
        if (!allPoiObjectsLoaded)
        {
            yield return StartCoroutine(LoadAllPoiGos());
        }
        if (remoteServer.thumbDownloadQueue.Count > 0 || remoteServer.skyboxDownloadQueue.Count > 0)
        {
            yield return StartCoroutine(remoteServer.DownloadAllPrompt());
        }
        yield return StartCoroutine(LoadSet());
        yield return StartCoroutine(LoadCurrentSetPois());
        yield return null;
    }

    /// <summary>
    /// If id list from save is empty >> create & Load New Set. If id list is not empty > Load Current Set.
    /// </summary>
    IEnumerator LoadSet()
    {
        // Hides every POI first, so only the set's POIs become visible again in
        // LoadCurrentSetPois.
        yield return StartCoroutine(DeactivateAllPois());

        string debugCurrentSetIDList = "";

        // Number of ids saved for the current level's set. Zero means no set exists yet, and a new
        // one is drawn.
        int currentSetIDsLength = jsonSaveData_node["LEVELSET_IDS"][GameManager.currentLevel].AsArray.Count;
        Debug.Log("JSON currentSetIDsLength: " + currentSetIDsLength + ". Current Level: " + GameManager.currentLevel);
        // A pending reset discards the saved set and forces a new draw even if ids were stored.
        if (GameManager.reset)
        {
            currentSetIDsLength = 0;
        }

        if(currentSetIDsLength != 0)
        {
            gameManager.currentSetIDList.Clear();
            for (int i = 0; i < currentSetIDsLength; i++)
            {
                // SimpleJSON converts the node to int implicitly when it is added to the int list.
                gameManager.currentSetIDList.Add(jsonSaveData_node["LEVELSET_IDS"][GameManager.currentLevel][i]);
                debugCurrentSetIDList = debugCurrentSetIDList + " " + jsonSaveData_node["LEVELSET_IDS"][GameManager.currentLevel][i];               
            }
        }
        else
        {
            // LoadNewSet saves the set and activates its POIs itself. Callers of LoadSet then run
            // LoadCurrentSetPois again.
            yield return StartCoroutine(LoadNewSet(GameManager.currentLevel));
        }
        Debug.Log("Set loaded, level: " + GameManager.currentLevel + "length: " + gameManager.currentSetIDList.Count + ", ids: " + debugCurrentSetIDList);
        // The flag is cleared both in memory and in PlayerPrefs, so the next launch does not reset
        // again.
        GameManager.reset = false;
        PlayerPrefs.SetInt("reset", 0);
        yield return null;
    }

    /// <summary>
    /// Pressing B restarts the current level through GameManager.RetryLevel.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            Debug.Log("MMMAAANNNUUUAAALLL SSSTTTAAARRRTTT.");
            gameManager.RetryLevel();
        }
    }

    /// <summary>
    /// Creates a new Set. If PoIs already Exist > Overwrite = TRUE. Switches off poi go. 
    /// Writes new Set in Gamemanager Array.
    /// </summary>
    public IEnumerator LoadNewSet(int levelNr)
    {
        // Draws a new set of POI ids for levelNr, preferring POIs not in the dump. It resets their
        // saved progress, builds any missing GameObjects, saves the set and activates it. Example:
        // level POIs 4 to 9 with a dump of {4, 5, 0} give candidates {6, 7, 8, 9}. Because that is
        // fewer than five, 4 and 5 come back from the dump, giving six candidates from which five
        // are drawn.
        isCreatingNewSet = true;
        Debug.Log("Start loading new set.");
        UserInterface.LoadingSymbolOn(9);
        // Buttons stay disabled while the set is rebuilt. LoadCurrentSetPois enables them one by
        // one afterwards.
        yield return StartCoroutine(poiSelectionScreen.DisablePoiButtons());

        // FILLING CURRENT (POSSIBLE) LIST TO USE!
        possibleIdsList.Clear();
        // The dump must be loaded from save before the current set is added to it, because
        // GetDumpList clears dumpList first.
        yield return StartCoroutine(GetDumpList());
        yield return StartCoroutine(AddCurrentListToDump());
        string debugList = "";
        int jsonPoiCountTotal = jsonLocalData_node["POINTSOFINTEREST"].AsArray.Count;
        Debug.Log("total poi count: " + jsonPoiCountTotal);
        for (int i = 0; i < jsonPoiCountTotal; i++)
        {
            // A reset takes every POI of the level, ignoring the dump. Otherwise ids already used,
            // or already listed, are skipped.
            if (jsonLocalData_node["POINTSOFINTEREST"][i][3]["LEVEL"] == levelNr)
            {
                int poiId = jsonLocalData_node["POINTSOFINTEREST"][i][0]["ID"];
                if (GameManager.reset)
                {
                    possibleIdsList.Add(poiId);
                    debugList = debugList + " " + poiId;
                }
                else if (!dumpList.Contains(poiId) && !possibleIdsList.Contains(poiId))
                {
                    possibleIdsList.Add(poiId);
                    debugList = debugList + " " + poiId;
                }
            }           
        }

        // IF current List is not complete >> add from dumplist
        string debugPossibleList = "";
        // Tops the candidate list up from this level's POIs in the dump, so POIs already played can
        // be reused when too few unplayed ones remain for this level. One pass reads the whole dump.
        // Zero entries are skipped because AddCurrentListToDump pushes 0 to mark an empty current
        // set.
        if (possibleIdsList.Count < 5)
        {          
            for (int i = 0; i < dumpList.Count; i++)
            {
                if (dumpList.Count > 0)
                {
                    // The id is used directly as a POINTSOFINTEREST index, so this relies on each
                    // POI sitting at the array position equal to its ID.
                    if (dumpList[i] != 0 && jsonLocalData_node["POINTSOFINTEREST"][dumpList[i]][3]["LEVEL"] == levelNr)
                    {
                        if (!possibleIdsList.Contains(dumpList[i]))
                        {
                            possibleIdsList.Add(dumpList[i]);
                            listToRemove.Add(dumpList[i]);
                        }
                    }  
                }
            }
            Debug.LogWarning("WHHA");
            yield return null;
        }
        foreach(int a in possibleIdsList)
        {
            debugPossibleList = debugPossibleList + " " + a;
        }
        Debug.Log("PossiblePois: " + debugPossibleList);

        // Reused ids leave the dump, so they count as fresh in later draws.
        foreach (int i in listToRemove)
        {
            if (dumpList.Contains(i))
            {
                dumpList.Remove(i);
            }
        }
        listToRemove.Clear();

        // FILLING CURRENT SET LIST TO USE!
        if (newSetIdList.Count > 1)
        {
            newSetIdList.Clear();
        }
        string debugCurrentSetIDList = "";
        // A set has five POIs, or all of the level's POIs when it has fewer. LoadCurrentSetPois
        // reads at most indices 0..4 of currentSetIDList, so this count and that loop must change
        // together.
        while(newSetIdList.Count < 5 && newSetIdList.Count < possibleIdsList.Count)
        {
            // Random.Range with ints excludes the upper bound, so this draws from Min()-1 up to
            // Max() inclusive and only ids present in possibleIdsList are kept. For possible ids
            // {3, 7, 9} the draw covers 2..9, and the 2, 4, 5, 6 and 8 draws are rejected. The
            // loop retries once per frame until five distinct ids, or all possible ids, are
            // picked.
            int newId = UnityEngine.Random.Range((possibleIdsList.Min()-1), (possibleIdsList.Max()+1));
            if(possibleIdsList.Contains(newId) && !newSetIdList.Contains(newId))
            {
                newSetIdList.Add(newId);
                Debug.Log("Addtogamemanagercurrentsetidlist: " + newId);
                debugCurrentSetIDList = debugCurrentSetIDList + " " + newId;
            }
            yield return null;
        }

        Debug.Log("New Set ID list Count: " + newSetIdList.Count + ". LoadSet currentSetIDList: " + debugCurrentSetIDList);
        // Both GameManager lists are emptied before the new ids are copied in.
        gameManager.currentSet.Clear();
        gameManager.currentSetIDList.Clear();

        // add to gamemanager.currentSetidlist and save 
        List<string> poiGoListNames = new List<string>();
        foreach (GameObject poiGo in gameManager.allLevelPoiGoList)
        {
            poiGoListNames.Add(poiGo.name);
        }
        for (int i = 0; i < newSetIdList.Count; i++)
        {
            gameManager.currentSetIDList.Add(newSetIdList[i]);
            // Clears the saved progress of each drawn POI, so a reused POI starts fresh. Each call
            // writes saveData.json to disk.
            yield return StartCoroutine(ResetSavePoiInJSON(newSetIdList[i]));
            if (!poiGoListNames.Contains(newSetIdList[i].ToString("00")))
            {
                Debug.Log("Need to create: " + newSetIdList[i].ToString("00"));
                // LoadPoi creates the GameObject only if the POI belongs to
                // GameManager.currentLevel, which may differ from levelNr.
                yield return StartCoroutine(LoadPoi(newSetIdList[i]));
            }
        }

        string deb = "";
        foreach(int i in gameManager.currentSetIDList)
        {
            deb = deb + " " + i;
        }
        Debug.Log("Applied new setIds." + deb);
        // The set is saved before activation, so an interruption during activation still leaves
        // the new set on disk.
        yield return StartCoroutine(SaveSet(levelNr));
        Debug.LogWarning("LOAD CURRENT SET:");
        yield return StartCoroutine(LoadCurrentSetPois());

        isCreatingNewSet = false;
        UserInterface.LoadingSymbolOff();
        possibleIdsList.Clear();
        Debug.Log("New set loaded.");
        yield return null;
    }

    /// <summary>
    /// Rebuilds dumpList from the saved ID_DUMP and drops duplicates, so an id stored twice appears
    /// once.
    /// </summary>
    IEnumerator GetDumpList()
    {
        int dumpCount = 0;
        dumpList.Clear();

        if(jsonSaveData_node["ID_DUMP"].AsArray.Count != 0)
        {
            dumpCount = jsonSaveData_node["ID_DUMP"].AsArray.Count;
        }

        string dumpDebug = "";
        if (dumpCount != 0)
        {
            for (int i = 0; i < dumpCount; i++)
            {
                if (!dumpList.Contains(jsonSaveData_node["ID_DUMP"][i]))
                {
                    dumpList.Add(jsonSaveData_node["ID_DUMP"][i]);
                    dumpDebug = dumpDebug + "'" + jsonSaveData_node["ID_DUMP"][i] + "' ";
                }                
            }
        }
        Debug.Log("Got Dump: " + dumpCount + ": " + dumpDebug);
        yield return null;
    }

    /// <summary>
    /// Adds the ids of the set being replaced to the dump, skipping any already there. The 0 marker
    /// stays in dumpList and is saved to ID_DUMP by SaveSet, where GetDumpList later keeps a single
    /// copy.
    /// </summary>
    IEnumerator AddCurrentListToDump()
    {
        string currentSetIdsDebug = "";
        if (gameManager.currentSetIDList.Count > 0)
        {
            for (int i = 0; i < gameManager.currentSetIDList.Count; i++)
            {
                if (!dumpList.Contains(gameManager.currentSetIDList[i]))
                {
                    dumpList.Add(gameManager.currentSetIDList[i]);
                    currentSetIdsDebug = currentSetIdsDebug + " " + gameManager.currentSetIDList[i];
                }
            }
        }
        else
        {
            dumpList.Add(0);
        }

        string alldump = "";
        foreach(int i in dumpList)
        {
            alldump += "'" + i + "' ";
        }
        Debug.Log("Added currentSetIDList to dumpList. currentSetIdList, now in dump: " + alldump);
        yield return null;
    }

    /// <summary>
    /// Reads all Level Pois from local JSON data and instanciates them as PoiGameObject, 
    /// then parents to AllPoiGos-GameObject. When finished, allPoiObjectsLoaded = TRUE.
    /// </summary>
    IEnumerator LoadAllPoiGos()
    {
        // Creates a GameObject for every POI whose LEVEL equals the current level. The
        // CreateNewPoiGO coroutines are started without waiting, so their texture checks may
        // finish after this returns.
        int jsonPoiCountTotal = jsonLocalData_node["POINTSOFINTEREST"].AsArray.Count;
        Debug.Log("Total Points Of Interest: " + jsonPoiCountTotal);
        for (int i = 0; i < jsonPoiCountTotal; i++)
        {
            if (jsonLocalData_node["POINTSOFINTEREST"][i][3]["LEVEL"] == GameManager.currentLevel)
            {
                // The POI's ID value is passed as the index CreateNewPoiGO reads from, so ids and
                // array positions must match.
                StartCoroutine(CreateNewPoiGO(jsonLocalData_node["POINTSOFINTEREST"][i][0]["ID"]));
            }
        }
        Debug.Log("All POI loading: done.");
        allPoiObjectsLoaded = true;
        yield return null;
    }

    /// <summary>
    /// Builds a single POI GameObject, again treating the id as the array index. It does nothing
    /// for POIs of other levels.
    /// </summary>
    IEnumerator LoadPoi(int id)
    {        
        if (jsonLocalData_node["POINTSOFINTEREST"][id][3]["LEVEL"] == GameManager.currentLevel)
        {
            StartCoroutine(CreateNewPoiGO(jsonLocalData_node["POINTSOFINTEREST"][id][0]["ID"]));
        }
        yield return null;
    }

    /// <summary>
    /// Deactivates all Poi GO
    /// </summary>
    IEnumerator DeactivateAllPois()
    {
        // Only GameObjects registered in allLevelPoiGoList are affected.
        foreach (GameObject poi in gameManager.allLevelPoiGoList)
        {
            poi.SetActive(false);
        }
        Debug.Log("Poi GameObjects deactivated.");
        yield return null;
    }

    /// <summary>
    /// Activates every registered GameObject with this name, so duplicate names are all shown.
    /// </summary>
    void SetPoiActive(string name)
    {
        foreach (GameObject poi in gameManager.allLevelPoiGoList)
        {
            if(poi.name == name)
            {
                Debug.Log("Set active: " + poi.name);
                poi.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Activates Current Set Poi GameObjects and applies Thumbnails and Functions.
    /// </summary>
    IEnumerator LoadCurrentSetPois()
    {
        // Shows up to the first five set POIs and binds them to buttons. btn counts POIs actually
        // found rather than set positions, so buttons fill without gaps. Example: set {3, 7, 9}
        // with no "07" GameObject binds 3 to button 0 and 9 to button 1.
        yield return StartCoroutine(DeactivateAllPois());
        Debug.Log("Curren Set Id List: " + gameManager.currentSetIDList.Count);

        string currentSetDebug = "";
        int btn = 0;

        for (int i = 0; i < 5 && i < gameManager.currentSetIDList.Count; i++)
        {
            int setPoiId = gameManager.currentSetIDList[i];

            foreach (GameObject go in gameManager.allLevelPoiGoList)
            {
                if (go.name == setPoiId.ToString("00") )
                {
                    Debug.Log("Found Poi: " + go.name);
                    PointOfInterest poi = go.GetComponent<PointOfInterest>();
                    
                    // The thumbnail is applied before the POI is activated and initialized.
                    yield return StartCoroutine(ApplyButton(go, btn));
                    SetPoiActive(go.name);
                    // Started without waiting, so every button is enabled 0.2 seconds after its
                    // own POI is processed.
                    StartCoroutine(InvokeEnableButtons(btn));
                    poi.InitializePoi();
                    btn++;
                    currentSetDebug = currentSetDebug + " {btn: " + btn + " poiID: " + poi.id + " setPoiId(d): " + setPoiId + "}";
                }  
            }         
        }
        Debug.Log("Current Set loaded: done." + currentSetDebug);
        yield return null;
    }

    /// <summary>
    /// Waits 0.2 seconds of scaled game time, then enables the button with this index.
    /// </summary>
    IEnumerator InvokeEnableButtons(int btn)
    {
        yield return new WaitForSeconds(0.2f);
        poiSelectionScreen.EnableButton(btn);
    }

    /// <summary>
    /// Creates Poi Game Objects and parents to (GameObject) allPointsofinterest
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public IEnumerator CreateNewPoiGO(int i)
    {
        // Instantiates the POI prefab under the AllPointsOfInterest object and fills it from entry
        // i of the local data. Saved progress is applied only when the save entry at the same
        // position has the same ID; otherwise the progress fields keep the prefab's values.
        // Textures are then checked and queued for download if missing.
        GameObject poiGO = Instantiate(gameManager.poiGameObject);
        poiGO.transform.SetParent(allPointsOfInterest.transform);
        PointOfInterest poi = poiGO.GetComponent<PointOfInterest>();

        int poiId = jsonLocalData_node["POINTSOFINTEREST"][i][0]["ID"];
        poi.id = poiId;
        // The padded name links this GameObject to set ids in LoadNewSet and LoadCurrentSetPois,
        // and it is also the texture name.
        poiGO.name = poi.id.ToString("00");
        poi.map_x = jsonLocalData_node["POINTSOFINTEREST"][i][1]["MAP_X"];
        poi.map_y = jsonLocalData_node["POINTSOFINTEREST"][i][2]["MAP_Y"];
        poi.skyboxTexture = poiId.ToString("00");
        poi.thumbnailTexture = poiId.ToString("00");
        poi.level = jsonLocalData_node["POINTSOFINTEREST"][i][3]["LEVEL"];
        poi.aud = jsonLocalData_node["POINTSOFINTEREST"][i][4]["GLOBALAUDIO"];
        poi.ptcls = jsonLocalData_node["POINTSOFINTEREST"][i][5]["PARTICLES"];        
        int rewardCount = jsonLocalData_node["POINTSOFINTEREST"][i][6]["REWARD_IDS"].AsArray.Count;
        List<int> tempRewardIDs = new List<int>();
        for (int j = 0; j < rewardCount; j++)
        {
            tempRewardIDs.Add(jsonLocalData_node["POINTSOFINTEREST"][i][6]["REWARD_IDS"][j]);
        }
        poi.rewardIDs = tempRewardIDs.ToArray();

        if (poiId == jsonSaveData_node["POINTSOFINTEREST"][i][0]["ID"])
        {
            poi.active = jsonSaveData_node["POINTSOFINTEREST"][i][1]["ACTIVE"];
            poi.totalFinished = jsonSaveData_node["POINTSOFINTEREST"][i][2]["TOTAL_FINISHED"];
            poi.markerSet = jsonSaveData_node["POINTSOFINTEREST"][i][3]["MARKER_SET"];
            poi.quizActive = jsonSaveData_node["POINTSOFINTEREST"][i][4]["QUIZ_ACTIVE"];
            poi.questActive = jsonSaveData_node["POINTSOFINTEREST"][i][5]["QUEST_ACTIVE"];
            poi.quizID = jsonSaveData_node["POINTSOFINTEREST"][i][6]["QUIZ_ID"];
            poi.markerFinished = jsonSaveData_node["POINTSOFINTEREST"][i][7]["MARKER_FINISHED"];
            poi.quizFinished = jsonSaveData_node["POINTSOFINTEREST"][i][8]["QUIZ_FINISHED"];
            poi.questFinished = jsonSaveData_node["POINTSOFINTEREST"][i][9]["QUEST_FINISHED"];
            poi.markerScore = jsonSaveData_node["POINTSOFINTEREST"][i][10]["MARKER_SCORE"];
            poi.quizScore = jsonSaveData_node["POINTSOFINTEREST"][i][11]["QUIZ_SCORE"];
            poi.questScore = jsonSaveData_node["POINTSOFINTEREST"][i][12]["QUEST_SCORE"];
            poi.markerX = jsonSaveData_node["POINTSOFINTEREST"][i][13]["MARKER_LOC_X"];
            poi.markerY = jsonSaveData_node["POINTSOFINTEREST"][i][14]["MARKER_LOC_Y"];
            poi.areaCenterX = jsonSaveData_node["POINTSOFINTEREST"][i][15]["AREA_LOC_X"];
            poi.areaCenterY = jsonSaveData_node["POINTSOFINTEREST"][i][16]["AREA_LOC_Y"];
            poi.panoFinished = jsonSaveData_node["POINTSOFINTEREST"][i][17]["PANO_FINISHED"];
        }
        // The GameObject is registered before the texture checks yield, so it is already in the
        // list while those checks are still waiting.
        gameManager.allLevelPoiGoList.Add(poiGO);

        if (!textureManager.ThumbnailExistsInResources(poi.thumbnailTexture))
        {
            yield return StartCoroutine(CheckLocalThumbnails(poi.thumbnailTexture + ".png"));
        }
        else
        {
            Debug.Log("thumb exists in resources");
        }

        // The skybox check uses thumbnailTexture, which holds the same padded id as skyboxTexture.
        // The local file check and the download queue use the .jpg name instead of .png.
        if (!textureManager.TextureExistsInResources(poi.thumbnailTexture))
        {
            yield return StartCoroutine(CheckLocalSkyboxTextures(poi.skyboxTexture + ".jpg"));
        }
        else
        {
            Debug.Log("skybox exists in resources");
        }
    }

    /// <summary>
    /// Adds the file name to RemoteServer's thumbnail queue when LocalDevice does not find it.
    /// LoadJSON uses that queue to decide whether to prompt for downloads.
    /// </summary>
    public IEnumerator CheckLocalThumbnails(string thumbName)
    {      
        if (localDevice.ThumbnailExistsLocal(thumbName))
        {
            Debug.Log("thumbnail exists local: " + thumbName);
        }
        else
        {
            remoteServer.thumbDownloadQueue.Add(thumbName);
            Debug.Log("adding to queue: " + thumbName);
        }

        yield return null;
    }

    /// <summary>
    /// Same check as CheckLocalThumbnails, but against LocalDevice's texture store and the skybox
    /// queue.
    /// </summary>
    public IEnumerator CheckLocalSkyboxTextures(string skyboxTextureName)
    {       
        if (localDevice.TextureExistsLocal(skyboxTextureName))
        {
            Debug.Log("skybox exists: " + skyboxTextureName);
        }
        else
        {
            remoteServer.skyboxDownloadQueue.Add(skyboxTextureName);
            Debug.Log("adding to queue: " + skyboxTextureName);
        }

        yield return null;
    }

    /// <summary>
    /// Sets every progress field of save entry id back to false or zero, then writes saveData.json.
    /// The id is used as the array index.
    /// </summary>
    public IEnumerator ResetSavePoiInJSON(int id)
    {
        jsonSaveData_node["POINTSOFINTEREST"][id][1]["ACTIVE"] = false;
        jsonSaveData_node["POINTSOFINTEREST"][id][2]["TOTAL_FINISHED"] = false;
        jsonSaveData_node["POINTSOFINTEREST"][id][3]["MARKER_SET"] = false;
        jsonSaveData_node["POINTSOFINTEREST"][id][4]["QUIZ_ACTIVE"] = false;
        jsonSaveData_node["POINTSOFINTEREST"][id][5]["QUEST_ACTIVE"] = false;
        jsonSaveData_node["POINTSOFINTEREST"][id][6]["QUIZ_ID"] = 0;
        jsonSaveData_node["POINTSOFINTEREST"][id][7]["MARKER_FINISHED"] = false;
        jsonSaveData_node["POINTSOFINTEREST"][id][8]["QUIZ_FINISHED"] = false;
        jsonSaveData_node["POINTSOFINTEREST"][id][9]["QUEST_FINISHED"] = false;
        jsonSaveData_node["POINTSOFINTEREST"][id][10]["MARKER_SCORE"] = 0;
        jsonSaveData_node["POINTSOFINTEREST"][id][11]["QUIZ_SCORE"] = 0;
        jsonSaveData_node["POINTSOFINTEREST"][id][12]["QUEST_SCORE"] = 0;
        jsonSaveData_node["POINTSOFINTEREST"][id][13]["MARKER_LOC_X"] = 0f;
        jsonSaveData_node["POINTSOFINTEREST"][id][14]["MARKER_LOC_Y"] = 0f;
        jsonSaveData_node["POINTSOFINTEREST"][id][15]["AREA_LOC_X"] = 0f;
        jsonSaveData_node["POINTSOFINTEREST"][id][16]["AREA_LOC_Y"] = 0f;
        jsonSaveData_node["POINTSOFINTEREST"][id][17]["PANO_FINISHED"] = false;
        Debug.LogWarning("RESET IN JSON, poi: " + id);
        yield return StartCoroutine(SaveLocalData(false));
        yield return null;
    }

    /// <summary>
    /// Chooses Thumbnail and Button Onclick Function to apply on GO.
    /// </summary>
    IEnumerator ApplyButton(GameObject poiGO, int btnPointer)
    {
        PointOfInterest poi = poiGO.GetComponent<PointOfInterest>();
        // Button btnPointer is the child at that index of the thumbnail panel's first child, so
        // the panel must contain at least as many buttons as the set has POIs.
        poi.mybutton = thumbnailPanel.transform.GetChild(0).transform.GetChild(btnPointer).GetComponent<Button>();

        Debug.Log("{ApplyButton} nr: " + btnPointer + " poi id: " + poi.id);       

        // Resources take priority. Otherwise the thumbnail is loaded from the device folder if it
        // exists there. If neither holds it, the button is still shown, without a new thumbnail.
        if (!textureManager.ThumbnailExistsInResources(poi.thumbnailTexture))
        {
            if (localDevice.ThumbnailExistsLocal(poi.thumbnailTexture + ".png"))
            {
                yield return StartCoroutine(textureManager.LoadThumbnail(poiGO, localDevice.thumbnailTextureFolder + poi.thumbnailTexture + ".png"));
                Debug.Log("thumbnail applied from folder: " + localDevice.thumbnailTextureFolder + poi.thumbnailTexture + ".png");
            }
        }
        else
        {
            StartCoroutine(textureManager.LoadThumbnailFromResources(poiGO, poi.thumbnailTexture));
        }
        poi.mybutton.gameObject.SetActive(true);
        yield return null;
    }

    IEnumerator SaveSet(int lvl)
    {
        // ID_DUMP is written anew from the dump, and the new set overwrites indices 0..4 of this
        // level's LEVELSET_IDS.
        jsonSaveData_node["ID_DUMP"] = new JSONArray();
        for (int i = 0; i < dumpList.Count; i++)
        {
            jsonSaveData_node["ID_DUMP"][i] = dumpList[i];
        }

        for (int i = 0; i < newSetIdList.Count; i++)
        {
            jsonSaveData_node["LEVELSET_IDS"][lvl][i] = newSetIdList[i];
        }
        // Writes the whole save tree, including the dump and set just stored, directly to disk.
        File.WriteAllText(GameManager.dataPath + "saveData.json", jsonSaveData_node.ToString());
        yield return null;
    }

    /// <summary>
    /// Copies one POI's progress into the save entry at the id argument rather than at p.id, then
    /// writes the whole file.
    /// </summary>
    public IEnumerator SavePoi(GameObject poi, int id)
    {
        PointOfInterest p = poi.GetComponent<PointOfInterest>();
        jsonSaveData_node["POINTSOFINTEREST"][id][1]["ACTIVE"] = p.active;
        jsonSaveData_node["POINTSOFINTEREST"][id][2]["TOTAL_FINISHED"] = p.totalFinished;
        jsonSaveData_node["POINTSOFINTEREST"][id][3]["MARKER_SET"] = p.markerSet;
        jsonSaveData_node["POINTSOFINTEREST"][id][4]["QUIZ_ACTIVE"] = p.quizActive;
        jsonSaveData_node["POINTSOFINTEREST"][id][5]["QUEST_ACTIVE"] = p.questActive;
        jsonSaveData_node["POINTSOFINTEREST"][id][6]["QUIZ_ID"] = p.quizID;
        jsonSaveData_node["POINTSOFINTEREST"][id][7]["MARKER_FINISHED"] = p.markerFinished;
        jsonSaveData_node["POINTSOFINTEREST"][id][8]["QUIZ_FINISHED"] = p.quizFinished;
        jsonSaveData_node["POINTSOFINTEREST"][id][9]["QUEST_FINISHED"] = p.questFinished;
        jsonSaveData_node["POINTSOFINTEREST"][id][10]["MARKER_SCORE"] = p.markerScore;
        jsonSaveData_node["POINTSOFINTEREST"][id][11]["QUIZ_SCORE"] = p.quizScore;
        jsonSaveData_node["POINTSOFINTEREST"][id][12]["QUEST_SCORE"] = p.questScore;
        jsonSaveData_node["POINTSOFINTEREST"][id][13]["MARKER_LOC_X"] = p.markerX;
        jsonSaveData_node["POINTSOFINTEREST"][id][14]["MARKER_LOC_Y"] = p.markerY;
        jsonSaveData_node["POINTSOFINTEREST"][id][15]["AREA_LOC_X"] = p.areaCenterX;
        jsonSaveData_node["POINTSOFINTEREST"][id][16]["AREA_LOC_Y"] = p.areaCenterY;
        jsonSaveData_node["POINTSOFINTEREST"][id][17]["PANO_FINISHED"] = p.panoFinished;
        yield return StartCoroutine(SaveLocalData(false));
        yield return null;
    }

    /// <summary>
    /// Copies progress for every GameObject in gameManager.currentSet, keyed by each POI's own id,
    /// and writes the file once at the end.
    /// </summary>
    public IEnumerator SaveAllPoi()
    {
        foreach (GameObject poi in gameManager.currentSet)
        {
            PointOfInterest p = poi.GetComponent<PointOfInterest>();
            jsonSaveData_node["POINTSOFINTEREST"][p.id][1]["ACTIVE"] = p.active;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][2]["TOTAL_FINISHED"] = p.totalFinished;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][3]["MARKER_SET"] = p.markerSet;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][4]["QUIZ_ACTIVE"] = p.quizActive;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][5]["QUEST_ACTIVE"] = p.questActive;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][6]["QUIZ_ID"] = p.quizID;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][7]["MARKER_FINISHED"] = p.markerFinished;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][8]["QUIZ_FINISHED"] = p.quizFinished;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][9]["QUEST_FINISHED"] = p.questFinished;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][10]["MARKER_SCORE"] = p.markerScore;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][11]["QUIZ_SCORE"] = p.quizScore;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][12]["QUEST_SCORE"] = p.questScore;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][13]["MARKER_LOC_X"] = p.markerX;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][14]["MARKER_LOC_Y"] = p.markerY;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][15]["AREA_LOC_X"] = p.areaCenterX;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][16]["AREA_LOC_Y"] = p.areaCenterY;
            jsonSaveData_node["POINTSOFINTEREST"][p.id][17]["PANO_FINISHED"] = p.panoFinished;
        }
        yield return StartCoroutine(SaveLocalData(false));
        Debug.Log("All Pois saved :)");
    }

    /// <summary>
    /// With andLoad set, the full LoadJSON runs after writing, reparsing every file and reloading
    /// the set.
    /// </summary>
    public IEnumerator SaveLocalData(bool andLoad)
    {
        Debug.Log("Saving in Progress...");
        yield return StartCoroutine(WriteSaveDataJSON());
        Debug.Log("Saved.");
        if (andLoad)
        {
            yield return StartCoroutine(LoadJSON());
            Debug.Log("Loaded.");
        }
        yield return null;
    }
    
    /// <summary>
    /// Starts the quiz save without waiting, so the files are written asynchronously from the
    /// caller's point of view.
    /// </summary>
    public void SaveQuiz()
    {
        Debug.Log("Saving Quiz in Progress...");
        StartCoroutine(SavingQuizRoutine());
    }

    /// <summary>
    /// Copies the SELECTED value at position 3 of each question from the active tree into both
    /// language trees, so selections are shared across languages. It iterates over the active
    /// tree's question count and assumes both language files list their questions in the same
    /// order.
    /// </summary>
    public IEnumerator SavingQuizRoutine()
    {
        int questionsCount = jsonQuiz_node["QUESTIONS"].AsArray.Count;
        for (int i = 0; i < questionsCount; i++)
        {
            jsonQuiz_en_node["QUESTIONS"][i][3]["SELECTED"] = jsonQuiz_node["QUESTIONS"][i][3]["SELECTED"];  
            jsonQuiz_de_node["QUESTIONS"][i][3]["SELECTED"] = jsonQuiz_node["QUESTIONS"][i][3]["SELECTED"];    
        }
        yield return StartCoroutine(WriteQuizToJSON());
        Debug.Log("Saved quiz.");
    }

    /// <summary>
    /// Writes both language quiz trees; both must be parsed or assigned before this runs.
    /// </summary>
    public IEnumerator WriteQuizToJSON()
    {
        File.WriteAllText(GameManager.dataPath + "qdata_en.json", jsonQuiz_en_node.ToString());
        File.WriteAllText(GameManager.dataPath + "qdata_de.json", jsonQuiz_de_node.ToString());
        Debug.Log("qData written.");
        yield return null;
    }

    /// <summary>
    /// Overwrites all four message and quiz files from the in-memory language trees.
    /// </summary>
    public IEnumerator WriteQuizAndMessagesToJSON()
    {
        File.WriteAllText(GameManager.dataPath + "msg_en.json", jsonMessage_en_node.ToString());
        File.WriteAllText(GameManager.dataPath + "msg_de.json", jsonMessage_de_node.ToString());
        File.WriteAllText(GameManager.dataPath + "qdata_en.json", jsonQuiz_en_node.ToString());
        File.WriteAllText(GameManager.dataPath + "qdata_de.json", jsonQuiz_de_node.ToString());
        Debug.Log("JSON Quiz and Messages written!");
        yield return null;
    }

    /// <summary>
    /// Rewrites saveData.json from the whole in-memory save tree. It runs synchronously before its
    /// single yield.
    /// </summary>
    public IEnumerator WriteSaveDataJSON()
    {       
        File.WriteAllText(GameManager.dataPath + "saveData.json", jsonSaveData_node.ToString());
        yield return null;
    }

    /// <summary>
    /// Rewrites localData.json from the in-memory tree, including any remote merge done by
    /// UpdateLocalJSON.
    /// </summary>
    public IEnumerator WriteLocalDataJSON()
    {
        File.WriteAllText(GameManager.dataPath + "localData.json", jsonLocalData_node.ToString());
        Debug.Log("localData written!");
        yield return null;
    }
}
