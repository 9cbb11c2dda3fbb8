/*
 * Passes its object name to Debug.LW each frame the pointer hovers over its collider.
 */
using UnityEngine;

public class HighlightMouseOverTest : MonoBehaviour {
    void OnMouseOver()
    {
        Debug.LW("OnMouseOver: " + name);
    }
}
