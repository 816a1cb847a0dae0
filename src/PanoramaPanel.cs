/*
 * Clears the panorama flag on UserDeviceInput when this panel is disabled.
 */
using UnityEngine;

public class PanoramaPanel : MonoBehaviour
{
    public UserDeviceInput userDeviceInput;
    private void OnDisable() {
        userDeviceInput.panoramaScreenEnabled = false;
    }
}
