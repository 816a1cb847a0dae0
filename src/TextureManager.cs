/*
 * Sets the scene skybox and loads point-of-interest thumbnails, each taken from built-in Resources
 * or from image files the downloader wrote to LocalDevice's folders. Awake loads the pano/00
 * resource as the default and applies it at once. LoadSkybox prefers a resource under pano/ and
 * falls back to a .jpg file in the skybox folder. Both paths end in the static ApplyNewSkybox,
 * which changes the shared skybox material from RenderSettings. Thumbnails are stored on the
 * PointOfInterest component and then applied through it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TextureManager : MonoBehaviour 
{

	public Material currentSkyboxMaterial;

	Texture2D skyboxTexture;
	/// <summary>
	/// Static so that SetDefaultSkybox can restore it without an instance; it is set in Awake.
	/// </summary>
	public static Texture2D defaultSkyboxTexture;

	LocalDevice localDevice;

	void Awake()
	{
		defaultSkyboxTexture = Resources.Load("pano/00") as Texture2D;
		localDevice = GetComponent<LocalDevice>();
		ApplyNewSkybox(defaultSkyboxTexture);
	}
	

	public static void SetDefaultSkybox()
	{
		ApplyNewSkybox(defaultSkyboxTexture);
	}

	public static void ApplyNewSkybox(Texture2D tex)
	{
		// Changes the material assigned in RenderSettings itself, so everything using that
		// material sees the new texture.
		RenderSettings.skybox.SetTexture ("_MainTex", tex);
		RenderSettings.skybox.mainTexture.wrapMode = TextureWrapMode.Clamp;
	}
	
	/// <summary>
	/// Returns null when the file does not exist; the 4 by 4 size is replaced by the decoded
	/// image's size.
	/// </summary>
	public static Texture2D LoadPNG(string filePath) {
		
		Texture2D tex = null;
		
		if (File.Exists(filePath))     
		{
			byte[] fileData = File.ReadAllBytes(filePath);
			tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
			Debug.Log("Loaded: " +filePath);
		}
		else
			{
			Debug.Log("File doesn't extist: " + filePath);
		
		}
		return tex;
	}
	
	/// <summary>
	/// Same steps as LoadPNG; LoadImage decodes either PNG or JPG data, so the method name only
	/// states the expected file type.
	/// </summary>
	public static Texture2D LoadJPG(string filePath) {
		
		Texture2D tex = null;
		
		if (File.Exists(filePath))     
		{
			byte[] fileData = File.ReadAllBytes(filePath);
			tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
			Debug.Log("Loaded: " +filePath);
		}
		else
		{
			Debug.Log("File doesn't extist: " + filePath);
			
		}
		return tex;
	}
	
	public IEnumerator LoadSkybox(string texture)
	{

		// A resource named pano/ plus the name takes priority over a downloaded file with the same
		// name.
		if (TextureExistsInResources(texture))
		{
			yield return StartCoroutine( LoadTextureFromResources(texture) );
		}
		else
		{
			yield return StartCoroutine(LoadSkyboxFromFile(texture) );
		}

		yield return null;
	}

	public bool TextureExistsInResources(string skyboxName)
	{
		if (Resources.Load("pano/" + skyboxName) != null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}


	public bool ThumbnailExistsInResources(string thumbFileName)
	{
		if (Resources.Load("thumbs/" + thumbFileName) != null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public IEnumerator LoadTextureFromResources(string t)
	{
		Debug.Log("Looking for: "+t);
		
		if (Resources.Load("pano/" + t) != null)
		{
			skyboxTexture = Resources.Load("pano/" + t) as Texture2D;
			skyboxTexture.wrapMode = TextureWrapMode.Clamp;
			

			Debug.Log("Texture: '" + t + "' added from Resources.");
		}
		else
		{
			Debug.LogError("Whoops... Resources.Load texture");
		}
		// Runs whether or not the load succeeded, so it applies whatever skyboxTexture holds at
		// that moment.
		ApplyNewSkybox(skyboxTexture);
		Debug.Log("New Skybox applied");
		yield return null;
	}

	public IEnumerator LoadSkyboxFromFile(string s)
	{
		// The name is given without an extension; for example "12" is looked up as the skybox
		// folder path plus 12.jpg.
		Texture2D loadedTexture = LoadJPG(  localDevice.skyboxTextureFolder + s + ".jpg");

		Debug.Log("Try file: " + localDevice.skyboxTextureFolder + s + ".jpg");
		
		yield return loadedTexture;
		if(loadedTexture == null)
		{
			Debug.LogError("Texture is null :( .");
			// A missing file is only logged, and the skybox stays as it is.
			yield break;
		}
		
		skyboxTexture = loadedTexture;
		skyboxTexture.wrapMode = TextureWrapMode.Clamp;

		ApplyNewSkybox(skyboxTexture);
		Debug.Log("New Skybox applied");
		yield return null;
	}
	
	public IEnumerator LoadThumbnail(GameObject pPoiGO, string thumbPath)
	{

		Texture2D loadedTexture = LoadPNG( thumbPath);

		yield return loadedTexture;
		if(loadedTexture == null)
		{
			Debug.LogError("Texture is null :( .");
		}

		// Assigned even when null, so the POI's thumbnail is cleared if the file is missing.
		pPoiGO.GetComponent<PointOfInterest>().thumbnail = loadedTexture;
		POIApplyThumbnail(pPoiGO);

	}
	
	public IEnumerator LoadThumbnailFromResources(GameObject pPoiGO, string thumbFileName)
	{
		// A missing resource is only logged, and the POI keeps its previous thumbnail.
		if (Resources.Load("thumbs/" + thumbFileName) != null)
		{
			pPoiGO.GetComponent<PointOfInterest>().thumbnail = Resources.Load("thumbs/" + thumbFileName) as Texture2D;
			POIApplyThumbnail(pPoiGO);
		}
		else
		{
			Debug.LogError("Whoops... Resources.Load thumbnail");
		}
		
		yield return null;
	}
	
	public void POIApplyThumbnail(GameObject pPoiGO)
	{
		PointOfInterest poi = pPoiGO.GetComponent<PointOfInterest>();
		poi.ApplyThumbnail();
	}

	
}
