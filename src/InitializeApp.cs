/*
 * Runs the app's startup chain as one coroutine. Stored preferences and level stats are read into
 * GameManager's static fields, local folders and JSON files are checked or recreated, and then the
 * server connection is tested. When connected, only the update check runs here. When not
 * connected, the chain goes straight to loading the JSON and enabling the start screen.
 * PlayerPrefsSetup must run before StartupSequence because it loads the stored reset flag that
 * StartupSequence uses to decide whether to recopy the JSON files.
 */
using System.Collections;
using UnityEngine;

public class InitializeApp : MonoBehaviour
{
    public LocalDevice localDevice;
    public RemoteServer remoteServer;
    public DataHandler dataHandler;

    /// <summary>
    /// All three references are fetched from this same GameObject, replacing anything assigned in
    /// the Inspector.
    /// </summary>
    private void Awake(){
        remoteServer = GetComponent<RemoteServer>();
        localDevice = GetComponent<LocalDevice>();
        dataHandler = GetComponent<DataHandler>();
    }
    /// <summary>
    /// Each step is yielded, so the next one starts only after the previous coroutine finishes. Of
    /// the methods here, only the two Continue methods turn off the loading symbol switched on
    /// first, and only when no new set is being created.
    /// </summary>
    public IEnumerator InitSequence(){
        UserInterface.LoadingSymbolOn(9);

        yield return StartCoroutine(PlayerPrefsSetup());
        yield return StartCoroutine(StartupSequence());                             // check/create folders on device
        Debug.Log("Startup: Checked/Created files and folders on device.");

        yield return StartCoroutine( remoteServer.CheckConnection() );              // Check for connection
        // In the connected branch, the JSON load and start-button step below is not started from
        // here.
        if(remoteServer.connected){                                                 // If connected

            yield return StartCoroutine(remoteServer.CheckForUpdates());            // check for new content > download
            Debug.Log("Checked for updates.");

        }else{
            Debug.Log("Not Connected. Continue sequence >>> Check/Parse JSON");
            yield return StartCoroutine(ContinueInitSquenceAfterUpdateCheck());     // Continue with check JSON

        }
        Debug.Log("InitializeApp.InitSequence end.");
    }
    private IEnumerator PlayerPrefsSetup(){
        
        // If no version is stored, the built-in local version number is saved; otherwise the
        // stored number replaces it, so after the first run the saved value wins.
        if(!PlayerPrefs.HasKey("version")){ PlayerPrefs.SetInt("version", GameManager.localVersionNumber); }
        else{ GameManager.localVersionNumber = PlayerPrefs.GetInt("version"); }

        if(!PlayerPrefs.HasKey("currentLevel")){
            PlayerPrefs.SetInt("currentLevel", GameManager.initialLevel);
            GameManager.currentLevel = GameManager.initialLevel;
        }else{
            GameManager.currentLevel = PlayerPrefs.GetInt("currentLevel");
        }

        // Language defaults to "de" the first time and is read back from prefs in both branches.
        if(!PlayerPrefs.HasKey("language")){
            PlayerPrefs.SetString("language", "de");
            GameManager.language = PlayerPrefs.GetString("language");
        }else{
            GameManager.language = PlayerPrefs.GetString("language");
        }

        // Music and sounds are stored as ints: a missing key is saved as 1 (on), a stored 1 means
        // on, and any other value, such as 0, means off.
        if(!PlayerPrefs.HasKey("music")){
            PlayerPrefs.SetInt("music", 1);
            GameManager.musicOn = true;
        }else if(PlayerPrefs.GetInt("music") == 1){
            GameManager.musicOn = true;
        }else{
            GameManager.musicOn = false;
        }

        if(!PlayerPrefs.HasKey("sounds")){
            PlayerPrefs.SetInt("sounds", 1);
            GameManager.soundsOn = true;
        }else if(PlayerPrefs.GetInt("sounds") == 1){
            GameManager.soundsOn = true;
        }else{
            GameManager.soundsOn = false;
        }

        // A missing reset key is saved as 0 without touching GameManager.reset; a stored 1 sets
        // the flag and any other value clears it.
        if(!PlayerPrefs.HasKey("reset")){
            PlayerPrefs.SetInt("reset", 0);
        }else if(PlayerPrefs.GetInt("reset") == 1){
            GameManager.reset = true;
        }else{
            GameManager.reset = false;
        }

        // Level stats are loaded as the last part of preference setup, before the values are
        // logged.
        yield return StartCoroutine(LoadStats());

        Debug.Log("lVersion= "+ GameManager.localVersionNumber + " .language= " + GameManager.language + " .curLvl= " + GameManager.currentLevel + " .music= " + GameManager.musicOn + " .sounds= " + GameManager.soundsOn + " .reset= " + GameManager.reset );

        yield return null;
    }
    private IEnumerator StartupSequence(){
        // The local folder sits under rootPath, not dataPath. If it is missing, the app is treated
        // as freshly installed and reset is set so that the JSON files are copied below.
        if(!localDevice.FolderExists("local", true)){
            localDevice.CreateFolder("local", true);
            GameManager.reset = true;
        }

        if(!localDevice.FolderExists("textures")){
            localDevice.CreateFolder("textures");
            // The texture and thumbnail folder paths are set the same way whether or not the
            // folder had to be created.
            localDevice.skyboxTextureFolder = GameManager.dataPath + "/" + "textures" + "/";
        }else{
            localDevice.skyboxTextureFolder = GameManager.dataPath + "/" + "textures" + "/";
        }

        if(!localDevice.FolderExists("thumbnails")){
            localDevice.CreateFolder("thumbnails");
            localDevice.thumbnailTextureFolder = GameManager.dataPath + "/" + "thumbnails" + "/";
        }else{
            localDevice.thumbnailTextureFolder = GameManager.dataPath + "/" + "thumbnails" + "/";
        }

        // Any one of the four JSON files missing, or the reset flag, triggers CopyJSON, which
        // starts the copy as a separate coroutine rather than finishing it here.
        if(!localDevice.FileExists("localData.json") || !localDevice.FileExists("saveData.json") || !localDevice.FileExists("msg_de.json") || !localDevice.FileExists("msg_en.json") || GameManager.reset){
            localDevice.CopyJSON();
        }

        // Clearing the in-memory flag means a reset is acted on once per startup; the stored reset
        // pref is not changed here.
        GameManager.reset = false;
        dataHandler.LoadMessages();
        yield return null;
    }
    public IEnumerator ContinueInitSquenceAfterUpdateCheck(){
        Debug.Log("Continue Init Sequence");
        yield return StartCoroutine( dataHandler.LoadJSON() );
        // The UserInterface is looked up by the Player tag on each call, so a GameObject with that
        // tag must exist once the JSON has loaded.
        UserInterface userInterface = GameObject.FindGameObjectWithTag("Player").GetComponent<UserInterface>();
        userInterface.UpdateLevelStars();
        userInterface.EnableStartButton();
        Debug.Log("Enable Startbutton.");

        // While the data handler is still creating a new set, the loading symbol stays on.
        if(!dataHandler.isCreatingNewSet){
            UserInterface.LoadingSymbolOff();
        }
    }
    /// <summary>
    /// Same steps as ContinueInitSquenceAfterUpdateCheck, except that the start button is not
    /// enabled.
    /// </summary>
    public IEnumerator ContinueAfterRetryLevel(){
        Debug.Log("Continue Init Sequence");
        yield return StartCoroutine( dataHandler.LoadJSON() );
        UserInterface userInterface = GameObject.FindGameObjectWithTag("Player").GetComponent<UserInterface>();
        userInterface.UpdateLevelStars();

        if(!dataHandler.isCreatingNewSet){
            UserInterface.LoadingSymbolOff();
        }
    }

