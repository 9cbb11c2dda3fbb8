/*
 * Scene-layout slot for a map marker. It records whether the slot holds a story mission, which
 * flash slots hang off it, and the slot a flash mission leads to, and it hides its own sprite on
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class MissionNode : MonoBehaviour
    {
        [SerializeField]
        public List<MissionNode> flashMissionButtons;

        [SerializeField]
        public MissionNode flashMissionNextMissionButton;

        [SerializeField]
        public bool isStoryMission = true;
        
        private void Awake()
        {
            UISprite sprite = GetComponent<UISprite>();
            
            if (sprite != null)
            {
                sprite.enabled = false;
            }
        }
    }
}
