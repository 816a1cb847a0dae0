/*
 * When the object wakes, connects the prompt's two buttons, which are children 0 and 1 of its
 * second child, to the static UserInterface decline and accept handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class Prompt : MonoBehaviour
{
    void Awake()
    {
        GameObject declineBtn = transform.GetChild(1).transform.GetChild(0).gameObject;
        GameObject acceptBtn = transform.GetChild(1).transform.GetChild(1).gameObject;

        declineBtn.GetComponent<Button>().onClick.AddListener(Decline);
        acceptBtn.GetComponent<Button>().onClick.AddListener(Accept);
    }

	void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}

    void Decline()
    {
        UserInterface.DeclinePrompt();
    }

    void Accept()
    {
        UserInterface.AcceptPrompt();
    }
    
}