    /// <summary>
    /// Appends six entries to GameManager.lvlStats: index 0 is always 0, and indices 1 to 5 hold
    /// the stored lvl1 to lvl5 values, each saved as 0 when missing. The indices match level
    /// numbers only if the list is empty when this runs.
    /// </summary>
    public IEnumerator LoadStats(){
        GameManager.lvlStats.Add(0);
        GameManager.lvlStats[0] = 0;

        GameManager.lvlStats.Add(0);
        if(!PlayerPrefs.HasKey("lvl1")){
            PlayerPrefs.SetInt("lvl1", 0);
            GameManager.lvlStats[1] = 0;
        }else{
            GameManager.lvlStats[1] = PlayerPrefs.GetInt("lvl1");
        }

        GameManager.lvlStats.Add(0);
        if(!PlayerPrefs.HasKey("lvl2")){
            PlayerPrefs.SetInt("lvl2", 0);
            GameManager.lvlStats[2] = 0;
        }else{
            GameManager.lvlStats[2] = PlayerPrefs.GetInt("lvl2");
        }

        GameManager.lvlStats.Add(0);
        if(!PlayerPrefs.HasKey("lvl3")){
            PlayerPrefs.SetInt("lvl3", 0);
            GameManager.lvlStats[3] = 0;
        }else{
            GameManager.lvlStats[3] = PlayerPrefs.GetInt("lvl3");
        }

        GameManager.lvlStats.Add(0);
        if(!PlayerPrefs.HasKey("lvl4")){
            PlayerPrefs.SetInt("lvl4", 0);
            GameManager.lvlStats[4] = 0;
        }else{
            GameManager.lvlStats[4] = PlayerPrefs.GetInt("lvl4");
        }

        GameManager.lvlStats.Add(0);
        if(!PlayerPrefs.HasKey("lvl5")){
            PlayerPrefs.SetInt("lvl5", 0);
            GameManager.lvlStats[5] = 0;
        }else{
            GameManager.lvlStats[5] = PlayerPrefs.GetInt("lvl5");
        }
        yield return null;
    }
}
