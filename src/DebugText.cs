/*
 * Registers its own Text with DebugMode on Awake, and DisplayText writes the shared text back into
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour
{
  Text myText;

  void Awake()
  {
    myText = GetComponent<Text>();
    DebugMode.debText = this;
    DebugMode.s_debugTextUI = myText;

  }

  public void DisplayText()
  {
    this.myText.text = DebugMode.s_debugTextUI.text;
  }
  public void DisableText()
  {
  }

}
