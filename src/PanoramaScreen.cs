/*
 * Component whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class PanoramaScreen : MonoBehaviour
{    
    private void Start() {
        
    }
    private void Update() {

    }
}
