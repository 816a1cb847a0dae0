/*
 * Shows this footer line when at least one of its buttons is active in the hierarchy, and hides it
 * when none are.
 */
using UnityEngine;

public class LineFooter : MonoBehaviour
{
    public GameObject[] buttonObjects;

    int activeButtons;
    public void ToggleLine(){
        activeButtons = 0;
        foreach( GameObject buttonObject in buttonObjects){
            if(buttonObject.activeInHierarchy){ activeButtons ++; }
        }
        if(activeButtons > 0){ gameObject.SetActive(true); }else{ gameObject.SetActive(false); }
    }
}
