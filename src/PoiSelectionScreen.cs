/*
 * Collects the first five children of this object as POI buttons at Start, then shows or hides
 * them one at a time in coroutines, so they appear and disappear in a staggered sequence. Hiding
 * also strips each button's click listeners, so listeners have to be added again after the buttons
 * are shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoiSelectionScreen : MonoBehaviour
{
    public List<GameObject> buttons = new List<GameObject>();

    void Start()
    {
        for(int i = 0; i < 5; ++i)
        {
            if (transform.GetChild(i) != null)
            {
                buttons.Add(transform.GetChild(i).gameObject);
            }
        }
    }

    public void EnableButton(int btnNr)
    {
        if (buttons[btnNr] != null)
        {
            buttons[btnNr].SetActive(true);
        }
    }

    public IEnumerator EnablePoiButtons()
    {
        foreach (GameObject g in buttons)
        {
            g.SetActive(true);
            yield return new WaitForSeconds(0.1f);
        }
        Debug.Log("Buttons enabled.");
        yield return null;
    }

    public IEnumerator DisablePoiButtons()
    {
        foreach (GameObject g in buttons)
        {
            // The wait comes before each button, so even the first one hides 0.05 seconds after
            // the coroutine starts.
            yield return new WaitForSeconds(0.05f);
            if (g != null)
            {
                g.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                g.SetActive(false);
            }
        }
        Debug.Log("Buttons disabled.");
        yield return null;
    }
}
