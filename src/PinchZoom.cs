using UnityEngine;



/// <summary>
/// Scales the map's RectTransform from a two-finger pinch when pinchZoomEnabled is set. Only
/// exactly two touches trigger it; one or three touches do nothing.
/// </summary>
public class PinchZoom : MonoBehaviour
{


	public bool pinchZoomEnabled;
	public float perspectiveZoomSpeed = 0.5f;        // The rate of change of the field of view in perspective mode.
    public float orthoZoomSpeed = 0.5f;        // The rate of change of the orthographic size in orthographic mode.


    // Update is called once per frame
    void Update()
    {

		// If there are two touches on the device...
		if (Input.touchCount == 2)
		{
			// Store both touches.
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;


			if (pinchZoomEnabled)
			{

                RectTransform mapRect = gameObject.GetComponent<RectTransform>();

				var temp = mapRect.localScale;

				// The current scale changes by this frame's pinch delta, so it builds up across
				// frames.
				var orthographicSize = temp.x;

				orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;
                // Overwritten at once by the clamped assignment below; only the z component of the
                // old scale is kept.
                mapRect.localScale = new Vector3(orthographicSize, orthographicSize,temp.z);

				// Make sure the scale never drops below 20.
				mapRect.localScale = new Vector3(Mathf.Max(orthographicSize, 20), Mathf.Max(orthographicSize, 20), temp.z);

            }
		}
    }
}
