/*
 * Runs one multiple-choice question for the current point of interest. Awake collects the answer
 * buttons under the panel's second child and names each by its index. StartQuiz then reloads the
 * quiz JSON for the current language, picks a not-yet-answered question at random and fills the
 * text and buttons through AddQuestion. CheckAnswer compares a pressed button's index with the
 * stored right index, marks the question answered, sets the POI score, saves, and hands feedback
 * to AnswerIs. rightAnswerIndex and currentQuestionId are shared by AddQuestion, CheckAnswer and
 * AnswerIs, so an answer must follow AddQuestion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class Quiz : MonoBehaviour 
{

	GameObject quizQuestionPanel;
	Text textPrompt;
	GameObject panelButtons;

	DataHandler dataHandler;
	GameManager gameManager;
	AudioManager audioManager;

	/// <summary>
	/// Answer buttons in child order; index i here matches the name i given in Awake and answer
	/// index i in the JSON.
	/// </summary>
	List<GameObject> buttons = new List<GameObject>();

	int rightAnswerIndex;
	int qRand;
	/// <summary>
	/// Static, so the last pressed index can be read from other classes.
	/// </summary>
	public static int pressedButton;

	PointOfInterest poi;

	int currentQuestionId;
	string 	infoString;
	Text 	questionText;
	public 	GameObject 	questionInfo;

	// Use this for initialization
	void Awake () 
	{	
		gameManager 	= GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		dataHandler 	= gameManager.gameObject.GetComponent<DataHandler>();
		audioManager 	= gameManager.gameObject.GetComponent<AudioManager>();
		
		// When the component sits on another object, the panel is found by tag instead.
		if (gameObject.name != "QuizQuestionPanel")
			quizQuestionPanel = GameObject.FindGameObjectWithTag("QuizQuestionPanelTag");
		else
			quizQuestionPanel = gameObject;

		// Each direct child is named after its index, such as "0", "1", "2", and CheckAnswer later
		// parses that name back into the answer index.
		for(int i=0; i< quizQuestionPanel.transform.GetChild(1).transform.GetComponentsInChildren<Button>().Length; i++)
		{

			if(quizQuestionPanel.transform.GetChild(1).transform.GetChild(i) != null)
			{
				quizQuestionPanel.transform.GetChild(1).transform.GetChild(i).gameObject.name = i.ToString();
				buttons.Add(quizQuestionPanel.transform.GetChild(1).transform.GetChild(i).gameObject);
			}
			else
			{
				Debug.Log("No more answers.");
			}
		}
		
		questionText = quizQuestionPanel.transform.GetChild(0).GetComponent<Text>();
		
		// The info panel starts hidden and all buttons start off; AddQuestion reactivates only as
		// many buttons as the question has answers.
		questionInfo.SetActive(false);
		DisableButtons();
		
	}
	
	public void StartQuiz()
	{

		Debug.Log("Starting quiz");
		StartCoroutine( InitializeQuestion() );
		
	}

	public IEnumerator InitializeQuestion()
	{

		if(GameManager.currentPOI != null)
		{
			poi = GameManager.currentPOI.GetComponent<PointOfInterest>();
		}
		else
		{
			Debug.LogWarning("LOL its null");
		}
		
		poi.quizActive = true;
		Debug.Log("Quiz Active poi: " + poi.id);
		// The quiz JSON is parsed again for GameManager.language before any question is read, so a
		// language change takes effect.
		yield return StartCoroutine(UpdateLanguage());
		
		List<int> possibleQuestionIds = new List<int>();
		
		int quizArrayLength = DataHandler.jsonQuiz_node["QUESTIONS"].AsArray.Count;
		Debug.Log("quizArrayLength: " + quizArrayLength);
		qRand = UnityEngine.Random.Range(0, quizArrayLength);
		
		// Each question entry is an array: element 0 holds Q, 1 holds the A list, 2 holds AID, 3
		// holds SELECTED and 4 holds INFO.
		for(int i=0; i < quizArrayLength; i++)
		{
			if(DataHandler.jsonQuiz_node["QUESTIONS"][i][3]["SELECTED"] == false)
			{
				possibleQuestionIds.Add(i);
			}
		}
		
		// Once every question is marked SELECTED, all flags are cleared and every question becomes
		// eligible again.
		if(possibleQuestionIds.Count == 0)
		{
			for(int i=0; i < quizArrayLength; i++)
			{
				possibleQuestionIds.Add(i);
				DataHandler.jsonQuiz_node["QUESTIONS"][i][3]["SELECTED"] = false;
			}
		}
		
		// generate random question and find unasked question
		while(!possibleQuestionIds.Contains(qRand) && DataHandler.jsonQuiz_node["QUESTIONS"][qRand] != null)
		{
			// Rolls again until the index is one of the unasked ones; with 10 questions and only
			// index 7 unasked, each roll has a 1-in-10 chance.
			qRand = UnityEngine.Random.Range(0, quizArrayLength);
		}

		Debug.LogWarning("qRand Question ID: " + qRand);
		AddQuestion(qRand);

		// The POI is marked finished and saved as soon as a question is shown, before any answer
		// is given.
		poi.quizFinished = true;
		yield return StartCoroutine(dataHandler.SavingQuizRoutine());
		yield return StartCoroutine( dataHandler.SavePoi( poi.gameObject, poi.id ) );

		yield return null;
	}

	public IEnumerator UpdateLanguage()
	{
		Debug.Log("Quiz: starting json parse");
		yield return dataHandler.JSONParseQuizData( GameManager.language);
		Debug.Log("Quiz: finished json parse");
	}


	public void AddQuestion(int index)
	{
		questionText.text = DataHandler.jsonQuiz_node["QUESTIONS"][index][0]["Q"];
		Debug.Log("question text: " + questionText.text);
	
		// Only buttons 0 to count minus one are filled; with three answers, buttons 0 to 2 get
		// text and later buttons keep their previous state.
		for(int i=0; i < DataHandler.jsonQuiz_node["QUESTIONS"][index][1]["A"].AsArray.Count; i++)
		{
			if(buttons[i].activeInHierarchy == false)
			{
				buttons[i].SetActive(true);
				buttons[i].name = i.ToString();
			}
			buttons[i].transform.GetChild(0).GetComponent<Text>().text = DataHandler.jsonQuiz_node["QUESTIONS"][index][1]["A"][i];
		}
		// AID is the zero-based index of the correct answer, which matches the button names.
		rightAnswerIndex = DataHandler.jsonQuiz_node["QUESTIONS"][index][2]["AID"];
		currentQuestionId = index;
	}
	
	public void DisableButtons()
	{
		foreach(GameObject button in buttons)
		{
			button.SetActive(false);
		}
	}

	public IEnumerator CheckAnswer(string answerName)
	{

		// answerName is expected to be a button name as set in Awake or AddQuestion, which is a
		// decimal index; any other text makes Int32.Parse throw.
		pressedButton = Int32.Parse(answerName);
		
		Debug.Log("Answer Button Nr: " + pressedButton);
	
		if(pressedButton == rightAnswerIndex)
		{
			Debug.Log("Right Answer!");
			// Both branches mark the question SELECTED, so it is not picked again until all
			// questions have been used; only the score differs.
			DataHandler.jsonQuiz_node["QUESTIONS"][currentQuestionId][3]["SELECTED"] = true;
			poi.quizScore = 1;
			// AnswerIs is started without waiting, so saving and disabling the buttons go ahead
			// while its prompt is still open.
			StartCoroutine(AnswerIs(true));
		}
		else
		{
			DataHandler.jsonQuiz_node["QUESTIONS"][currentQuestionId][3]["SELECTED"] = true;
			poi.quizScore = 0;
			StartCoroutine(AnswerIs(false));
		}
		
		yield return StartCoroutine(dataHandler.SavingQuizRoutine());
		yield return StartCoroutine( dataHandler.SavePoi( poi.gameObject, poi.id ) );
		
		DisableButtons();

		yield return null;
	}
	
	IEnumerator AnswerIs(bool right)
	{
		if(right)
		{
			audioManager.PlayQuizTrue();
			
			infoString = DataHandler.jsonQuiz_node["QUESTIONS"][currentQuestionId][4]["INFO"];
			// The string na marks a question with no extra info; otherwise the info is shown and
			// no prompt follows.
			if(infoString != "na")
			{
				StartCoroutine(DisplayInfo());
				
			}
			else
			{
				UserInterface.DisplayMessageAsPrompt(12, 0);	
				Debug.Log ("UserInterface.DisplayMessageAsPrompt");
				
				// Waits for user input; the selection screen opens only if the prompt was
				// accepted.
				yield return UserInterface.InputRegistered();
	
				if(UserInterface.promptAccepted)
				{
					UserInterface.ResetPrompt();
					gameManager.RunSelectionScreen();
				}
			}	
		
		}			
		else
		{
			audioManager.PlayQuizFalse();
			
			UserInterface.DisplayMessageAsPrompt(14, 0);	
			Debug.Log ("UserInterface.DisplayMessageAsPrompt");

			// Flow control: wait for input to finish
			yield return UserInterface.InputRegistered();
			
			if(UserInterface.promptAccepted)
			{
				UserInterface.ResetPrompt();
				gameManager.RunSelectionScreen();
			}

		}		
	
		yield return null;
	
	}
	
	IEnumerator DisplayInfo()
	{

		// The question text is cleared so the info panel takes its place.
		questionText.text = string.Empty;
		questionInfo.transform.GetChild(0).GetComponent<Text>().text = infoString;
		questionInfo.SetActive(true);
		yield return null;
	}
}
