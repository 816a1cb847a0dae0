/*
 * Counts down a panorama viewing period, shown as a shrinking circular image and a seconds label.
 * Each time the object is enabled it shows a prompt and waits on UserInterface's shared
 * accept/decline flags. Only on acceptance does the countdown start, the current point of interest
 * get marked finished and saved, and gyro navigation turn on. When time runs out, Update stops the
 * count, restores the default skybox and fades the bar. It then waits on a second prompt, where
 * acceptance returns to the marker map, and the object deactivates itself either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public Image circularImage;
    public Text timerText;
    public float totalTime;
    public bool start;
    public float timeLeft;
    GameManager gameManager = null;
    DataHandler dataHandler = null;
    public UserDeviceInput userInput;
    AudioManager audioManager = null;
    AudioSource clock = null;
    bool hasBeenPlayed;
    Particles particles;

    void Awake()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        dataHandler = gameManager.gameObject.GetComponent<DataHandler>();
        audioManager = gameManager.GetComponent<AudioManager>();
        particles = GameObject.FindGameObjectWithTag("ParticlesTag").GetComponent<Particles>();
        clock = audioManager.clock;
    }

    // Start is called before the first frame update
    void Start()
    {
        circularImage.fillAmount = 1f;
        timeLeft = totalTime;
        timerText.text = "" + totalTime;
    }

    /// <summary>
    /// OnEnable runs on every activation, but Start only runs once, so later rounds rely on
    /// ResetState to restore the fill and time. The flags are cleared first so a stale accept from
    /// an earlier prompt cannot satisfy the wait straight away.
    /// </summary>
    void OnEnable()
    {
        start = false;
        UserInterface.ResetPrompt();
        StartCoroutine(WaitForUser());  
        timerText.text = "" + totalTime;
    }

    /// <summary>
    /// If the prompt is declined, start stays false and the timer never runs during this
    /// activation.
    /// </summary>
    IEnumerator WaitForUser()
    {
        UserInterface.DisplayMessageAsPrompt(5, 0);
        Debug.Log("UserInterface.DisplayPrompt");
        yield return UserInterface.InputRegistered();
        if (UserInterface.promptAccepted)
        {
            start = true;
            SaveState();
            // Brings the bar back to full opacity after FadoutBar faded it to zero in the previous
            // round.
            circularImage.CrossFadeAlpha(1f, 0.3f, true);
            userInput.EnableGyroNavigation();
            UserInterface.ResetPrompt();
        }
    }


    // Update is called once per frame
    void Update()
    {

        if (start)
        {
            // hasBeenPlayed becomes true at the end of the first running frame, so this check can
            // only start the sound on the first frame of a round.
            if (!clock.isPlaying && !hasBeenPlayed)
            {
                audioManager.PlayPanoramaScreenSound();
            }
            timeLeft -= Time.deltaTime;

            if (timeLeft < 0)
            {
                StartCoroutine(WaitForUserInputEnd());
                start = false;
                TextureManager.SetDefaultSkybox();
                FadoutBar();
            }
            // Spreads the fill over totalTime seconds, for example with totalTime 30 and a 0.02 s
            // frame, the fill drops by about 0.00067 per frame.
            circularImage.fillAmount -= Time.deltaTime / totalTime;
            // Rounds up, so 4.2 s left shows 5, and -0.01 s shows 0.
            timerText.text = "" + Mathf.CeilToInt(timeLeft);
            hasBeenPlayed = true;
        }   
      
    }

    void SaveState()
    {
        Debug.Log("Timer: currentPoiId: " + GameManager.currentPoiID);
        // currentSetIDList is indexed in step with currentSet, so entry i of the ID list names the
        // object at currentSet[i].
        for (int i = 0; i < gameManager.currentSet.Count; i++)
        {
            if (GameManager.currentPoiID == gameManager.currentSetIDList[i])
            {
                PointOfInterest poi = gameManager.currentSet[i].GetComponent<PointOfInterest>();
                Debug.Log("Got current poi: " + gameManager.currentSetIDList[i]);
                poi.active = true;
                poi.panoFinished = true;
                StartCoroutine(dataHandler.SavePoi(poi.gameObject, poi.id));
            }
        }
            Debug.Log("saved poi: " + GameManager.currentPoiID);
    }

    IEnumerator FinishPanorama()
    {
        // Leaves the view facing straight ahead before the marker map screen takes over.
        Camera.main.transform.rotation = Quaternion.identity;
        particles.DisableAll();
        gameManager.RunMarkerMapScreen();
        yield return null;
    }

    IEnumerator WaitForUserInputEnd()
    {
        UserInterface.DisplayMessageAsPrompt(4, 0);
        Debug.Log("UserInterface.DisplayPrompt");
        yield return UserInterface.InputRegistered();
        if (UserInterface.promptAccepted)
        {
            UserInterface.ResetPrompt();
            yield return StartCoroutine(FinishPanorama());
        }
        
        // Runs on both accept and decline, which also stops any coroutines still running on this
        // object.
        gameObject.SetActive(false);
    }

    public void FadoutBar()
    {
        circularImage.CrossFadeAlpha(0f, 1f, true);
        Invoke("ResetState", 1f);
    }

    void ResetState()
    {
        circularImage.fillAmount = 1f;
        start = false;
        hasBeenPlayed = false;       
        timeLeft = totalTime;
        timerText.text = "";
    }

}
