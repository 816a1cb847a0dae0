/*
 * Disable sends the GameManager back to the selection screen, then deactivates this object.
 */
using UnityEngine;

public class DisableQuestionInfoOnClick : MonoBehaviour
{
  GameManager gameManager;
  private void Awake()
  {
    gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
  }


  public void Disable()
  {
    gameManager.RunSelectionScreen();
    gameObject.SetActive(false);
  }

}
