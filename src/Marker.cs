/*
 * Lets the player drag a map marker: a press enables LeanTranslateSmooth and a release disables
 * it, so the marker moves only while held. The first touch also switches the UI from the hint
 * arrow to the OK button. Once confirmed, the marker is reparented beside the map and copies the
 * ghost child's position every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Lean.Touch;

public class Marker : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Vector3 pos;
    private Transform initParent;
    private Map map;
    private bool initMoved;
    private LeanTranslateSmooth lts;
    public bool updatePositionOnMap;
    public GameObject ghost;
    UserInterface userInterface;
    AudioManager audioManager;

    private void Awake() {
        initParent = transform.parent;
        // The starting parent and world position are recorded once and restored by ParentToInit
        // and ResetPosition.
        pos = transform.position;
        userInterface = GameObject.FindGameObjectWithTag("Player").GetComponent<UserInterface>();
        audioManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<AudioManager>();
    }

    private void Start() {
        map = GameObject.FindGameObjectWithTag("Map").GetComponent<Map>();
        lts = GetComponent<LeanTranslateSmooth>();
    }
    private void OnEnable() {
        updatePositionOnMap = false;
        initMoved = false;
        ParentToInit();
        Debug.Log("Parented");
        ResetPosition();
        Debug.Log("ResetPosition");
        userInterface.markerArrow.SetActive(true);
    }
    /// <summary>
    /// Only the first touch after enabling plays the placement music and shows the OK button and
    /// hint; later touches just play the confirm sound.
    /// </summary>
    public void InitMove(){
        if(!initMoved){
            initMoved = true;
            userInterface.markerArrow.SetActive(false);
            audioManager.PlayMarkerPlacedMusic();
            audioManager.PlayMarkerPositionConfirm();
            userInterface.buttonMarkerOK.SetActive(true);
            userInterface.EnableMarkerMapHint();
        }else{
            audioManager.PlayMarkerPositionConfirm();
        }
    }
    public void OnPointerDown(PointerEventData eventData){
        InitMove();
        lts.enabled = true;
    }
    public void OnPointerUp(PointerEventData eventData){
        lts.enabled = false;
    }
    private void OnDisable() {
        ResetPosition();
        initMoved = false;
        lts.enabled = false;
    }
    private void Update() {
        if(updatePositionOnMap){ UpdatePosition(); }
    }
    
    public void ResetPosition(){
        transform.position = pos;
        ghost.transform.localPosition = Vector3.zero;
    }
    public void UpdatePosition(){
        transform.position = ghost.transform.position;
    }
    public void ParentToMap(){
        // Without a first touch, the marker stays under its original parent and does not follow
        // the ghost.
        if(initMoved){
            updatePositionOnMap = true;
            transform.SetParent(map.gameObject.transform.parent.transform);
        }
    }
    public void DontUpdatePosition(){
        updatePositionOnMap = false;
    }
    public void ParentToInit(){
        transform.SetParent(initParent);
        transform.SetSiblingIndex(12);
    }
}
