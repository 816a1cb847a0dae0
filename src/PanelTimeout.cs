/*
 * Hides this panel four seconds after each enable; re-enabling restarts the countdown.
 */
using UnityEngine;

public class PanelTimeout : MonoBehaviour
{
    private void OnEnable() {
        CancelInvoke("Disable");
        Invoke("Disable", 4);
    }
    private void Disable(){
        gameObject.SetActive(false);
    }
}
