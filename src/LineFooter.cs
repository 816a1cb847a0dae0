using UnityEngine;

/// <summary>
/// Shows this footer line only while at least one of the listed buttons is active in the hierarchy.
/// </summary>
public class LineFooter : MonoBehaviour
{
    public GameObject[] buttonObjects;

    int isOn;
    public void ToggleLine(){
        isOn = 0;
        foreach( GameObject buttOb in buttonObjects){
            if(buttOb.activeInHierarchy){ isOn ++; }
        }
        if(isOn > 0){ gameObject.SetActive(true); }else{ gameObject.SetActive(false); }
    }
}
