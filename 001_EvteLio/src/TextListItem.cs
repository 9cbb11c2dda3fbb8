using UnityEngine;

/// <summary>
/// One text row of an editor list. Its UIButtonMessage (EventHandler) reports clicks with the
/// row's GameObject, and Target holds the object the row stands for, so the receiver can find it
/// again from the sender.
/// </summary>
public class TextListItem : MonoBehaviour
{
    public UILabel Label;

    public UIButtonMessage EventHandler;

    public object Target;
}
