/*
 * Clicking this button starts the tagged Quiz's answer check, with this GameObject's name as the
 * answer.
 */
using UnityEngine;
using UnityEngine.UI;

public class Answer : MonoBehaviour
{
    Quiz quiz;
    Button button;

    void OnEnable()
    {
        quiz = GameObject.FindGameObjectWithTag("Quiz").GetComponent<Quiz>();
        button = GetComponent<Button>();
        button.onClick.AddListener(Check);
    }

    void Check()
    {
        StartCoroutine(quiz.CheckAnswer(gameObject.name));
    }
    void OnDisable()
    {
        // Prevents duplicate handlers after re-enabling.
        button.onClick.RemoveListener(Check);
    }
}
