/*
 * Sizes and places the quest circle for the current POI. The side length is twice its areaCenterX
 * but never below 250, and the local position is the POI's marker coordinates. It hides itself at
 * Start and shows again whenever SetPosition runs.
 */
using UnityEngine;

public class QuestArea : MonoBehaviour
{
    RectTransform rect;
    public RectTransform mapRect;
    float minSize = 250f;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    public void UpdateAreaSize()
    {
        float areaCenterX = GameManager.currentPOI.GetComponent<PointOfInterest>().areaCenterX;
        float multiplier = AreaMultiplier(areaCenterX);
        // For example, an areaCenterX of 100 gives 200, which is raised to 250, while 300 gives
        // 600.
        if (multiplier < minSize)
        {
            rect.sizeDelta = new Vector2(minSize, minSize);
        }
        else
        {
            rect.sizeDelta = new Vector2(multiplier, multiplier);
        }
        ParentAreaToMap();

    }

    void ParentAreaToMap()
    {
        SetPosition();
    }

    public void SetPosition()
    {
        Vector2 pos = new Vector2(GameManager.currentPOI.GetComponent<PointOfInterest>().markerX, GameManager.currentPOI.GetComponent<PointOfInterest>().markerY);
        rect.localPosition = pos;
        gameObject.SetActive(true);
    }

    float AreaMultiplier(float s) // returns twice the given value
    {
        float m = s*2;
        Debug.Log("M: " + m);
        return m;
    }
}
