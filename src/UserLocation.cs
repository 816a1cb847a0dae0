/*
 * Tracks the device location for a quest map. It starts the location service, polls every five
 * seconds whether GPS is on, subscribes to location updates, and turns longitude and latitude into
 * map offsets that place and rotate a user marker. startedService gates the polling loop,
 * continuousCheckRunning stops a second loop from being launched, and StopService tears everything
 * down and clears both flags. When pcTestGPSenabled is set, Unity's Input.location data and a
 * repeating Loc call are used instead of the Android GPS readings. Progress is appended to
 * questGPSDebug as short tokens.
 */
using UnityEngine;
using UnityEngine.UI;
using DeadMosquito.AndroidGoodies;
using System.Collections;

public class UserLocation : MonoBehaviour {
	
	public bool pcTestGPSenabled;
	public Text textObj;
	public Text questGPSDebug;
	public GameObject questMapPanel;
	public Vector2 inputGeoCoordinates;
	public  Vector2 outputCoordinates;
	public RectTransform userLocationSymbol;
	public GameObject gpsImage;
	public GameObject gpsLocImage;

	bool initialising = false;
	bool running = false;
	bool startedService;

	bool startedCheck;
	public bool enableUpdateLocation;

	public bool isGPSenabled;
	public bool isReceivingSignal;

	GameManager gameManager;
	public  Quest quest;


	Quaternion userBearing;

	//coordiantes all maps..
	float absoluteMapGeoCoordinates_longMin = 12.97584f;
	/// <summary>
	/// Geographic origin of the map (longitude 12.97584, latitude 47.78088);
	/// CalculatedMapCoordinates measures every offset from this point.
	/// </summary>
	float absoluteMapGeoCoordinates_latMin = 47.78088f;

	//factor long2meter
	Vector2 factor = new Vector2(57762.83f, 86096.26f);

	int gpsCheckCount;

	bool continuousCheckRunning;
	/// <summary>
	/// Caches the GameManager found on the object tagged "GameManager", and starts with no polling
	/// loop marked as running.
	/// </summary>
	void Start () {
		
		gameManager = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
		continuousCheckRunning = false;
}

	/// <summary>
	/// Subtracts the map origin and scales by factor (57762.83 per degree of longitude, 86096.26
	/// per degree of latitude), rounding up. Example: (12.98584, 47.78588) gives offsets 0.01 and
	/// 0.005, which become 577.63 and 430.48 and round up to (578, 431). Points west or south of
	/// the origin give negative results.
	/// </summary>
	public Vector2 CalculatedMapCoordinates (Vector2 inputCoordinates){

		Vector2 result;
		//distance from map origin in longitude
		float xDis = inputCoordinates.x - absoluteMapGeoCoordinates_longMin;

		// distance from map origin in latitude
		float yDis = inputCoordinates.y - absoluteMapGeoCoordinates_latMin;


		// distance from map origin in 'pixel' u can say
		result = new Vector2(Mathf.CeilToInt(xDis * factor.x), Mathf.CeilToInt(yDis * factor.y));

		return result;
	}

	/// <summary>
	/// Shows the loading symbol, fills the distance text from entry 12 of the loaded "TEXT"
	/// messages, then hands off to IEInitializeQuest.
	/// </summary>
	public void InititalizeQuest(){
		UserInterface.LoadingSymbolOn (14);
		quest.questDistanceText.SetActive (true);
		quest.questDistanceText.GetComponent<Text> ().text = ""+(string)DataHandler.jsonMessage_node ["TEXT"] [12];
		StartCoroutine (IEInitializeQuest ());


	}

	/// <summary>
	/// Marks the service as started so ContGPSCheck keeps rescheduling itself, launches that loop
	/// if it is not already running, then waits for one IECheckGPS pass; it does not call
	/// IEStartService.
	/// </summary>
	public IEnumerator IEInitializeQuest() {
		startedService = true;
		if (startedService) {
			if (!continuousCheckRunning) {
				StartCoroutine (ContGPSCheck ());
			}
			yield return StartCoroutine (IECheckGPS ());
		} else {
			Debug.LogWarning ("Service couldn't be initialized");
			questGPSDebug.text += " Service failure ";
			UserInterface.LoadingSymbolOff ();
			yield return null;
		}
}

