/*
 * Empty Unity component: its Start and Update hold no code, so attaching it has no effect.
 */
using UnityEngine;
namespace EvteLio.SpaceHulk.GUI
{
    public class AttributesManager : MonoBehaviour
    {
        private void Start()
        {

        }

        private void Update()
        {

        }
    }
}
