/*
 * Collects debug strings in one on-screen Text. Each DebugThis overload formats its arguments with
 * a type tag, stores the result in s_debugText and passes it to UpdateText. UpdateText prepends it
 * to the Text that DebugText registers in its Awake, then asks DebugText to show it. Nothing is
 * written until a DebugMode's Start has copied debugModeOn into s_debugModeOn.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMode : MonoBehaviour
{

  public static DebugText debText;
  public static Text s_debugTextUI;

  public static string s_debugText;
  public bool debugModeOn;
  public static bool s_debugModeOn;

  // Start is called before the first frame update
  void Start()
  {
    s_debugModeOn = debugModeOn;
  }

  public static string DebugThis(float f, string s)
  {
    s_debugText = f + " f:s " + s;
    UpdateText(s_debugText);
    return s_debugText;
  }
  public static string DebugThis(string s1, string s2)
  {

    s_debugText = s1 + " s:s " + s2;
    UpdateText(s_debugText);
    return s_debugText;
  }

  public static string DebugThis(string s1)
  {
    s_debugText = s1;
    UpdateText(s_debugText);
    return s_debugText;
  }
  public static string DebugThis(Vector3 v, string s2)
  {
    s_debugText = v + " v:s " + s2;
    UpdateText(s_debugText);
    return s_debugText;
  }
  public static string DebugThis(Quaternion q, string s2)
  {
    s_debugText = q + " q:s " + s2;
    UpdateText(s_debugText);
    return s_debugText;
  }


  public static void UpdateText(string strng)
  {
    if (s_debugModeOn && s_debugTextUI.text != null)
    {
      // The newest entry goes first: if the text is "a | ", then DebugThis("b") leaves "b | a | ".
      s_debugTextUI.text = s_debugTextUI.text.Insert(0, strng + " | ");
      debText.DisplayText();
    }
  }


}
