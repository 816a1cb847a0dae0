using UnityEngine;

/// <summary>
/// Holds an online flag, but IsOnline ignores it and always returns false.
/// </summary>
public class User : MonoBehaviour
{
    public bool isOnline;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public static bool IsOnline()
    {
        return false;
    }

}
