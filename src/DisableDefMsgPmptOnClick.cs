/*
 * Hooks every active Button under this object, and one on the object itself, so that any click
 * hides both the user interface message and the prompt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisableDefMsgPmptOnClick : MonoBehaviour
{
  List<Button> buttons = new List<Button>();

  void Start()
  {
    foreach (Button button in transform.GetComponentsInChildren<Button>())
    {
      if (button != null)
      {
        buttons.Add(button);
      }
    }
    if (GetComponent<Button>() != null)
    {
      buttons.Add(GetComponent<Button>());
    }
    foreach (var button in buttons)
    {
      button.onClick.AddListener(TaskOnClick);
    }
  }

  void TaskOnClick()
  {
    UserInterface.HideMessage();
    UserInterface.HidePrompt();

  }

}
