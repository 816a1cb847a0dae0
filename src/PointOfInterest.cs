/*
 * Holds the progress of one point of interest and drives its map button. InitializePoi registers
 * the object in the game manager's current set and the quest list, restyles the button and
 * attaches ContinueEvent. Clicks then run Continue, which opens the panorama, marker map or
 * quiz/quest screen depending on the progress flags. UpdateButtonAppearence turns those flags into
 * button color, lit stars and quiz and quest badges. ResetPoi and disabling detach the listener
 * and clear the progress, including the saved JSON entry through DataHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class PointOfInterest : MonoBehaviour {

    public int id; //location id
    public int level; //on which level of the game the POI is located
    public int map_x, map_y; //coordinates on the map
    public string skyboxTexture;
    public string thumbnailTexture;
    public int aud; //audio
    public int ptcls; //particles
    /// <summary>
    /// Rebuilt by UpdateStars from the button's first child, so after each call it holds exactly
    /// five star objects.
    /// </summary>
    public List<GameObject> stars = new List<GameObject> ();
    public int[] rewardIDs;

    //triggers for missions
    public bool active;
    public bool totalFinished;
    public bool markerSet;
    public bool quizActive;
    public bool questActive;
    public int quizID;
    public bool markerFinished;
    public bool quizFinished;
    public bool questFinished;
    /// <summary>
    /// The three scores are summed by UpdateStars into the number of lit stars out of five.
    /// </summary>
    public int markerScore;
    public int quizScore;
    public int questScore;

    /// <summary>
    /// QuestArea uses markerX and markerY as its local position on the map, and doubles areaCenterX
    /// to get its side length.
    /// </summary>
    public float markerX;
    public float markerY;
    public float areaCenterX;
    public float areaCenterY;

    public bool panoFinished;
    public Texture2D thumbnail;
    /// <summary>
    /// ResetMyData sets this to null, so it must be assigned again before InitializePoi can attach
    /// the click listener.
    /// </summary>
    public Button mybutton;

    private Material inactiveMaterial;
    private TextureManager textureManager;
    private DataHandler dataHandler;
    private GameManager gameManager;

    /// <summary>
    /// Finds the managers through the object tagged GameManager; OnDisable, Continue and
    /// ResetMyData use these references, so Start has to run before them.
    /// </summary>
    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        textureManager = gameManager.gameObject.GetComponent<TextureManager>();
        dataHandler = gameManager.gameObject.GetComponent<DataHandler>();
    }

    /// <summary>
    /// First restores the colors cached by PoiButton, so tints from earlier calls do not carry
    /// over. Then a finished POI whose marker is finished with a marker score of 0 becomes
    /// non-interactable with a faint disabled color, and an active unfinished POI takes the overlay
    /// normal color. The two cases cannot both apply, because one needs totalFinished and the other
    /// needs it false.
    /// </summary>
    public IEnumerator UpdateButtonAppearence()
    {
        mybutton.interactable = true;
        mybutton.colors = mybutton.GetComponent<PoiButton>().initialColors;
        ColorBlock theColor = mybutton.colors;

        if (totalFinished && (markerScore == 0) && markerFinished)
        {
            mybutton.interactable = false;
            // Only the alpha changes, to 0.3, and the RGB of the restored disabled color is kept.
            theColor.disabledColor = new Color(mybutton.colors.disabledColor.r, mybutton.colors.disabledColor.g, mybutton.colors.disabledColor.b, 0.3f);
            mybutton.colors = theColor;
        }

        if (active && !totalFinished)
        {
            theColor.normalColor = UserInterface.buttonOverlayColor;
            mybutton.colors = theColor;
        }



        Transform myButtonTransform = mybutton.gameObject.transform;

        // UpdateStars also adds this POI's score total to the shared GameManager.currentStars
        // every time it runs.
        UpdateStars();

        // Child 1 of the button is the quiz badge and child 2 is the quest badge; the first child
        // of each badge is shown only when the score is above zero.
        if (quizFinished)
        {
            if (quizScore > 0) // >0 is perfect score
            {             
                myButtonTransform.GetChild(1).gameObject.SetActive(true);
                myButtonTransform.GetChild(1).transform.GetChild(0).gameObject.SetActive(true);
                // Fades to full alpha over half a second, ignoring time scale; the quest badge
                // below passes false instead.
                myButtonTransform.GetChild(1).GetComponent<Image>().CrossFadeAlpha(1.0f, 0.5f, true);
                
            }
            else
            {
                Debug.Log("Quizscore: " +  quizScore + " Quizfinished: " + quizFinished);
                myButtonTransform.GetChild(1).gameObject.SetActive(true);
                myButtonTransform.GetChild(1).transform.GetChild(0).gameObject.SetActive(false);
                // For a failed quiz the badge's alpha is set to 0.3 directly instead of faded.
                Image m_image = myButtonTransform.GetChild(1).GetComponent<Image>();
                Color m_color = m_image.color;
                m_color.a = 0.3f;
                m_image.color = m_color;
                Debug.Log("myButtonTransform.GetChild (1).name: " + myButtonTransform.GetChild(1).gameObject.name);
                
            }
        }
        else
        {
            // If the quiz is not finished, both the badge and its inner icon are hidden.
            myButtonTransform.GetChild(1).gameObject.SetActive(false);
            myButtonTransform.GetChild(1).transform.GetChild(0).gameObject.SetActive(false);
        }
        if (questFinished)
        {
            if (questScore > 0)
            {
                myButtonTransform.GetChild(2).gameObject.SetActive(true);
                myButtonTransform.GetChild(2).transform.GetChild(0).gameObject.SetActive(true);
                myButtonTransform.GetChild(2).GetComponent<Image>().CrossFadeAlpha(1.0f, 0.5f, false);
            }
            else
            {              
                myButtonTransform.GetChild(2).gameObject.SetActive(true);
                myButtonTransform.GetChild(2).transform.GetChild(0).gameObject.SetActive(false);
                // For a failed quest the badge fades to alpha 0.3 over half a second.
                myButtonTransform.GetChild(2).GetComponent<Image>().CrossFadeAlpha(0.3f, 0.5f, false);
             }
        }
        else
        {
            myButtonTransform.GetChild(2).gameObject.SetActive(false);
            myButtonTransform.GetChild(2).transform.GetChild(0).gameObject.SetActive(false);
        }

        yield return null;
    }

	/// <summary>
	/// Parameterless wrapper, so the coroutine can be added as a button listener; RemoveListener
	/// elsewhere matches this same method.
	/// </summary>
	public void ContinueEvent()
    {
        StartCoroutine (Continue ());
    }

    /// <summary>
    /// The listener is removed first, while mybutton still refers to the button, and the object is
    /// then taken out of the game manager's current set.
    /// </summary>
    public void OnDisable()
    {
        if (mybutton != null)
        {
            mybutton.onClick.RemoveListener(ContinueEvent);
            Debug.Log("Listener Removed, poi: " + id);
        }
        ResetMyData();
        gameManager.currentSet.Remove(gameObject);
    }

    void OnDetroy()
    {
        if (mybutton != null)
        {
            mybutton.onClick.RemoveListener(ContinueEvent);
            Debug.Log("Listener Removed, poi: " + id);
        }
    }

    /// <summary>
    /// Unlike OnDisable, this leaves the object in the current set and waits for the saved entry to
    /// be reset before it completes.
    /// </summary>
    public IEnumerator ResetPoi()
    {
        Debug.Log("{Reset Poi}");

        if (mybutton != null)
        {
            mybutton.onClick.RemoveListener(ContinueEvent);
            Debug.Log("Listener Removed, poi: " + id);
        }

        yield return StartCoroutine(ResetMyData());
        yield return null;
    }

	/// <summary>
	/// Records this POI as the current one, then picks the next screen. On a first visit (not
	/// active, panorama not finished) it marks the POI active, saves it, opens the panorama screen
	/// and loads the skybox. After the panorama, an unfinished marker opens the marker map unless a
	/// marker is already set, and a finished marker opens the quiz/quest screen while either
	/// mission is still open. An active POI whose panorama is unfinished changes nothing.
	/// </summary>
	IEnumerator Continue()
    {

        //display pano
        //saving current poi
        GameManager.currentPoiID = id;

        GameManager.currentPOI = this.gameObject;

        Debug.Log("Continue Poi: " + id + " BUTTON: " + mybutton.name);

        if (!active && !panoFinished)
        {
            active = true;

            // Waits for the save, which includes the new active flag, to finish before the screen
            // is switched and the skybox loaded.
            yield return StartCoroutine(dataHandler.SavePoi(gameObject, id));

            gameManager.RunPanoramaScreen();

            yield return StartCoroutine(textureManager.LoadSkybox(skyboxTexture));
            
            Debug.Log("Start Panorama of POI: " + id);
        }
        else if (panoFinished)
        {
            // if marker for POI is not finished, go to map
            if (!markerFinished)
            {
                if (!markerSet) 
                {
                    gameManager.RunMarkerMapScreen ();
                }
            }
            else
            {
                //check which missions are assigned but not finished
                if (!quizFinished || !questFinished)
                {

                    gameManager.RunQuizQuestScreen ();

                    if (quizActive)
                    {
                        //load assigned question if necessary
                        Debug.Log("Load assigned question? necessery?");
                    }
                }
                
                //display reward for poi if everything has been finished
                if (totalFinished)
                {
                    Debug.Log("View Reward");
                }
                else if (!totalFinished && questFinished)
                {
                    Debug.Log("FirstTimeShowReward!");
                }
            }
            yield return null;
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// Only writes two log lines; nothing is moved or shown.
    /// </summary>
    public void DisplayMarkerAtLockedPosition()
    {
        Debug.Log("Marker.position.x & y = markerX & Y");
        Debug.Log("Area.position.x & y = areaCenterX & Y");
    }

    /// <summary>
    /// The current set is guarded against duplicates, but Quest.AddToQuestList appends the id on
    /// every call, so initializing the same POI twice lists its id twice.
    /// </summary>
    public void InitializePoi()
    {
        //add this to the game manager current poi list

        if (!gameManager.currentSet.Contains(this.gameObject))
        {
            Debug.Log("Current set - added poi with id: " + this.id);
            gameManager.currentSet.Add (gameObject);
        }
        Quest.AddToQuestList(this.id);
        if (mybutton != null)
        {
            // StartCoroutine runs the appearance coroutine up to its only yield at the end, so
            // colors, stars and badges are set before the listener is added.
            StartCoroutine(UpdateButtonAppearence());
            mybutton.onClick.AddListener(ContinueEvent);
            Debug.Log("Listener Added, poi: " + id + "to button: " + mybutton.name);
        }
        else
        {
            Debug.LogWarning("InitializePoi: Adding listener FAILED. poi id: " + this.id + " button: " + mybutton);
        }
        
    }

    /// <summary>
    /// Hides all five stars, then lights as many as the summed scores. For example, marker 1, quiz
    /// 1 and quest 0 light stars 0 and 1.
    /// </summary>
    public void UpdateStars()
    {
        stars.Clear();
        for (int j = 0; j < 5; ++j)
        {
            GameObject star = mybutton.transform.GetChild(0).GetChild(j).gameObject;
            stars.Add(star);
            star.SetActive(false);
        }

        GameManager.currentStars += markerScore + questScore + quizScore;
        for (int i = 0; i < markerScore + questScore + quizScore; ++i)
        {
            stars[i].SetActive(true);
        }
    }

    /// <summary>
    /// Hides the five stars without changing the stars list or GameManager.currentStars.
    /// </summary>
    public void ResetStars()
    {
        for (int j = 0; j < 5; ++j)
        {
            GameObject star = mybutton.transform.GetChild(0).GetChild(j).gameObject;
            if (star != null) {
                star.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Puts the thumbnail texture on the button's RawImage; mybutton must be set.
    /// </summary>
    public void ApplyThumbnail()
    {
        RawImage myImage = mybutton.GetComponent<RawImage>();
        myImage.texture = thumbnail;
    }

    /// <summary>
    /// Clears every progress field, aud, the thumbnail and the button reference. It keeps id,
    /// level, map_x, map_y and the texture name strings. The saved entry for this id is reset last,
    /// through DataHandler.
    /// </summary>
    public IEnumerator ResetMyData()
    {
        aud = 0;
        active = false;
        totalFinished = false;
        markerSet = false;
        quizActive = false;
        questActive = false;
        quizID = 0;
        markerFinished = false;
        quizFinished = false;
        questFinished = false;
        markerScore = 0;
        quizScore = 0;
        questScore = 0;
        markerX = 0;
        markerY = 0;
        areaCenterX = 0;
        areaCenterY = 0;
        panoFinished =false;
        thumbnail = null;
        mybutton = null;

        yield return StartCoroutine(dataHandler.ResetSavePoiInJSON(id));
    }
}
