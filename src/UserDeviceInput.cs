/*
 * Switches the user's view between gyroscope-driven rotation and touch-driven pitch/yaw provided
 * by a LeanPitchYawSmooth on the user object. In gyro mode lpys stays disabled and Update rotates
 * the user from the device attitude each frame. In touch mode lpys is enabled and gyro rotation
 * stops. On the panorama screen, the first press while in gyro mode switches to touch.
 */
using UnityEngine;
using Lean.Touch;

public class UserDeviceInput : MonoBehaviour {

    public GameObject user;
    public bool enableAllAxis;
    public bool isGyroSelected;
    float initialOrientationX;
    float initialOrientationY;
    float initialOrientationZ;
    Quaternion initialOrientation;
    public bool panoramaScreenEnabled;
    bool touchInputEnabled;
    LeanPitchYawSmooth lpys = null;

    void Awake() 
    {
        lpys = user.GetComponent<LeanPitchYawSmooth>();
    }

    // Use this for initialization
    void Start () {
        // Captured once so ResetCam can return both the user and its first child to this
        // orientation.
        initialOrientation = user.transform.rotation;       

        Input.gyro.enabled = true;
        EnableGyroNavigation();
        lpys.enabled = false;
    }

    /// <summary>
    /// Clearing touchInputEnabled means the next press on the panorama screen can switch to touch
    /// again.
    /// </summary>
    public void ResetCam()
    {
        isGyroSelected = false;
        touchInputEnabled = false;
        lpys.enabled = false;
        user.transform.rotation = initialOrientation;
        user.transform.GetChild(0).transform.rotation = initialOrientation;
        isGyroSelected = true;
    }

    public void EnableGyroNavigation()
    {
        touchInputEnabled = false;
        isGyroSelected = true;
        lpys.enabled = false;
    }

    public void DisableGyroNavigation()
    {
        isGyroSelected = false;
        lpys.enabled = true;
    }

    // Update is called once per frame
    void Update () {

        if (isGyroSelected)
        {
            GyroModifyCamera();
        }

        if (panoramaScreenEnabled && isGyroSelected)
        {
            
            if (Input.GetMouseButtonDown(0) && !touchInputEnabled)
            {
                EnableTouchInput();
            }
        }
	}

    public void EnableTouchInput()
    {
        DisableGyroNavigation();
        lpys.enabled = true;
        touchInputEnabled = true;       
    }

    public void ResetUserRotation()
    {
        
    }

    public void GyroSwipeToggle()
    {
        if (isGyroSelected)
        {
            EnableTouchInput();         
        }
        else
        {
            touchInputEnabled = false;
            EnableGyroNavigation();
            lpys.enabled = false;
        }
    }

    public void GyroModifyCamera()
    {
        // Remaps the device attitude's axes and then rotates 90 degrees about x, so the resulting
        // quaternion is expressed in the scene's orientation.
        Quaternion attitude = Input.gyro.attitude;
        attitude = new Quaternion(-attitude.x, -attitude.z, -attitude.y, attitude.w);
        attitude *= Quaternion.Euler(90, 0, 0);
        Vector3 attitudeEulerAngle = attitude.eulerAngles;

        Vector3 curEulerAngles = user.transform.rotation.eulerAngles;

        if (panoramaScreenEnabled)
        { 
            // The factor deltaTime*4 is about 0.067 at 60 fps, so the view eases toward the
            // attitude instead of snapping. Slerp clamps t to 1, so long frames just jump to the
            // target.
            user.transform.rotation = Quaternion.Slerp(user.transform.rotation, attitude, Time.deltaTime * 4);
        }

        else
        {
            user.transform.rotation = Quaternion.Slerp(user.transform.rotation, new Quaternion(-attitude.x, attitude.y, -attitude.z, attitude.w), Time.deltaTime * 4);
            // Outside the panorama screen only yaw is kept, so the user turns around the vertical
            // axis and never tilts.
            user.transform.rotation = Quaternion.Euler(new Vector3(0, user.transform.rotation.eulerAngles.y, 0));
        }
    }

    static Quaternion GyroToUnity(Quaternion q)
    {
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }

}
