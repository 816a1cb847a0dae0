/*
 * Declares an empty component class with no fields or behaviour.
 */
using UnityEngine;

public class StartButton : MonoBehaviour 
{

}
