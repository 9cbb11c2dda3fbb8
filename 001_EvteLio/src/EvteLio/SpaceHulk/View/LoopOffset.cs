/*
 * Slides an object in a loop from the local position it had when enabled toward that position plus
 * Offset, then snaps back each cycle. The timing comes from the time since the level loaded.
 */
namespace EvteLio.SpaceHulk.View
{
    using UnityEngine;

    public class LoopOffset : MonoBehaviour
    {
        private Vector3 originalPosition;
        [SerializeField]
        private Vector3 _offset;
        [SerializeField]
        private float _loopDuration;

        private void OnEnable()
        {
            // The start point is captured on enable, so the loop runs around wherever the object
            // sits at that moment.
            this.originalPosition = this.transform.localPosition;
        }

        public Vector3 Offset
        {
            get
            {
                return this._offset;
            }
            set
            {
                this._offset = value;
            }
        }

        public float LoopDuration
        {
            get
            {
                return this._loopDuration;
            }
            set
            {
                this._loopDuration = value;
            }
        }

        private void LateUpdate()
        {
            // The time modulo the duration gives the phase within the cycle, and InverseLerp
            // scales it to 0..1; with a duration of 2 at 5 seconds, the phase is 1, so half the
            // offset is applied.
            Vector3 vector = Vector3.Lerp(Vector3.zero, this.Offset, Mathf.InverseLerp(0f, this.LoopDuration, Time.timeSinceLevelLoad % this.LoopDuration));
            this.transform.localPosition = this.originalPosition + vector;
        }
    }
}
