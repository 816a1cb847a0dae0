/*
 * Sizes a square UI area from a scale value and places it at the map's marker coordinates.
 * UpdateAreaSize moves it under the map before positioning it, and ResetParent returns it to its
 * starting parent.
 */
using UnityEngine;

public class Area : MonoBehaviour
{
    private RectTransform rect;
    public Map map;
    public RectTransform mapRect;
    Transform initParent;
    float minSize = 250f;

    void Awake()
    {
        // Captured in Awake, before any reparenting, so ResetParent can restore it.
        initParent = this.transform.parent;
        rect = this.GetComponent<RectTransform>();
    }
    public void SetPosition()
    {
        Vector2 v2 = new Vector2(map.markerPosX, map.markerPosY);
        rect.localPosition = v2;  
    }
    public void UpdateAreaSize(float s) // called from map scaling script
    {
        float newSize = AreaMultiplier(s);
        // Clamp example: s = 100 gives 200, which is below minSize, so 250 is used.
        if(newSize < minSize)
        {
            rect.sizeDelta = new Vector2(minSize, minSize);
        }
        else { rect.sizeDelta = new Vector2(newSize, newSize); }

        ParentAreaToMap();
    }
    public void ParentAreaToMap()
    {
        this.transform.SetParent(map.transform);
        SetPosition();
    }
    public void ResetParent()
    {
        this.transform.SetParent(initParent);
        this.transform.SetSiblingIndex(3);
    }
    public float AreaMultiplier(float s)
    {
        float m = s * 2;
        Debug.Log("M: " + m);
        return m;  // ex. result: 128 (size) * 0.356 (scaleMap) * 2
    }
}
