using UnityEngine;

/// <summary>
/// Only logs itself on start.
/// </summary>
public class GUIGlobalColor : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {      
        Debug.Log(4, "Remove:" + this);
    }
}
