/*
 * Exposes a serialized rectangle read-only through Area and, while the object is selected in the
 * editor, draws it as a flat wire box whose offset and size are multiplied by the world scale.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class ActiveArea : MonoBehaviour
    {
        [SerializeField] private UIPanel panel;
        [SerializeField] private Rect _area = new Rect(0, 0, 100, 100);

        public Rect Area { get { return _area; } }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireCube(transform.position + new Vector3(_area.xMin * transform.lossyScale.x, _area.yMin * transform.lossyScale.y, 0), 
                new Vector3(_area.width * transform.lossyScale.x, _area.height * transform.lossyScale.y, 0.001f));
        }
    }
}
