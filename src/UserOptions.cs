/*
 * Handles the options menu's new-game, exit and stats actions. New game and exit each run a
 * confirmation coroutine that waits on UserInterface's static prompt flags before acting.
 */
using DeadMosquito.AndroidGoodies;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UserOptions : MonoBehaviour {


	DataHandler dataHandler;

	UserInterface userInterface;
	 
	/// <summary>
	/// DataHandler comes from the object tagged "GameManager", and UserInterface from this same
	/// object.
	/// </summary>
	void Awake () {
		dataHandler = GameObject.FindGameObjectWithTag("GameManager").GetComponent<DataHandler>();
		userInterface = GetComponent<UserInterface>();
	}

	public void NewGame () {
		StartCoroutine(AreYouSureNewGame());
	}

	public void ExitGame () {
		StartCoroutine(AreYouSureExit());
	}

	public void ShowStats () {
		userInterface.statsPanel.SetActive (true);
	}


	IEnumerator AreYouSureExit () {
		UserInterface.DisplayPrompt (16, 3, 1);
		Debug.Log ("UserInterface.DisplayPrompt");
		// If neither flag is set once this yield finishes, neither branch runs and the prompt is
		// not reset.
		yield return UserInterface.InputRegistered ();
		if (UserInterface.promptAccepted) {
			Debug.Log ("Exit");
			UserInterface.ResetPrompt ();
			// Waits for every POI to be saved before quitting.
			yield return StartCoroutine(dataHandler.SaveAllPoi ());
			Application.Quit ();
		} else 
		if (UserInterface.promptDeclined) {
			UserInterface.ResetPrompt ();
			Debug.Log ("Continue");
		}
	}

	IEnumerator AreYouSureNewGame () {
		UserInterface.DisplayPrompt (3, 3, 1);
		Debug.Log ("UserInterface.DisplayPrompt");
		yield return UserInterface.InputRegistered ();
		if (UserInterface.promptAccepted) {
			Debug.Log ("NEW");
			UserInterface.ResetPrompt ();
			// Resets the static game state and persists the reset in PlayerPrefs. The static level
			// becomes 1 while the stored level becomes GameManager.initialLevel, and then the
			// scene at build index 0 is loaded by name.
			GameManager.reset = true;
			GameManager.currentLevel = 1;
			PlayerPrefs.SetInt ("reset", 1);
			PlayerPrefs.SetInt ("currentLevel", GameManager.initialLevel);
			GameManager.ResetStats ();
			GameManager.currentStars = 0;
			SceneManager.LoadScene(SceneManager.GetSceneByBuildIndex(0).name);
		} else 
		if (UserInterface.promptDeclined) {
			UserInterface.ResetPrompt ();
			Debug.Log ("Continue");
		}
	}
}
