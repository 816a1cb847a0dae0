/*
 * Pulses the skybox material's exposure between 0.85 and 1.15, one full cycle every 6 seconds.
 */
using UnityEngine;

public class BackgroundExposure : MonoBehaviour
{
    Material mat;
    float value;

    void Start()
    {
        mat = RenderSettings.skybox;  
    }
    void Update()
    {
        value = Mathf.PingPong(Time.time * 0.1f, 0.3f);
        mat.SetFloat("_Exposure", 0.85f + value);  // base exposure 0.85
    }
}
