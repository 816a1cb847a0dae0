using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Lets a UI element be dragged while the pointer is held; a marker also reports its final spot to
/// the Map.
/// </summary>
public class DragTarget : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
  public bool isMarker;
  private bool isSelected;
  public bool pcTestingEnabled;
  private bool finalPositionConfirmed;
  private RectTransform rect;
  public Vector3 lastPosition;
  private Map map;
  public Vector2 lastUVCoordinates;
  private MarkerGraphicRaycast markerRaycast;


  void Start() {
    rect = GetComponent<RectTransform>();
    map = GameObject.FindWithTag("Map").GetComponent<Map>();
    markerRaycast = map.gameObject.GetComponent<MarkerGraphicRaycast>();

  }

  // The following method is called when the user first touches the button (default Pointer Event)
  public void OnPointerDown(PointerEventData eventData) {
    // Dragging runs in Update for as long as this stays true.
    isSelected = true;
  }
  // The following method is called when the user releases the button (default Pointer Event)
  public void OnPointerUp(PointerEventData eventData) {
    // Saved as the offset for later PC drags of non-marker targets.
    lastPosition = rect.anchoredPosition3D;
    if (isMarker) {
      // Only markers write their anchored x and y into the Map on release.
      map.markerPosX = rect.anchoredPosition.x;
      map.markerPosY = rect.anchoredPosition.y;
    }

    isSelected = false;
  }

  // If the button has been "grabbed," continue to move the button
  void Update() {
    if (isSelected) {
      Drag();
    }
    else {
    }
  }

  private void Drag() {
    if (pcTestingEnabled) {
      if (!gameObject.CompareTag("Marker")) {
        // Lerps toward the mouse plus the last position with factor smoothDeltaTime*4, about 0.067
        // at 60 fps, so the element trails the cursor.
        Vector3 dragTransformTo = Vector3.Lerp(rect.position, Input.mousePosition + lastPosition, Time.smoothDeltaTime * 4);
        rect.position = dragTransformTo;
      }
      else {
        Vector3 dragTransformTo = Vector3.Lerp(rect.position, Input.mousePosition, Time.smoothDeltaTime * 4);
        rect.position = dragTransformTo;
      }
    }
    else {

      // Touch drags only follow a single finger; two or more fingers leave the element in place.
      if (Input.touchCount == 1) {
        Touch touch = Input.GetTouch(0);

        if (touch.phase == TouchPhase.Moved || TouchPhase.Stationary == touch.phase) {
          Vector3 newPosition = new Vector3(touch.position.x, touch.position.y, 0);
          // Lerp factor deltaTime*6 is about 0.1 per frame at 60 fps.
          rect.position = Vector3.Lerp(rect.position, newPosition, Time.deltaTime * 6);

        }
      }
    }

    // Raycasts every dragged frame, on both PC and touch paths.
    markerRaycast.GRaycast();

  }





}
