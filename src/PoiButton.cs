/*
 * Remembers the Button's starting colors at Awake and replays its enable animation each time it is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PoiButton : MonoBehaviour
{
    public ColorBlock initialColors;

    private void Awake()
    {
        initialColors = gameObject.GetComponent<Button>().colors;
    }

    private void OnEnable()
    {
        gameObject.GetComponent<Animator>().Play("PoiButtonEnable");
    }
}
