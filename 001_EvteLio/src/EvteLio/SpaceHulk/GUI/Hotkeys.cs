/*
 * On a key-up GUI event, the configured key combinations are checked in order. The first match
 * consumes the event and runs onKeyPressed once with this component as the sender.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class Hotkeys : MonoBehaviour
    {
        [SerializeField]
        KeyCombination[] hotkeys;

        [SerializeField]
        ForwardEvent onKeyPressed;

        void OnGUI()
        {
            if (Event.current.type == EventType.KeyUp)
            {
                // With no listener assigned, the event is left unconsumed.
                if (onKeyPressed == null)
                    return;

                foreach (var hotkey in hotkeys)
                {
                    if (hotkey.Check())
                    {
                        Event.current.Use();
                        onKeyPressed.Execute(this);
                        return;
                    }
                }
            }
        }
    }
}
