/*
 * Runs the map step in which the player places a marker to guess where the current point of
 * interest lies. MarkerGraphicRaycast writes the guess into markerPosX/Y, and GetPOIGeolocation
 * loads the target from GameManager.currentPOI. Pressing OK then starts the distance check, which
 * scores the guess, saves it on the poi through DataHandler, and either shows the result area or
 * prompts a return to selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Map : MonoBehaviour
{
    public RectTransform area;
    public float areaCenterX;
    public float areaCenterY;
    public float markerPosX;
    public float markerPosY;
    public float poiConvertedPositionX;
    public float poiConvertedPositionY;
    private GameManager gameManager;
    private PointOfInterest poi;
    DataHandler dataHandler;
    private Button buttonMarkerOK;
    public GameObject resultPanel;
    public GameObject marker;
    public RectTransform poiDebugMarker;
    public GameObject leanTap;
    public RectTransform rect;
    UserInterface userInterface;
    Vector3 mapInitialPosition;
    Vector3 mapInitialScale;
    public Text markerDebugText;

    private void Awake() {
        // The starting position and scale are captured before any zoom, so ResetRect and ZoomOut
        // have a fixed baseline.
        mapInitialPosition = rect.localPosition;
        mapInitialScale = rect.localScale;
    }

    private void Start() {
        userInterface = GameObject.FindGameObjectWithTag("Player").GetComponent<UserInterface>();
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        dataHandler = gameManager.gameObject.GetComponent<DataHandler>();
        buttonMarkerOK = userInterface.buttonMarkerOK.GetComponent<Button>();
        // The OK button listener is added once in Start; pressing OK starts the scoring sequence.
        buttonMarkerOK.onClick.AddListener(() => AreYouSure());
    }
    
    public void ToggleFingerTap(){
        if( leanTap.activeInHierarchy == false ){ 
            leanTap.SetActive(true);
        }
    }

    /// <summary>
    /// Each time the map opens it returns to its initial view and reloads the target position, so a
    /// changed current poi is picked up.
    /// </summary>
    private void OnEnable() {
        ResetRect();
        GetPOIGeolocation();
    }
    private void ResetRect(){
        rect.localPosition = mapInitialPosition;
        rect.localScale = mapInitialScale;
    }

    /// <summary>
    /// On closing, the Weiter and back buttons are hidden and tap placement is switched off; the
    /// null checks cover a disable that happens before Start has run.
    /// </summary>
    private void OnDisable() {
        if(userInterface != null){
            userInterface.buttonMapWeiterGO.SetActive(false);
            userInterface.ButtonBack(false);
        }

        
        if( leanTap != null )
                leanTap.SetActive(false);

        if( buttonMarkerOK != null ){ buttonMarkerOK.onClick.RemoveListener(() => AreYouSure()); }
    }
    public void DisableMarkerTapMove(){
        leanTap.SetActive(false);
    }
    public void AreYouSure(){
        StartCoroutine(WaitForUserInputEnd());
    }
    public void UpdateMapGeolocation(){
        GetPOIGeolocation();
    }

    private IEnumerator WaitForUserInputEnd(){
        // CalculateDistance runs synchronously up to its first wait, so the distance is measured
        // from markerPosX/Y before the marker is reparented and the OK button hidden.
        StartCoroutine(CalculateDistance());
        marker.GetComponent<Marker>().ParentToMap();
        poi.markerSet = true;
        buttonMarkerOK.gameObject.SetActive(false);
        userInterface.ButtonBack(false);

        yield return null;
    }

    public void GetPOIGeolocation(){
        if(GameManager.currentPOI != null)
        {
            poi = GameManager.currentPOI.GetComponent<PointOfInterest>();
            poiConvertedPositionX = poi.map_x;
            poiConvertedPositionY = poi.map_y;
            // The debug marker is placed at the poi's map coordinates, the same values that serve
            // as the target in distance checks.
            poiDebugMarker.localPosition = new Vector3(poiConvertedPositionX, poiConvertedPositionY, 0);
        }else{
            Debug.Log("No poi set yet");
        }
    }
    public void GetPositions(){
        poi = GameManager.currentPOI.GetComponent<PointOfInterest>();
        areaCenterX = poi.areaCenterX;
        areaCenterY = poi.areaCenterY;
        markerPosX = poi.markerX;
        markerPosY = poi.markerY;
    }
    /// <summary>
    /// Copies the map fields into the current poi, marks the marker step finished with the given
    /// score, and starts the save without waiting for it; score 0 also marks the poi as totally
    /// finished.
    /// </summary>
    public void SavePositionsAndState(int score){
        poi = GameManager.currentPOI.GetComponent<PointOfInterest>();
        if(score == 0){poi.totalFinished = true;}
        
        poi.areaCenterX = areaCenterX;
        poi.areaCenterY = areaCenterY;
        poi.markerX = markerPosX;
        poi.markerY = markerPosY;
        poi.markerFinished = true;
        poi.markerScore = score;
        StartCoroutine(dataHandler.SavePoi(poi.gameObject, poi.id));
        Debug.Log("Saved poi (map): " + poi.id);
    }
    public void BackToSelectionScreen(){
        userInterface.ButtonBack(false);
        HideArea();
        UserInterface.ResetPrompt();
        gameManager.RunSelectionScreen();
    }

    public void ContinueToNextScreen(){
        marker.SetActive(false);
        HideArea();
        UserInterface.ResetPrompt();
        gameManager.RunQuizQuestScreen();
    }
    public void DebugDistance(){
        if(marker == null){
            marker = GameObject.FindGameObjectWithTag("Marker");
        }
        // Rounded up, so a distance of 400.2 map units is shown as 401 m.
        int markerDistance = Mathf.CeilToInt( Vector3.Distance( new Vector3(markerPosX, markerPosY, 0), new Vector3(poiConvertedPositionX, poiConvertedPositionY, 0) ));
        markerDebugText.text = "Marker dist: " + markerDistance + " m";
    }

    /// <summary>
    /// Distance is measured in map units and shown to the player as metres. Over 1100 scores 0,
    /// over 400 up to 1100 scores 1, and 400 or less scores 3.
    /// </summary>
    IEnumerator CalculateDistance(){
        marker = GameObject.FindGameObjectWithTag("Marker");

        // Both points are map-local coordinates: a guess at (300, 400) with the target at (0, 0)
        // gives 500, which scores 1.
        float dist = Vector3.Distance( new Vector3(markerPosX, markerPosY, 0), new Vector3(poiConvertedPositionX, poiConvertedPositionY, 0) );

        Debug.Log("Guessed distance: " + dist);
        // areaCenterX receives the raw distance, which SavePositionsAndState then stores on the
        // poi.
        areaCenterX = dist;

        UserInterface.LoadingSymbolOn(11);

        yield return new WaitForSeconds(1);

        UserInterface.LoadingSymbolOff();

        if(dist > 1100){
            UserInterface.DisplayMessageAsPrompt(8,2);
            SavePositionsAndState(0);
            // Waits for the player to answer the prompt before deciding whether to leave the map.
            yield return UserInterface.InputRegistered();
            if(UserInterface.promptAccepted){ BackToSelectionScreen(); }
        } 
        
        else if(dist <= 1100 && dist > 400){
            SavePositionsAndState(1);
            // The ceiling is passed on, so the result panel and the area size both see a whole
            // number.
            int d = Mathf.CeilToInt(dist);
            DisplayArea(d);
        } else if(dist <= 400){
            SavePositionsAndState(3);
            int d = Mathf.CeilToInt(dist);
            DisplayArea(d);
        }

        // Cleanup runs for every score, after the prompt or result display; DisplayArea has
        // already used markerPosX before ResetMarkerPos zeroes it.
        marker.GetComponent<Marker>().ResetPosition();
        ResetMarkerPos();
        DebugDistance();
        marker.SetActive(false);
    }

    private void ResetMarkerPos(){
        markerPosX = 0;
        markerPosY = 0;
    }

    public void ZoomOut(float inputFactor)
    {
        rect.localScale = mapInitialScale;
        Debug.Log("Screen width: " + Screen.width);
        // Centres on the guessed marker: x becomes (2 × Screen.width − markerPosX) × the initial x
        // scale, so markerPosX 100, width 1080 and scale 0.5 give 1030, while y keeps its initial
        // value.
        rect.localPosition = new Vector2((-markerPosX * mapInitialScale.x) + Screen.width*2 * mapInitialScale.x, mapInitialPosition.y);
    }
    public void DisplayArea(float m){
        ZoomOut(m);
        DisplayResultsPanel(m);
        area.gameObject.SetActive(true);
        area.GetComponent<Area>().UpdateAreaSize(m);
    }
    public void HideArea(){
        area.gameObject.SetActive(false);
        resultPanel.SetActive(false);
    }
    /// <summary>
    /// Message 17 is followed by the distance rounded up and a verdict: 27 for under 30, 10 for 30
    /// to 400, 9 for over 400 up to 1100. Other distances leave the text unchanged.
    /// </summary>
    public void DisplayResultsPanel(float distance){
        // The panel is activated before the text is set, and the text goes to the Text component
        // on its first child.
        int distance_int = Mathf.CeilToInt(distance);
        resultPanel.SetActive(true);
        if(distance<30){
            resultPanel.transform.GetChild(0).GetComponent<Text>().text = (string)DataHandler.jsonMessage_node["MESSAGES"][17] + " " + distance_int + "m\n" + (string)DataHandler.jsonMessage_node["MESSAGES"][27];
        }
        if(distance>=30 && distance<=400){
            resultPanel.transform.GetChild(0).GetComponent<Text>().text = (string)DataHandler.jsonMessage_node["MESSAGES"][17] + " " + distance_int + "m\n" + (string)DataHandler.jsonMessage_node["MESSAGES"][10];
        }
        if(distance > 400 && distance <= 1100){
            resultPanel.transform.GetChild(0).GetComponent<Text>().text = (string)DataHandler.jsonMessage_node["MESSAGES"][17] + " " + distance_int + "m\n" + (string)DataHandler.jsonMessage_node["MESSAGES"][9];
        }
    }
}
