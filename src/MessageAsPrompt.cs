/*
 * Makes the button on this GameObject accept the current prompt through UserInterface when
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageAsPrompt : MonoBehaviour
{
    private void Awake() {
        Button buttonPrompt = GetComponent<Button>();
        buttonPrompt.onClick.AddListener(Accept);
    }
    private void Accept(){
        UserInterface.AcceptPrompt();
        
    }
}
