// Stand-in for the Lean Touch components, written for this project (not the library): plain components the game only switches on and off.
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTranslateSmooth : MonoBehaviour
    {
    }

    public class LeanPitchYawSmooth : MonoBehaviour
    {
    }
}