	public IEnumerator IEStartService() {
		Debug.Log ("Check for Service");

		// First, check if user has location service enabled
		if (!Input.location.isEnabledByUser)

		{

			Debug.Log ("location service not enabled.");

			// Returns without calling Input.location.Start; startedService keeps whatever value it
			// had.
			UserInterface.DisplayMessageAsPrompt (21, 0);
		yield break;

	}
		// Start service before querying location
		Input.location.Start();
		questGPSDebug.text = "Servicestart";
		// Wait until service initializes
		int maxWait = 20;
		// Waits in one-second steps while the service is still initializing or stopped. maxWait
		// counts down from 20, so after 20 waits it reaches 0 and the timeout branch runs.
		while ((Input.location.status == LocationServiceStatus.Initializing || Input.location.status == LocationServiceStatus.Stopped) && maxWait > 0)
		{
			yield return new WaitForSeconds(1);
			Debug.Log ("Wait for service start "+maxWait);
			maxWait--;
			if (maxWait < 1)
			{
				Debug.LogError ("Timed out");
				UserInterface.DisplayMessageAsPrompt (21, 0);
				questGPSDebug.text = "Timed out";
				startedService = false;
				UserInterface.LoadingSymbolOff ();
			yield break;
		}
	}
		Debug.Log("IEStartService continue");
		// Connection has failed
		if (Input.location.status == LocationServiceStatus.Failed)
		{
			// Clearing startedService here makes the next ContGPSCheck pass stop rescheduling
			// itself.
			startedService = false;
			Debug.Log ("Unable to determine device location");
			UserInterface.DisplayMessageAsPrompt (21, 0);
			UserInterface.LoadingSymbolOff ();
		yield break;
	}
		else 
		{
			// Access granted and location value could be retrieved
			Debug.Log("Location Service up and running.");
			startedService = true;
		}

		// One more second passes before the service is reported as started and the loading symbol
		// is hidden.
		yield return new WaitForSeconds(1);

	questGPSDebug.text = "Service started";
	  UserInterface.LoadingSymbolOff ();

		yield return null;
}


	/// <summary>
	/// In PC test mode the whole check is skipped and the coroutine only yields once. Otherwise, if
	/// Android GPS is off, the service is stopped and the selection screen is shown. If GPS is on,
	/// the quest runs, polling and tracking start, and the debug-clearing loop is launched.
	/// </summary>
	public IEnumerator IECheckGPS(){

if (!pcTestGPSenabled) {
		// update location variable continously reading from gps
		if (!AGGPS.IsGPSEnabled ()) {
			
			gpsImage.SetActive (false);
			isGPSenabled = false;
			isReceivingSignal = false;
				StopService ();
				gameManager.RunSelectionScreen ();
				UserInterface.DisplayMessageAsPrompt (18, 0);

		} else {
				gameManager.RunQuest ();
			gpsImage.SetActive (true);
			isGPSenabled = true;
				if (!continuousCheckRunning) {
					questGPSDebug.text += "§CHECK:START";
					StartCoroutine (ContGPSCheck ());
				}
			OnStartTrackingLocation ();
				StartCoroutine (ClearDebugText ());
		}
}
		yield return null;
}


	/// <summary>
	/// Runs one polling pass. quest.CheckLocation is called exactly once either way: directly when
	/// GPS is off, or through GPSSignalCheck when it is on.
	/// </summary>
	public IEnumerator GPSactiveCheck(){
		if (!AGGPS.IsGPSEnabled ()) {
			gpsImage.SetActive (false);
			isGPSenabled = false;
			isReceivingSignal = false;
		questGPSDebug.text += "$GPS:FALSE";
			quest.CheckLocation ();
		} else {
			gpsImage.SetActive (true);
			isGPSenabled = true;
			questGPSDebug.text += "$GPS:TRUE";
			StartCoroutine (GPSSignalCheck ());
		}
		yield return null;
	}

	/// <summary>
	/// Treats a non-null last known Android location as a signal, and shows the loading symbol
	/// while there is none.
	/// </summary>
	public IEnumerator GPSSignalCheck(){
		if(AGGPS.GetLastKnownGPSLocation () != null) {
			questGPSDebug.text += "$SignalFound ";
			isReceivingSignal = true;
			UserInterface.LoadingSymbolOff ();
		} else {
			questGPSDebug.text += "$NoSignal ";
			isReceivingSignal = false;
			UserInterface.LoadingSymbolOn (14);
		}
		quest.CheckLocation ();
		yield return null;
	}

	/// <summary>
	/// Registers OnLocationChanged for Android location updates. In PC test mode it also invokes
	/// Loc by its name every 5 seconds after a 5-second delay, so renaming Loc silently breaks that
	/// path.
	/// </summary>
	public void OnStartTrackingLocation(){
		if (!continuousCheckRunning) {
			questGPSDebug.text += " SCC()";
			StartCoroutine (ContGPSCheck());
		}

		if (pcTestGPSenabled) {
			InvokeRepeating ("Loc", 5, 5);
		}
		Debug.Log ("Start TrackLocation");
			questGPSDebug.text += " Start tracking";
		AGGPS.RequestLocationUpdates (5000, 5, OnLocationChanged);
			questGPSDebug.text += " RequestedLocUpdate";
	}

	/// <summary>
	/// The location argument is only logged; the quest re-reads the position itself through
	/// CheckLocation.
	/// </summary>
	void OnLocationChanged(AGGPS.Location location)
	{

		questGPSDebug.text += "$OLC";
		Debug.Log ("AGGPS OnLocationChanged: " + location.ToString ());
		quest.CheckLocation ();

	}

