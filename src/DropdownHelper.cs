/*
 * Drives the options dropdown. Once DataHandler's message JSON exists, it labels the seven entries
 * from its TEXT array and selects the current language. Each change of selection runs
 * ChooseOption, which switches language or toggles music or sounds, and hands new game, stats and
 * exit to UserOptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DropdownHelper : MonoBehaviour
{
  Dropdown dropdown;
  UserOptions userOptions;
  UserInterface userInterface;
  GameManager gameManager;
  int lastValue;
  bool addedListener;
  Canvas rootCanvas;

  private void Start()
  {
    userOptions = GameObject.FindGameObjectWithTag("Player").GetComponent<UserOptions>();
    gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
    userInterface = userOptions.gameObject.GetComponent<UserInterface>();
    dropdown = GetComponent<Dropdown>();
    rootCanvas = transform.parent.transform.parent.GetComponent<Canvas>();

    // StartCoroutine returns at the coroutine's first yield, so the log and listener setup below
    // run before the labels are filled.
    StartCoroutine(WaitForJSON());
    Debug.Log("Dropdown waiting for json: done.");
    if (!addedListener)
    {
      dropdown.onValueChanged.AddListener(delegate
      {
        ChoosingOption();
      });
      addedListener = true;
    }

  }

  public IEnumerator WaitForJSON()
  {
    Debug.Log("Waiting for JSON.");

    // Polls once per frame until the message JSON has been parsed; it does not end while that node
    // stays null.
    do
    {
      yield return null;
    } while (DataHandler.jsonMessage_node == null);
    Debug.Log("MessageJSON ready.");
    UpdateLanguage();
  }

  /// <summary>
  /// Needs at least seven dropdown options and a TEXT array of at least twenty entries. With music
  /// off, option 2 reads TEXT[4]; with music on, it reads TEXT[5], and the sounds entry works the
  /// same way with 6 and 7.
  /// </summary>
  public void UpdateLanguage()
  {
    dropdown.options[0].text = (string)DataHandler.jsonMessage_node["TEXT"][1];
    dropdown.options[1].text = (string)DataHandler.jsonMessage_node["TEXT"][2];


    if (GameManager.musicOn == false)
    {
      dropdown.options[2].text = (string)DataHandler.jsonMessage_node["TEXT"][4];
    }
    else
    {
      dropdown.options[2].text = (string)DataHandler.jsonMessage_node["TEXT"][5];
    }
    if (GameManager.soundsOn == false)
    {
      dropdown.options[3].text = (string)DataHandler.jsonMessage_node["TEXT"][6];
    }
    else
    {
      dropdown.options[3].text = (string)DataHandler.jsonMessage_node["TEXT"][7];
    }
    dropdown.options[4].text = (string)DataHandler.jsonMessage_node["TEXT"][3];
    dropdown.options[5].text = (string)DataHandler.jsonMessage_node["TEXT"][19];
    dropdown.options[6].text = (string)DataHandler.jsonMessage_node["TEXT"][8];


    // Selects the entry for the current language; any other language leaves the selection as it
    // was.
    if (GameManager.language == "de")
    {
      dropdown.value = 0;
    }

    if (GameManager.language == "en")
    {
      dropdown.value = 1;

    }
    Debug.Log("Dropdown updated");
    userInterface.UpdateLevelStars();

  }

  public void UpdateAudioOptions(int value)
  {
    Debug.Log("User options: Audio" + value);

    UpdateLanguage();
  }



  public void ChoosingOption()
  {
    StartCoroutine(ChooseOption());
  }

  /// <summary>
  /// The checks are separate ifs that re-read value, so each branch must leave value on a language
  /// entry to keep later checks from matching; for music and sounds, UpdateLanguage does that.
  /// Example: with language "en", picking 2 flips music, relabels option 2 and returns value to 1.
  /// </summary>
  IEnumerator ChooseOption()
  {

    if (dropdown.value == 0)
    {
      Debug.Log("User Options: Language Set: german");
      yield return StartCoroutine(gameManager.ChangeLanguage("de"));
      UpdateLanguage();
      dropdown.value = 0;

      lastValue = dropdown.value;
    }

    if (dropdown.value == 1)
    {
      Debug.Log("User Options: Language Set: english");
      yield return StartCoroutine(gameManager.ChangeLanguage("en"));
      UpdateLanguage();
      dropdown.value = 1;

      lastValue = dropdown.value;
    }

    if (dropdown.value == 2)
    {
      Debug.Log("User Options Input: Music Toggle");
      yield return StartCoroutine(gameManager.ChangeMusicSettings());
      UpdateAudioOptions(2);

    }
    if (dropdown.value == 3)
    {
      Debug.Log("User Options: Sounds");
      yield return StartCoroutine(gameManager.ChangeSoundsSettings());
      UpdateAudioOptions(3);


    }
    if (dropdown.value == 4)
    {
      // Setting value raises onValueChanged when it changes, so restoring lastValue also starts a
      // new ChooseOption for that language entry.
      dropdown.value = lastValue;
      Debug.Log("User Option: New Game");
      userOptions.NewGame();
    }
    if (dropdown.value == 5)
    {
      dropdown.value = lastValue;
      userOptions.ShowStats();
    }
    if (dropdown.value == 6)
    {
      Debug.Log("User Option: Exit");
      userOptions.ExitGame();
    }
    yield return null;
  }


}
