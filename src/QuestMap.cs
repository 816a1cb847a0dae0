/*
 * Records the map's local position and scale at Awake, and restores both each time the object is
 * enabled, undoing any panning or scaling applied in between.
 */
using UnityEngine;

public class QuestMap : MonoBehaviour
{
    public RectTransform rect;

    Vector3 mapInitialPosition;
    Vector3 mapInitialScale;

    void Awake()
    {
        mapInitialPosition = rect.localPosition;
        mapInitialScale = rect.localScale;
    }
    void OnEnable()
    {
        ResetRect();
    }

    void ResetRect()
    {
        rect.localPosition = mapInitialPosition;
        rect.localScale = mapInitialScale;
    }
}