	/// <summary>
	/// Each pass starts one GPSactiveCheck, waits 5 seconds and then launches a fresh ContGPSCheck.
	/// The loop ends only when startedService is false at the start of a pass, or when
	/// StopAllCoroutines runs.
	/// </summary>
	public IEnumerator ContGPSCheck()
	{
		if (startedService) {
			
			continuousCheckRunning = true;
			questGPSDebug.text += "$G>";
			StartCoroutine (GPSactiveCheck ());
			gpsCheckCount++;
			yield return new WaitForSeconds (5);
			StartCoroutine(ContGPSCheck());
		} else {
			questGPSDebug.text = "failurecontGPScheck";
		}
		yield return null;
	}

	/// <summary>
	/// Every 16 seconds it resets the debug text to "[C]" and restarts itself; only
	/// StopAllCoroutines ends it.
	/// </summary>
	IEnumerator ClearDebugText(){
		yield return new WaitForSeconds (16);
		questGPSDebug.text = "[C]";
		StartCoroutine (ClearDebugText ());
	}
	

	/// <summary>
	/// Test-mode position update, called by name from InvokeRepeating; it reads Unity's last
	/// location data, records the converted offset, logs it and places the marker.
	/// </summary>
	public void Loc(){
		isReceivingSignal = true;
		questGPSDebug.text += "";
		outputCoordinates = CalculatedMapCoordinates (new Vector2 (Input.location.lastData.longitude, Input.location.lastData.latitude));
		Debug.Log ("Location Status: " + Input.location.status + " Long GPS: " + Input.location.lastData.longitude + " Lat GPS: "
			+ Input.location.lastData.latitude +
			" outputX: " + outputCoordinates.x + " outputY: " + outputCoordinates.y);
		questGPSDebug.text += "\n inputloclong: " + Input.location.lastData.longitude + " i-loclat: " + Input.location.lastData.latitude;

		Debug.Log ("SetLocationSymbol");
		SetLocationSymbol ();
}

	/// <summary>
	/// Same conversion as Loc but fed by the Android last known location, after which the loading
	/// symbol is hidden.
	/// </summary>
	public void AGLoc(){
		outputCoordinates = CalculatedMapCoordinates (new Vector2 ((float)AGGPS.GetLastKnownGPSLocation().Longitude, (float)AGGPS.GetLastKnownGPSLocation().Latitude));
		Debug.Log ("AGLoc:  Long GPS: " + (float)AGGPS.GetLastKnownGPSLocation().Longitude + " Lat GPS: "
			+ (float)AGGPS.GetLastKnownGPSLocation().Latitude +
			" outputX: " + outputCoordinates.x + " outputY: " + outputCoordinates.y);
		
		isReceivingSignal = true;
		questGPSDebug.text += "|aglong: " + (float)AGGPS.GetLastKnownGPSLocation().Longitude + "|aglat: " +   (float)AGGPS.GetLastKnownGPSLocation().Latitude +"|";
		Debug.Log ("SetLocationSymbol");
		SetLocationSymbol ();
		UserInterface.LoadingSymbolOff ();
	}

	public void OnStopTrackingLocation(){
		questGPSDebug.text = "Tracking stopped";
		StopCoroutine ("ContinousGPSCheck");
		// Ends the OnLocationChanged subscription made in OnStartTrackingLocation.
		AGGPS.RemoveUpdates();
	}

	/// <summary>
	/// StopAllCoroutines ends the polling loop and the debug-clearing loop. continuousCheckRunning
	/// is then cleared so a later start can relaunch polling, and startedService is cleared so any
	/// new ContGPSCheck exits at once until IEInitializeQuest sets it again.
	/// </summary>
	public void StopService (){
		OnStopTrackingLocation ();

		StopAllCoroutines ();
		continuousCheckRunning = false;
		Input.location.Stop ();

		startedService = false;
		gpsLocImage.SetActive (false);
		isGPSenabled = false;
		isReceivingSignal = false;
		UserInterface. LoadingSymbolOff ();
	}

	/// <summary>
	/// Test mode sets only the position. Otherwise the marker is rotated about z by the bearing in
	/// degrees before being positioned. Assigning the Vector2 to localPosition sets z to 0.
	/// </summary>
	public void SetLocationSymbol () {
		userLocationSymbol.gameObject.SetActive(true);
		if (pcTestGPSenabled) {
			userLocationSymbol.localPosition = CalculatedMapCoordinates (new Vector2 (Input.location.lastData.longitude, Input.location.lastData.latitude));
		} else {
			userBearing = Quaternion.Euler (0, 0, AGGPS.GetLastKnownGPSLocation ().Bearing);
			userLocationSymbol.localRotation = userBearing;
			userLocationSymbol.localPosition = CalculatedMapCoordinates (new Vector2 ((float)AGGPS.GetLastKnownGPSLocation ().Longitude, (float)AGGPS.GetLastKnownGPSLocation ().Latitude));
		}
	}
	

	public void DisableLocationSymbol () {
		userLocationSymbol.gameObject.SetActive(false);
	}

	/// <summary>
	/// Checks activeInHierarchy, so while a parent is inactive each call sets the text object
	/// active instead of toggling it off.
	/// </summary>
	public void ToggleDebugText () {
		if (questGPSDebug.gameObject.activeInHierarchy) {
			questGPSDebug.gameObject.SetActive (false);
		} else {
			questGPSDebug.gameObject.SetActive (true);
		}
	}
}
