/*
 * Relays animation events from this object to a target object via SendMessage, but only when
 * onAnimationEvent is set.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GameObjects
{
    public class ForwardEvents : MonoBehaviour
    {
        [SerializeField]
        private GameObject target;

        [SerializeField]
        private bool onAnimationEvent;

        private void OnAnimationEvent(string eventName)
        {
            if (this.onAnimationEvent && this.target != null)
            {
                // DontRequireReceiver means no error when the target has no OnAnimationEvent
                // method.
                this.target.SendMessage("OnAnimationEvent", eventName, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
