/*
 * Runs the location quest for the current POI. InitializeCurrentPoisQuest marks the POI's quest
 * active, sizes and places the quest area on the map, and shows the POI thumbnail. CheckLocation
 * compares the user's coordinates with the POI's map position, updates the distance text and
 * finishes the quest once the user is within maxDistanceToFinish. Finishing stops location
 * tracking, saves a quest score of 1 through DataHandler, removes the id from the static active
 * list and shows the finish panel until QuestFinishedContinue returns to the selection screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Quest : MonoBehaviour
{
    public GameObject questArea;
    public GameObject questDistanceText;
    public GameObject questBackButton;
    public GameObject questDistancePanel;
    public GameObject panoramaToQuestButton;
    Texture2D thumbnail;

    GameManager gameManager;
    /// <summary>
    /// Static, so it is shared by every Quest instance. AddToQuestList does not check for
    /// duplicates, so one id can appear more than once.
    /// </summary>
    static public List<int> levelPoiQuestActiveList = new List<int>();
    PointOfInterest poi;
    DataHandler dataHandler;
    UserLocation userLocation;
    UserInterface userInterface;

    /// <summary>
    /// Compared against the distance between userLocation.outputCoordinates and the POI's map_x and
    /// map_y, in the same units.
    /// </summary>
    public float maxDistanceToFinish;
    int intDistance;
    /// <summary>
    /// Cleared at initialization and set once the quest finishes, so CheckLocation finishes it only
    /// once.
    /// </summary>
    bool finished;
    AudioManager audioManager;
    public GameObject questFinishUI;

    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        dataHandler = gameManager.gameObject.GetComponent<DataHandler>();
        userLocation = GameObject.FindGameObjectWithTag("UserLocation").GetComponent<UserLocation>();
        userInterface = GameObject.FindGameObjectWithTag("Player").GetComponent<UserInterface>();
        audioManager = gameManager.gameObject.GetComponent<AudioManager>();
    }

    public void InitializeCurrentPoisQuest()
    {
        finished = false;
        // Starts with the same TEXT entry 12 message that CheckLocation shows while GPS has no
        // signal.
        questDistanceText.GetComponent<Text>().text = string.Empty + DataHandler.jsonMessage_node["TEXT"][12];
        // GameManager.currentPOI must already be set, as PointOfInterest.Continue does, because
        // QuestArea reads the same object.
        poi = GameManager.currentPOI.GetComponent<PointOfInterest>();
        if (!poi.questActive)
        {
            poi.questActive = true;
        }
        if (!levelPoiQuestActiveList.Contains(poi.id))
        {
            levelPoiQuestActiveList.Add(poi.id);
        }

        //update markersize
        questArea.GetComponent<QuestArea>().UpdateAreaSize();

        //set position
        questArea.GetComponent<QuestArea>().SetPosition();

        LoadPoiThumbnail(poi);

        Debug.Log("Quest.runQuest");
    }

    /// <summary>
    /// Remove below deletes only the first match, so an id added twice stays in the list once.
    /// </summary>
    public static void AddToQuestList(int id)
    {
        levelPoiQuestActiveList.Add(id);
    }

    public static void RemoveFromQuestList(int id)
    {
        levelPoiQuestActiveList.Remove(id);
    }

    public void LoadPoiThumbnail(PointOfInterest poi)
    {
        Button questPoiImageButton = questDistancePanel.transform.GetChild(1).GetComponent<Button>();
        thumbnail = poi.thumbnail;

        RawImage myImage = questPoiImageButton.GetComponent<RawImage>();
        myImage.texture = thumbnail;
    }

    /// <summary>
    /// Refreshes the location when GPS is enabled, then measures the straight-line distance. For
    /// example, a user at (3,4) and a POI at (0,0) gives 5, shown as "5 m" after rounding up with
    /// CeilToInt. Without GPS or without a signal, a message replaces the distance, but the finish
    /// test below still uses the computed distance.
    /// </summary>
    public void CheckLocation()
    {
        Debug.Log("Quest: Location check");
        if (userLocation.isGPSenabled)
        {
            userLocation.AGLoc();
        }
        PointOfInterest myPoi = GameManager.currentPOI.GetComponent<PointOfInterest>();
        Vector2 poiPos = new Vector2(myPoi.map_x, myPoi.map_y);

        float distance = Vector2.Distance(userLocation.outputCoordinates, poiPos);

        if (!questDistanceText.activeInHierarchy)
        {
            questDistanceText.SetActive(true);
        }
        intDistance = Mathf.CeilToInt(distance);
        if (userLocation.isGPSenabled)
        {
            if (userLocation.isReceivingSignal)
            {
                questDistanceText.GetComponent<Text>().text = intDistance + " m " + DataHandler.jsonMessage_node["MESSAGES"][19];
            }
            else
            {
                questDistanceText.GetComponent<Text>().text = string.Empty + DataHandler.jsonMessage_node["TEXT"][12];
            }
        }
        else
        {
            questDistanceText.GetComponent<Text>().text = string.Empty + DataHandler.jsonMessage_node["TEXT"][16];
        }

        Debug.Log("Distance to poi '" + myPoi.id + "': " + intDistance);
        // The comparison is strict, so a distance equal to maxDistanceToFinish does not finish the
        // quest. poi is refreshed first because QuestFinished writes to that field.
        if (distance < maxDistanceToFinish && !finished)
        {
            poi = myPoi;
            PoiQuestFinish(myPoi.id);
            finished = true;
        }
    }

    /// <summary>
    /// QuestFinished works on the poi field, so callers assign it before calling, as CheckLocation
    /// and OverrideQuestFinish do.
    /// </summary>
    public void PoiQuestFinish(int id)
    {
        StopLocationCheck();
        userLocation.DisableLocationSymbol();
        userInterface.ButtonBack(false);

        StartCoroutine(QuestFinished());
    }

    public void StopLocationCheck()
    {
        userLocation.StopService();
        // Stopping by name only affects a coroutine that was started with the string
        // "LocationCheck" on this component.
        StopCoroutine("LocationCheck");

        questDistanceText.SetActive(false);

    }

    /// <summary>
    /// The flag and score are set before the save so the stored entry includes them. The id leaves
    /// the active list only after the save completes.
    /// </summary>
    public IEnumerator QuestFinished()
    {
        StopLocationCheck();

        Debug.Log("Quest finished true");
        poi.questFinished = true;
        poi.questScore = 1;
        
       
        yield return StartCoroutine(dataHandler.SavePoi(poi.gameObject, poi.id));

        RemoveFromQuestList(poi.id);
        
        StartCoroutine(ShowMessage());
        yield return null;
    }

    public void ShowQuestBackButton()
    {
        questBackButton.SetActive(true);
    }

    public void HideQuestBackButton()
    {
        questBackButton.SetActive(false);
    }

    public void ShowQuestDistancePanel()
    {
        questDistancePanel.SetActive(true);
    }

    public void HideQuestDistancePanel()
    {
        questDistancePanel.SetActive(false);
    }

    public void ShowPanoramaToQuestButton()
    {
        panoramaToQuestButton.SetActive(true);
    }

    public void HidePanoramaToQuestButton()
    {
        panoramaToQuestButton.SetActive(false);
    }

    /// <summary>
    /// Shows prompt 18 and waits for input. If the prompt is accepted, tracking stops and the
    /// selection screen opens; otherwise the quest screen stays.
    /// </summary>
    IEnumerator EnableDataOrGPSMessage()
    {
        UserInterface.DisplayMessageAsPrompt(18, 0);
        Debug.Log("UserInterface.DisplayPrompt");
        yield return UserInterface.InputRegistered();

        if (UserInterface.promptAccepted)
        {
            StopLocationCheck();
            gameManager.RunSelectionScreen();
        }
        yield return null;
    }

    /// <summary>
    /// Plays the quiz success sound and shows the finish panel, which stays up until
    /// QuestFinishedContinue hides it.
    /// </summary>
    IEnumerator ShowMessage()
    {
        audioManager.PlayQuizTrue();
        questFinishUI.SetActive(true);
        yield return null;
    }

    public void QuestFinishedContinue()
    {
        questFinishUI.SetActive(false);
        gameManager.RunSelectionScreen();
    }

    /// <summary>
    /// Finishes the current POI's quest without checking distance; setting finished stops
    /// CheckLocation from finishing it again.
    /// </summary>
    public void OverrideQuestFinish()
    {
        poi = GameManager.currentPOI.GetComponent<PointOfInterest>();
        PoiQuestFinish(poi.id);
        finished = true;
    }
}
