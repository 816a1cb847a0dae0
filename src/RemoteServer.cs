/*
 * Talks to a remote file server over HTTP using WWW and UnityWebRequest. CheckForUpdates first
 * probes the version file to set connected, then reads the remote version number and either asks
 * the user to update or continues the app's start sequence. DownloadAllPrompt turns the thumbnail
 * and skybox name queues into full URLs, sums their sizes with HEAD requests and asks for
 * confirmation. It then downloads thumbnails and skyboxes one at a time through GetRemoteFile,
 * writing them into LocalDevice's folders. GetRemoteJSON fetches the data, message and quiz JSON
 * files in a fixed order and passes each one to DataHandler for parsing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class RemoteServer : MonoBehaviour
{


	/// <summary>
	/// The folder URLs end with a slash because file names are appended directly; the version URL
	/// points to a single file.
	/// </summary>
	public string urlVersion = "https://downloads.example/app/remote/version.txt";
	public string urlThumbnails = "https://downloads.example/app/remote/thumbnails/";
	public string urlTextures = "https://downloads.example/app/remote/textures/";
	public string urlRewards = "https://downloads.example/app/remote/rewards/";
	public string urlRoot = "https://downloads.example/app/remote/";
	
	/// <summary>
	/// Holds a byte sum while CalculateTotalSize runs, and whole megabytes once
	/// fileSizeRequestFinished is true.
	/// </summary>
	public int requestedFilesizesTotalMB = 0;
	public bool fileSizeRequestFinished = false;
	public bool connected = false;


	GameManager gameManager;
	DataHandler dataHandler;
	LocalDevice localDevice;
	InitializeApp initializeApp;

	/// <summary>
	/// Scratch texture reused by each download and destroyed after its bytes are written.
	/// </summary>
	public Texture2D tex;

	/// <summary>
	/// appVersion takes the remote number only after a successful GetRemoteVersion; remoteVersion
	/// holds the raw parse result.
	/// </summary>
	public int appVersion;
	public int remoteVersion;

	/// <summary>
	/// The queues hold file names only; the base URL for each kind of file is prepended when
	/// downloading.
	/// </summary>
	public List<string> thumbDownloadQueue		= new List<string>();
	public List<string> skyboxDownloadQueue 		= new List<string>();
	public List<string> filesToDownload			= new List<string>();


	void Awake()
	{
		// All collaborators must sit on the same GameObject as this component.
		localDevice 	= GetComponent<LocalDevice>();
		dataHandler 	= GetComponent<DataHandler>();
		initializeApp 	= GetComponent<InitializeApp>();
		gameManager 	= GetComponent<GameManager>();
	}


	public void CheckConnectivity()
	{
		Debug.Log("CheckConnectivity");
		StartCoroutine( CheckConnection());
	}

	/// <summary>
	/// Only the error string decides the result: a response without an error sets connected to
	/// true. Callers wait on this coroutine and then read connected.
	/// </summary>
	public IEnumerator CheckConnection () 
	{
		UserInterface.LoadingSymbolOn(12);
		WWW www = new WWW(urlVersion);
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			connected = false;
			Debug.LogWarning("Error: " + www.error + " URL: " + urlVersion);
		}
		else if(www.isDone)
		{
			connected = true;
		}
	}

	public IEnumerator CheckForUpdates()
	{

		// Started by name, which works because CheckConnection takes no parameters; the yield
		// waits until it completes.
		yield return StartCoroutine("CheckConnection");
		
		if(connected)
		{
			// get remote version
			yield return GetRemoteVersion();
			
			// do the version comparison
			if ( appVersion != GameManager.localVersionNumber)
			{
				// A mismatch in either direction shows the update prompt. If the fetch or parse
				// failed, or the testing flag is set, appVersion stays 0, so the prompt appears
				// unless the local number is also 0.
				UserInterface.DisplayPrompt(0, 3, 1);	
				Debug.Log ("UserInterface.DisplayPrompt");
				
				yield return UserInterface.InputRegistered();

				if(UserInterface.promptAccepted)
				{
					Debug.Log("Run Update");
					// The update is started without waiting, and the prompt is reset right
					// afterwards.
					StartCoroutine(gameManager.RunUpdate());
					UserInterface.ResetPrompt();
				}
				else if (UserInterface.promptDeclined)
				{
					UserInterface.ResetPrompt();
					Debug.Log("Continue without updating");
					StartCoroutine(initializeApp.ContinueInitSquenceAfterUpdateCheck());
				}
			}
			else
			{
				DebugMode.DebugThis("Up to date");
				Debug.Log("UserInterface.DisplayMessage: The latest version is installed");
				StartCoroutine(initializeApp.ContinueInitSquenceAfterUpdateCheck());
			}
		}
		else
		{
			// With no connection, no version check and no further start step run from here.
			UserInterface.DisplayPrompt(2, 3, 0);	
			Debug.Log ("UserInterface.DisplayPrompt: No connection, please enable mobile data or wlan and try again");
		}

	}

	public IEnumerator GetRemoteVersion()
	{	
		UserInterface.LoadingSymbolOn(12);
		// Reset first so that a failed request leaves 0 rather than an older number.
		appVersion = 0;
		WWW www = new WWW(urlVersion);
		yield return www;

		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning(www.error + "URL: " + urlVersion);
		}
		else
		{
			// The body must be a plain integer; with the default number style, surrounding
			// whitespace such as a trailing newline is accepted, and any other text leaves success
			// false.
			var success = Int32.TryParse(www.text, out remoteVersion);
			
			// do the version comparison
			if (success)
			{
				// With the testing flag set, the remote number is parsed but not copied to
				// appVersion.
				if(GameManager.pcTestingIsOnline)
				{
					// nothing
				}
				else
				{
					appVersion = remoteVersion;
					Debug.Log("RemoteServer.appVersion is " + remoteVersion + ". Local version is: " + GameManager.localVersionNumber);
				}
				
			}
			else
			{
				Debug.LogWarning("Parsing remote version number FAILED!");
			}
			
		}
	}

	public IEnumerator DownloadAllPrompt()
	{

		
		// Both the list and the total are reset, so a repeated call does not add earlier sizes.
		filesToDownload.Clear();
		requestedFilesizesTotalMB = 0;
		foreach(string thumb in thumbDownloadQueue)
		{
			Debug.Log(urlThumbnails + thumb);
			
			filesToDownload.Add(urlThumbnails + thumb);
		}
		foreach(string tex in skyboxDownloadQueue)
		{
			Debug.Log(urlTextures + tex);
			
			filesToDownload.Add(urlTextures + tex);
		}
		
		string[] urls = filesToDownload.ToArray();
		fileSizeRequestFinished = false;
		string urlsDebug = string.Empty;
		foreach(string s in urls)
		{
			urlsDebug = urlsDebug + " " + s;
		}
		Debug.Log("Sizes: " + urlsDebug);
		// Waits for all HEAD requests; afterwards requestedFilesizesTotalMB holds whole megabytes.
		yield return CalculateTotalSize(urls);
		Debug.LogWarning("Downloadsize: " + requestedFilesizesTotalMB);
		localDevice.CheckDiskSpace();
		
		
		UserInterface.DisplayPrompt(0, 3, 1);	
		
		
		Debug.Log ("UserInterface.DisplayPrompt");
		
		yield return UserInterface.InputRegistered();

		if(UserInterface.promptAccepted)
		{
			Debug.Log("Download");
			// Thumbnails finish before any skybox starts, and each file waits for the previous
			// one.
			yield return StartCoroutine(DownloadThumbnails());
			yield return StartCoroutine(DownloadSkyboxTextures());
			UserInterface.ResetPrompt();
		}
		else if (UserInterface.promptDeclined)
		{
			UserInterface.ResetPrompt();
			Debug.Log("Continue without updating");
		}
		
	}
	
	public IEnumerator DownloadThumbnails()
	{

		if(thumbDownloadQueue.Count > 0)
		{
			foreach(string s in thumbDownloadQueue)
			{
				yield return StartCoroutine(GetRemoteFile(false, true, false, urlThumbnails, s));
				Debug.Log("try get file: " + urlThumbnails + s);
			}
		}
		else
		{
			Debug.Log("ThumbQueue empty.");
		}
		
		yield return null;
	}
	
	public IEnumerator DownloadSkyboxTextures()
	{

		if(skyboxDownloadQueue.Count > 0)
		{
			foreach(string s in skyboxDownloadQueue)
			{
				yield return StartCoroutine(GetRemoteFile(true, false, false, urlTextures, s));
			}
		}
		else
		{
			Debug.Log("TextureQueue empty.");
		}
		yield return null;
	}
	
	public IEnumerator GetRemoteFile(bool isSkyboxTexture, bool isThumbnailTexture, bool isJSON, string path, string filename)
	{
		UserInterface.LoadingSymbolOn(12);
		WWW www = new WWW(path + filename);
		Debug.Log("get file: "+path + filename);
		yield return www;

		// On failure the file is skipped and only the connected flag is refreshed; no retry
		// follows.
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
			
			yield return StartCoroutine(CheckConnection());
		}
		else
		{
			if(isSkyboxTexture)
			{
				UserInterface.LoadingSymbolOn(10);
				// LoadImageIntoTexture resizes the texture to the image's own size, so 2048 by
				// 1024 is only a starting value; the image is then re-encoded as JPG.
				tex = new Texture2D(2048, 1024, TextureFormat.RGB24, false);
				www.LoadImageIntoTexture(tex);
				byte[] bytes = tex.EncodeToJPG();
				yield return bytes;
				// The file keeps its server name, so filename must carry its extension;
				// LoadSkyboxFromFile later looks for the name plus .jpg.
				File.WriteAllBytes(localDevice.skyboxTextureFolder + filename , bytes);
				Destroy(tex);

				Debug.Log ("Finished Downloading thumbnail!");
			}
			
			// This is not an else: if both flags were true, the download would be saved twice,
			// once to each folder.
			if(isThumbnailTexture)
			{
				UserInterface.LoadingSymbolOn(10);
				tex = new Texture2D(256, 256, TextureFormat.RGB24, false);
				www.LoadImageIntoTexture(tex);
				byte[] bytes = tex.EncodeToPNG();
				yield return bytes;
				File.WriteAllBytes(localDevice.thumbnailTextureFolder + filename , bytes);
				Destroy(tex);
				
				Debug.Log ("Finished Downloading thumbnail!");
			}
		}
		yield return null;
		// The loading symbol is switched off on both the success path and the error path.
		UserInterface.LoadingSymbolOff();
	}

	public IEnumerator GetRemoteJSON()
	{
		string remoteJSONstring = string.Empty;

		// The five files are fetched in turn; a failed request is only logged and the next file is
		// still tried, so a partial update is possible.
		WWW www = new WWW(urlRoot + "remoteData.json");
		yield return www;

		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("GetRemoteJSON: " + www.error);
		}
		else if(www.isDone)
		{
			remoteJSONstring = www.text;
			Debug.Log("Got JSON from: '"+urlRoot+ "remoteData.json'.");
			// Parsing is waited on before the next request starts.
			yield return dataHandler.JSONParseRemote(remoteJSONstring);
		}


		string remoteJSONMessage_de_string = string.Empty;

		WWW www1 = new WWW(urlRoot + "msg_de.json");
		yield return www1;
		
		if(!string.IsNullOrEmpty(www1.error))
		{
			Debug.LogWarning("GetRemoteJSONMessage_de: " + www1.error);
		}
		else if(www1.isDone)
		{
			remoteJSONMessage_de_string = www1.text;
			Debug.Log("Got JSON from: '"+urlRoot+ "msg_de.json'.");
			// The message and quiz parsers receive a language code that matches the file name.
			yield return dataHandler.JSONMessagesParseRemote(remoteJSONMessage_de_string, "de");
		}

		string remoteJSONMessage_en_string = string.Empty;
		
		WWW www2 = new WWW(urlRoot + "msg_en.json");
		yield return www2;
		
		if(!string.IsNullOrEmpty(www2.error))
		{
			Debug.LogWarning("GetRemoteJSONMessage_en: " + www2.error);
		}
		else if(www2.isDone)
		{
			remoteJSONMessage_en_string = www2.text;
			Debug.Log("Got JSON from: '"+urlRoot+ "msg_en.json'.");
			yield return dataHandler.JSONMessagesParseRemote(remoteJSONMessage_en_string, "en");
		}
		
		
		string remoteJSONQuiz_en_string = string.Empty;
		
		WWW www3 = new WWW(urlRoot + "qdata_en.json");
		yield return www3;
		
		if(!string.IsNullOrEmpty(www3.error))
		{
			Debug.LogWarning("GetRemoteJSONQuiz_en: " + www3.error);
		}
		else if(www3.isDone)
		{
			remoteJSONQuiz_en_string = www3.text;
			Debug.Log("Got JSON from: '"+urlRoot+ "qdata_en.json'.");
			yield return dataHandler.JSONQuizParseRemote(remoteJSONQuiz_en_string, "en");
		}
		
		string remoteJSONQuiz_de_string = string.Empty;
		
		WWW www4 = new WWW(urlRoot + "qdata_de.json");
		yield return www4;
		
		if(!string.IsNullOrEmpty(www4.error))
		{
			Debug.LogWarning("GetRemoteJSONQuiz_de: " + www4.error);
		}
		else if(www4.isDone)
		{
			remoteJSONQuiz_de_string = www4.text;
			Debug.Log("Got JSON from: '"+urlRoot+ "qdata_de.json'.");
			yield return dataHandler.JSONQuizParseRemote(remoteJSONQuiz_de_string, "de");
		}

		Debug.Log("Downloaded JSON strings from server.");
		yield return null;
	}


	public IEnumerator GetRemoteThumbnail(string thumb)
	{

		// The connection check runs first, but the download is attempted whatever its result.
		yield return StartCoroutine( CheckConnection());

		WWW www = new WWW(urlThumbnails + thumb);
		yield return www;

		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
		}
		else
		{

			tex = new Texture2D(256, 256, TextureFormat.RGB24, false);
			www.LoadImageIntoTexture(tex);
			byte[] bytes = tex.EncodeToPNG();
			yield return bytes;
			File.WriteAllBytes(localDevice.thumbnailTextureFolder + thumb , bytes);
			Destroy(tex);
			
			Debug.Log ("Finished Downloading thumbnail!");
		}

	}

	public IEnumerator SumRequestedFileSizes(string[] u)
	{
		fileSizeRequestFinished = false;
		// Started by name with a single argument, which Unity allows for a coroutine with one
		// parameter; callers can also poll fileSizeRequestFinished.
		yield return StartCoroutine("CalculateTotalSize" , u);
	}

	IEnumerator CalculateTotalSize(String[] urls)
	{
		
		
		for (int i = 0; i < urls.Length; i++)
		{
			string url = urls[i];
			// HEAD requests fetch headers only, so no file body is downloaded just to measure it.
			UnityWebRequest webRequest = UnityWebRequest.Head(url);
			yield return webRequest.SendWebRequest();
			
			if (webRequest.isHttpError) 
			{ 
				Debug.LogError("WWW Error (Probably wrong URL) " + webRequest.error + "URL: " + url); 
			} 
			else if (webRequest.isNetworkError) 
			{ 
				Debug.LogError("WWW Error (Network failure) " +
					webRequest.error); 
			} 
			
			// The header is read even after an error; a missing or non-numeric value makes
			// TryParse give 0, so that file adds nothing to the total.
			string contentLength = webRequest.GetResponseHeader("Content-Length");
			
			int filesize;
			Int32.TryParse(contentLength, out filesize);
			
			requestedFilesizesTotalMB += filesize;
			// Disposed on each pass so that requests do not pile up.
			webRequest.Dispose();
		}
		// Rounded to whole megabytes: 2,900,000 bytes gives 3. The int total overflows beyond
		// about 2.1 GB.
		requestedFilesizesTotalMB = Mathf.RoundToInt(requestedFilesizesTotalMB / 1000000f);

		// Set only after the loop and the rounding, so pollers see the final total.
		fileSizeRequestFinished = true;

		yield return null;
	}
	
}
