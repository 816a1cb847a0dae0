/*
 * Checks for and creates files and folders under GameManager's data and root paths, starts the
 * JSON copy through DataHandler, and compares free disk space with the download size RemoteServer
 * has requested. The DiskSpace, RemoteServer and DataHandler components are taken from the same
 * GameObject in Awake, so they must be present before any method here runs.
 */
using System.IO;
using UnityEngine;

public class LocalDevice : MonoBehaviour
{
    private DiskSpace diskSpace;
    RemoteServer remoteServer;
    DataHandler dataHandler;
    public string thumbnailTextureFolder;
    public string skyboxTextureFolder;
    public string localRewardFolder;
    public int fileSizeOverhead = 50;

    private void Awake() {
        diskSpace = GetComponent<DiskSpace>();
        remoteServer = GetComponent<RemoteServer>();
        dataHandler = GetComponent<DataHandler>();
    }

    /// <summary>
    /// Joins dataPath and the file name directly, with no separator added, unlike the folder checks
    /// below.
    /// </summary>
    public bool FileExists(string file){
        if(File.Exists(GameManager.dataPath + file)){ return true; }
        else{ return false; }
    }
    public bool FileExists(string folder, string file){

        if(File.Exists(GameManager.dataPath + folder + "/" + file)){ 
            Debug.Log("File '" + GameManager.dataPath + folder + "/" + file + "' exists.");
            return true; 
        }
        else{ 
            Debug.Log("File '" + GameManager.dataPath + folder + "/" + file + "' doesn't exists local."); 
            return false; 
        }
    }
    public bool FolderExists(string folder){
        string fullpath = GameManager.dataPath + "/" + folder + "/";
        if(Directory.Exists(fullpath)){ return true; }
        else{ Debug.LogWarning("Folder '" + folder + "' doesn't exist!"); return false; }
    }
    /// <summary>
    /// The isRoot overload resolves the folder against rootPath instead of dataPath; the bool only
    /// selects the overload.
    /// </summary>
    public bool FolderExists(string folder, bool isRoot){
        string fullpath = GameManager.rootPath + "/" + folder + "/";
        if(Directory.Exists(fullpath)){ return true; }
        else{ Debug.LogWarning("Folder doesn't exist!"); return false; }
    }
    public void CreateFolder(string folder){
        string fullpath = GameManager.dataPath + folder + "/";
        Directory.CreateDirectory(fullpath);
    }
    public void CreateFolder(string folder, bool isRoot){
        string fullpath = GameManager.rootPath + "/" + folder + "/";
        Directory.CreateDirectory(fullpath);
    }
    /// <summary>
    /// Starts the copy coroutine and returns at once, so the files may not exist yet when this
    /// returns.
    /// </summary>
    public void CopyJSON(){
        StartCoroutine(dataHandler.CreateLocalJSONFromResources());
    }
    
    public bool CheckDiskSpace(){
        // Free space must strictly exceed the requested total plus fileSizeOverhead: with 200 MB
        // requested and the default overhead of 50, 251 MB passes and 250 MB fails.
        if(diskSpace.AvailableMBAsInt() > ( remoteServer.requestedFilesizesTotalMB + fileSizeOverhead)){
            Debug.Log("Enough disk space available.");
            DebugMode.DebugThis("DiskSpace:true");
            return true;
        }else{
            Debug.Log("Not enough disk space.");
            DebugMode.DebugThis("DiskSpace:fail");
            return false;
        }
    }
    public bool ThumbnailExistsLocal(string thumbFileName){
        if(!FileExists("thumbnails", thumbFileName))
            return false;
        else
            return true;
    }
    public bool TextureExistsLocal(string textureFileName){
        if(!FileExists("textures", textureFileName))
            return false;
        else
            return true;
    }
}
