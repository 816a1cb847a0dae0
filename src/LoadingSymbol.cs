/*
 * Resets the spinner to upright rotation every time it is enabled.
 */
using UnityEngine;

public class LoadingSymbol : MonoBehaviour
{
    private void OnEnable() {
        GetComponent<RectTransform>().rotation = Quaternion.identity;
    }
}
