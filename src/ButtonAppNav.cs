/*
 * Shows the footer line and toggles it whenever this object is enabled, then toggles it again when
 * disabled.
 */
using UnityEngine;

public class ButtonAppNav : MonoBehaviour
{
    public GameObject line;
    LineFooter lf;

    void Awake()
    {
        lf = line.GetComponent<LineFooter>();
    }
    void OnEnable()
    {
        line.SetActive(true);
        lf.ToggleLine();
    }
    void OnDisable()
    {
        lf.ToggleLine();
    }

}
