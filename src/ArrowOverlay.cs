/*
 * Pulses this Image's alpha between 0.5 and 1 in a loop while the object is enabled, and OnDisable
 * stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArrowOverlay : MonoBehaviour
{
    Image myImage;

    void Awake()
    {
        myImage = GetComponent<Image>();
    }
    void OnEnable()
    {
        StartCoroutine(FadeInOutLoop());
    }
    IEnumerator FadeInOutLoop()
    {
        myImage.CrossFadeAlpha(0.5f, 1, false);
        // Waits slightly longer than the 1-second fade so each fade finishes before the next
        // starts.
        yield return new WaitForSeconds(1.2f);
        myImage.CrossFadeAlpha(1f, 1, false);
        yield return new WaitForSeconds(1.2f);
        StartCoroutine(FadeInOutLoop());
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }
}
