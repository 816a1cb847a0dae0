/*
 * Turns the Player-tagged object with the mouse: horizontal movement adds to yaw, vertical
 * movement subtracts from pitch, and both totals are applied as absolute rotation every frame.
 */
using UnityEngine;

public class PanoCam : MonoBehaviour {
    GameObject user;
    private float yaw = 0.0f;
    private float pitch = 0.0f;
    public float speedH = 2.0f;
    public float speedV = 2.0f;

    void Start(){
        user = GameObject.FindGameObjectWithTag("Player");
    }

    void Update () {
        yaw += speedH * Input.GetAxis ("Mouse X");
        pitch -= speedV * Input.GetAxis ("Mouse Y");

        user.transform.eulerAngles = new Vector3 (pitch, yaw, 0.0f);
    }
}
