/*
 * Central UI helper for the scene. Awake builds three hidden dialogs from Resources prefabs under
 * the UI canvas and caches them, the overlay, the loading symbol and the audio manager in static
 * fields. The static methods therefore work only after an instance has run Awake. Displayed text
 * is looked up by index in DataHandler.jsonMessage_node's TEXT, MESSAGES and BUTTONTEXTS arrays.
 * Prompts use a handshake: a caller shows a dialog, yields InputRegistered until AcceptPrompt or
 * DeclinePrompt sets a static flag, and clears the flags with ResetPrompt. The instance methods
 * drive the end-of-level button the6thButton. Its children 0 and 1 are toggled together, child 2
 * is the retry button and child 3 is the next-level button, chosen by comparing star counts in
 * UpdateLevelStars and CanReachTotal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserInterface : MonoBehaviour 
{

	public static AudioManager audioManager;
	public static GameObject loadSymbol;
	public static GameObject defaultPrompt;
	public static GameObject defaultMessage;
	public static GameObject defaultMessageAsPrompt;

	public static GameObject overlay;
	public GameObject statsPanel;
	public Text mainHeadline;
	public Text secondaryMainText;
	public GameObject transitionOverlay;


	public Button startButton;
	public Button the6thButton;
	public Button backButton;
	public Button quizQuestBack;
	public Button marker;
	public GameObject markerArrow;
	public GameObject buttonMarkerOK;
	public Color buttonColorGreen;
	public static Color buttonOverlayColor;
	public GameObject buttonMapWeiterGO;
	/// <summary>
	/// Shared by every prompt in the game: only one prompt can be awaited at a time, and a value
	/// left true satisfies the next wait immediately.
	/// </summary>
	public static bool promptAccepted = false;
	public static bool promptDeclined = false;
	GameManager gameManager = null;
	GameObject thumbPanel = null;

	public Particles particles;
	public bool minusQuests;
	public GameObject markerMapHint;
	// Use this for initialization
	void Awake()
	{
		buttonOverlayColor = buttonColorGreen;
		GameObject canvas = GameObject.FindGameObjectWithTag("UICanvasTag");
		// The loading symbol is the footer panel's first child; its child 1 holds the Text that
		// LoadingSymbolOn fills.
		loadSymbol = GameObject.FindGameObjectWithTag("FooterPanel").transform.GetChild(0).gameObject;
		defaultPrompt = Instantiate(Resources.Load("DefaultPrompt", typeof(GameObject))) as GameObject;
		defaultPrompt.transform.SetParent(canvas.transform, false);
		defaultPrompt.SetActive(false);
		defaultMessage = Instantiate(Resources.Load("DefaultMessage", typeof(GameObject))) as GameObject;
		defaultMessage.transform.SetParent(canvas.transform, false);
		defaultMessage.SetActive(false);
		defaultMessageAsPrompt = Instantiate(Resources.Load("DefaultMessageAsPrompt", typeof(GameObject))) as GameObject;
		defaultMessageAsPrompt.transform.SetParent(canvas.transform, false);
		defaultMessageAsPrompt.SetActive(false);
		overlay = canvas.transform.Find("UI_overlay").gameObject;
        audioManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<AudioManager>();
        gameManager = audioManager.gameObject.GetComponent<GameManager>();
        thumbPanel = GameObject.FindGameObjectWithTag("ThumbPanelTag");
	}
	
	void Start()
	{
		// Starts with both the retry and next-level children hidden until UpdateLevelStars decides
		// which to show.
		if(the6thButton.transform.GetChild(2).gameObject.activeInHierarchy)
		{
			the6thButton.transform.GetChild(2).gameObject.SetActive(false);
		}
		
		if(the6thButton.transform.GetChild(3).gameObject.activeInHierarchy)
		{
			the6thButton.transform.GetChild(3).gameObject.SetActive(false);
		}
		
		The6thButtonTextAndStar(false);
	}

	public static void LoadingSymbolOn(int codeText)
	{
		if (loadSymbol != null)
		{
			if (DataHandler.jsonMessage_node != null)
			{
				loadSymbol.transform.GetChild(1).GetComponent<Text>().text = "";
				loadSymbol.transform.GetChild(1).GetComponent<Text>().text = ""+(string)(DataHandler.jsonMessage_node["TEXT"][codeText]);
			}
			else
			{
				loadSymbol.transform.GetChild(1).GetComponent<Text>().text = "";
			}

			loadSymbol.SetActive(true);
			Debug.Log("Loading Symbol On.");
		}
	}

	public static void LoadingSymbolOff()
	{
		if (loadSymbol != null)
		{
			loadSymbol.transform.GetChild(1).GetComponent<Text>().text = "";
			loadSymbol.SetActive(false);
			Debug.Log("Loading Symbol Off.");
		}
	}



	public static void DisplayPrompt(int codeText, int codeDecline, int codeAccept)
	{
		overlay.SetActive(true);
		defaultPrompt.SetActive(true);
		
		// Child 0 holds the message. Child 1 holds two buttons, decline first and accept second,
		// each labelled by its own child 0 Text.
		defaultPrompt.transform.GetChild(0).GetComponent<Text>().text = (string)DataHandler.jsonMessage_node["MESSAGES"][codeText];
		defaultPrompt.transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = (string)DataHandler.jsonMessage_node["BUTTONTEXTS"][codeDecline];
		defaultPrompt.transform.GetChild(1).transform.GetChild(1).transform.GetChild(0).GetComponent<Text>().text = (string)DataHandler.jsonMessage_node["BUTTONTEXTS"][codeAccept];

		Debug.Log("Display Prompt: "+codeText+" "+codeDecline+" "+codeAccept);
	}

	/// <summary>
	/// codeAccept is not read here; only the message text is set.
	/// </summary>
	public static void DisplayMessage(int codeText, int codeAccept)
	{
		overlay.SetActive(true);
		defaultMessage.SetActive(true);
		defaultMessage.transform.GetChild(0).GetComponent<Text>().text = (string)DataHandler.jsonMessage_node["MESSAGES"][codeText];
		Debug.Log("Display Message: "+codeText+" ");
	}

	public static void DisplayMessageAsPrompt(int codeText, int codeAccept)
	{
		overlay.SetActive(true);
		defaultMessageAsPrompt.SetActive(true);
		defaultMessageAsPrompt.transform.GetChild(0).GetComponent<Text>().text = (string)DataHandler.jsonMessage_node["MESSAGES"][codeText];
		Debug.Log("Display Message: "+codeText+" ");
	}

	/// <summary>
	/// The do-while yields at least one frame, so a flag set before the call still costs one frame
	/// before the caller resumes.
	/// </summary>
	public static IEnumerator InputRegistered()
	{
		do
		{
			yield return null;
		}while(!promptDeclined && !promptAccepted);
	}

	public static void AcceptPrompt()
	{
        audioManager.PlayButtonConfirm();
        InputRegistered();
		// Waiting coroutines see this flag on their next frame, after the confirm sound has
		// started.
		promptAccepted = true;
	}

	public static void DeclinePrompt()
	{
        audioManager.PlayButtonConfirm();
        InputRegistered();
		promptDeclined = true;
	}

	public static void ResetPrompt()
	{
		promptAccepted = false;
		promptDeclined = false;
	}

	public static void HidePrompt()
	{
		// Hides both prompt-style dialogs together, since either may be the one on screen.
		overlay.SetActive(false);
		defaultPrompt.SetActive(false);
		defaultMessageAsPrompt.SetActive(false);
	}

	public static void HideMessage()
	{
		overlay.SetActive(false);
		defaultMessage.SetActive(false);
	}

	public void EnableStartButton()
	{
		startButton.interactable = true;
	}

	public void HideStartButton()
	{
		startButton.gameObject.SetActive(false);
	}

    public void UpdateLevelStars()
    {
		// Starts from a neutral state: secondary text cleared, text/star children shown, and retry
		// and next hidden. ButtonNextLevel(false) also refreshes totalStars from TEXT[18] before
		// the comparisons below.
		UpdateSecondaryText(0);
		The6thButtonTextAndStar(true);
		ButtonRetryLevel(false);
        ButtonNextLevel(false);

		Text the6thButtonText = the6thButton.transform.GetChild(1).GetComponent<Text>();
		Text levelText = thumbPanel.transform.GetChild(3).GetComponent<Text>();

		if (DataHandler.jsonMessage_node != null)
		{
			mainHeadline.text = "" + (string)DataHandler.jsonMessage_node["TEXT"][15];
			// Reads as current, TEXT[0], total, for example "7 <TEXT[0]> 10".
			the6thButtonText.text = ""+GameManager.currentStars+" "+(string)DataHandler.jsonMessage_node["TEXT"][0]+" "+GameManager.totalStars;
			levelText.text = "LEVEL "+GameManager.currentLevel;		

			Debug.Log("Level: "+GameManager.currentLevel+" Stars current: "+GameManager.currentStars+" Stars total: "+GameManager.totalStars);

			if (GameManager.currentStars >= GameManager.totalStars)
			{
				The6thButtonTextAndStar(false);
				ButtonNextLevel(true);
			}

		}
		else
		{
			Debug.LogWarning("Node is null.");
		}

		

        // Runs even when the node is null, in which case CanReachTotal falls back to the default
        // total.
        if (GameManager.currentStars < GameManager.totalStars)
        {            
            if (!CanReachTotal())
            {
                The6thButtonTextAndStar(false);               
                ButtonRetryLevel(true);
            }
            else
            {
                The6thButtonTextAndStar(true);
            }
        }
	}

	/// <summary>
	/// n 0 clears the text and 1, 2 and 3 pick MESSAGES 24, 22 and 25. Any other n, or a null node,
	/// leaves the text unchanged.
	/// </summary>
	public void UpdateSecondaryText(int n)
	{
		if (DataHandler.jsonMessage_node != null)
		{
			if(n == 0)
			{
				secondaryMainText.text = "";
			}
			
			if(n == 1)
			{
				secondaryMainText.text = "" + (string)DataHandler.jsonMessage_node["MESSAGES"][24];
			}
		
			if(n == 2) 
			{
				secondaryMainText.text = ""+ (string)DataHandler.jsonMessage_node["MESSAGES"][22];
			}
			
			if(n == 3)
			{

				secondaryMainText.text = "" + (string)DataHandler.jsonMessage_node["MESSAGES"][25];
			}
		}
	}

	public void EnableMarkerMapHint()
	{
		Text hint = markerMapHint.GetComponentInChildren<Text>();
		hint.text = "" + (string)DataHandler.jsonMessage_node["TEXT"][17];
		markerMapHint.SetActive(true);
	}

	public void DisableMarkerMapHint()
	{
		markerMapHint.SetActive(false);
	}

	/// <summary>
	/// Estimates whether the level's star target is still reachable and sets the secondary text to
	/// match. totalStars is first refreshed from TEXT[18]; if that does not parse as an integer it
	/// keeps its old value, and a null node gives the default.
	/// </summary>
	public bool CanReachTotal()
	{
		if (DataHandler.jsonMessage_node != null)
		{
			string threshold = (string)DataHandler.jsonMessage_node["TEXT"][18];
			int thresholdAsInt;
			bool success = int.TryParse(threshold, out thresholdAsInt);
			if (success)
			{
				GameManager.totalStars = thresholdAsInt;
			}
		}
		else
		{
			GameManager.totalStars = GameManager.defaultTotalStars;
		}
		
		int quizStarsPoints = 4;
		int questStarsPoints = 1;
		int canStillScore = 0;

		int quizDone = 0;
		int questDone = 0;
		int setCount = 0;

		// Marker-set points that are not totally finished add 1 for an unfinished quiz and 1 for
		// an unfinished quest. minusQuests takes 1 off every marker-set point. Points without a
		// marker add 4. For example, with 3 current stars, one marker-set point with both tasks
		// open (+2) and one unmarked point (+4), the threshold is 9, so a total of 10 returns
		// false.
		foreach (GameObject poiGO in gameManager.currentSet)
		{
			PointOfInterest poi = poiGO.GetComponent<PointOfInterest>();
			if (poi.markerSet)
			{
				setCount = setCount + 1;
				if (!poi.totalFinished)
				{
					if (!poi.quizFinished)
					{
						canStillScore = canStillScore + 1;
						quizDone = quizDone + 1;
					}
					
					if (!poi.questFinished)
					{
						canStillScore = canStillScore + questStarsPoints;
						questDone = questDone + 1;
					}

				}

				if (minusQuests)
				{
					canStillScore = canStillScore - questStarsPoints;
				}
			}
			else
			{
				canStillScore = canStillScore + quizStarsPoints;
			}

		}

		int pointTreschold = GameManager.currentStars + canStillScore;

		Debug.Log("PointThreshold: " + pointTreschold + ". Total Stars: " + GameManager.totalStars + " = CurrentStars: " + GameManager.currentStars + " + canStillScore: " + canStillScore);

		if (pointTreschold >= GameManager.totalStars)
		{
			// Shows MESSAGES 24 only when exactly five markers are set and at least one of those
			// open points still has its quiz unfinished.
			if (setCount == 5 && quizDone != 0)
			{
				UpdateSecondaryText(1);
			}
			else
			{
				UpdateSecondaryText(0);
			}

			return true;

		}

		UpdateSecondaryText(2);
		return false;
	}

	public void ButtonRetryLevel(bool show)
	{		

		// Child 2 of the6thButton is the retry button; it is made interactable and visible
		// together.
		Button retryButton = the6thButton.transform.GetChild(2).GetComponent<Button>();
		retryButton.interactable = show;
		
		if (DataHandler.jsonMessage_node != null)
		{
			the6thButton.transform.GetChild(2).gameObject.GetComponentInChildren<Text>().text = (string)DataHandler.jsonMessage_node["MESSAGES"][23];	 					
		}
		
		the6thButton.transform.GetChild(2).gameObject.SetActive(show);
	}

	public void ButtonNextLevel(bool show)
	{
		if (show)
		{
			UpdateSecondaryText(3);
			the6thButton.transform.GetChild(3).GetComponentInChildren<Text>().text = (string)DataHandler.jsonMessage_node["MESSAGES"][26];	
			audioManager.PlayNextLevel();
		}

		Button nextLevelButton = the6thButton.transform.GetChild(3).GetComponent<Button>();
		nextLevelButton.interactable = show;
		// The animator is switched with visibility, so the hidden button does not keep animating.
		nextLevelButton.animator.enabled = show;

		the6thButton.transform.GetChild(3).gameObject.SetActive(show);
		
		// Repeats the totalStars refresh from CanReachTotal, so UpdateLevelStars has a current
		// target before its comparisons.
		if (DataHandler.jsonMessage_node != null)
		{
			string threshold = (string)DataHandler.jsonMessage_node["TEXT"][18];
			int thresholdAsInt;
			bool success = int.TryParse(threshold, out thresholdAsInt);
			if (success)
			{
				GameManager.totalStars = thresholdAsInt;
			}
		}
		else
		{
			GameManager.totalStars = GameManager.defaultTotalStars;
		}
	}
	
	public void The6thButtonTextAndStar(bool show)
	{
		the6thButton.transform.GetChild(0).gameObject.SetActive(show);
		the6thButton.transform.GetChild(1).gameObject.SetActive(show);

		// ColorBlock is a struct, so the modified copy must be assigned back to colors to take
		// effect. Disabled alpha 0.5 leaves the non-interactable button half visible, while 0
		// hides it.
		ColorBlock b = the6thButton.colors;
		Color c = b.disabledColor;

		if (show)
		{
			c.a = 0.5f;
		}
		else
		{
			c.a = 0;
		}

		b.disabledColor = c;

		the6thButton.colors = b;

	}

	public void ButtonBack(bool show)
	{
		backButton.gameObject.SetActive(show);
	}

	public void ReloadQuizQuestPanel()
	{
		GameObject questOrQuizPanel = GameObject.FindGameObjectWithTag("QuizOrQuestPanelTag");

		Button questButton = questOrQuizPanel.transform.GetChild(1).GetComponent<Button>();
		Button quizButton = questOrQuizPanel.transform.GetChild(0).GetComponent<Button>();

		GameObject questScoreParent = questButton.gameObject.transform.GetChild(0).gameObject;
		GameObject quizScoreParent = quizButton.gameObject.transform.GetChild(0).gameObject;

		questScoreParent.SetActive(false);
		quizScoreParent.SetActive(false);

		// Quiz and quest buttons are child 0 and child 1 of the tagged panel, and each button's
		// child 0 holds its score. A finished quiz shows its score only when quizScore is above 0,
		// but a finished quest always shows its score.
		if (GameManager.currentPOI.GetComponent<PointOfInterest>().quizFinished)
		{
			quizButton.interactable = false;

			if (GameManager.currentPOI.GetComponent<PointOfInterest>().quizScore > 0)
			{
				quizScoreParent.SetActive(true);
			}		
		}
		else
		{
			quizButton.interactable = true;
			quizScoreParent.SetActive(false);
		}

		if (GameManager.currentPOI.GetComponent<PointOfInterest>().questFinished)
		{
			questButton.interactable = false;
			questScoreParent.SetActive(true);

		}
		else
		{
			questButton.interactable = true;
			questScoreParent.SetActive(false);
		}
	}

	public IEnumerator TransitionRoutine()
	{
		Debug.Log("Transition");
		transitionOverlay.SetActive(true);
		transitionOverlay.GetComponent<Image>().canvasRenderer.SetAlpha(1f);
		// Holds full opacity for 0.2 s, then fades over 0.6 s. The 0.62 s wait lets the fade
		// finish before deactivation, about 0.82 s in total, all in scaled time.
		yield return new WaitForSeconds(0.2f);
		transitionOverlay.GetComponent<Image>().CrossFadeAlpha(0, 0.6f, false);
		yield return new WaitForSeconds(0.62f);
		transitionOverlay.SetActive(false);
	}

	public void DisableOverlay()
	{
		overlay.SetActive(false);
	}

}
