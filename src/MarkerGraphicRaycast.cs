/*
 * Converts a screen point, either the marker's current position or the latest tap, into local
 * coordinates of the map's RectTransform. It then moves the marker ghost to that point and writes
 * the point into the Map's marker position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MarkerGraphicRaycast : MonoBehaviour
{
    public RectTransform marker;
    public Vector2 mapRaycastCoordinates;
    RectTransform rect;
    Vector3 rayPosition;
    public GameObject markerGhost;
    Map map;

    private void Start() {
        map = GetComponent<Map>();
        rect = GetComponent<RectTransform>();
    }
    private void Update() {
        
    }
    public void GRaycast(){
        PointerEventData rayCastPosition = new PointerEventData(EventSystem.current);
        rayCastPosition.position = marker.position;
 
        Debug.Log("GRaycast >>>>>>>>>>>>>>> " + rayCastPosition.position);
        DebugPoint(rayCastPosition);
    }
    public void MoveMarkerToTap(){
        PointerEventData rayCastPosition = new PointerEventData(EventSystem.current);
        rayCastPosition.position = Input.mousePosition;
 
        Debug.Log("TAP >>>>>>>>>>>>>>> " + rayCastPosition.position);
        // InitMove runs before the point is converted, so a tap counts as the marker's first move.
        marker.GetComponent<Marker>().InitMove();
        DebugPoint(rayCastPosition);
    }

    private void DebugPoint(PointerEventData ped){
        Vector2 local;
        // If the point cannot be projected onto the map's plane, nothing changes; a point outside
        // the rectangle is still converted.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, ped.position, ped.pressEventCamera, out local)) return;
        mapRaycastCoordinates = new Vector2(local.x, local.y);
        markerGhost.GetComponent<RectTransform>().localPosition = mapRaycastCoordinates;
        map.markerPosX = mapRaycastCoordinates.x;
        map.markerPosY = mapRaycastCoordinates.y;
        map.DebugDistance();
    }
}
