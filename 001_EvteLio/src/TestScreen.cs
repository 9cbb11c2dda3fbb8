/*
 * Test harness: Button1 and Button2 each push a new screen-manager state and then show or swap
 * screens from Scr, while Button3 pops back to the previous state.
 */
using UnityEngine;
using EvteLio.SpaceHulk.GUI;

public class TestScreen : MonoBehaviour {

    public GUIScreen[] Scr;

    private void OnButtonClicked(MonoBehaviour sender)
    {
        if ( sender.name == "Button1" ) {
            GUIScreenManager.Instance.CreateNewState();
            Scr[0].Show();
            Scr[1].Show();
        }
        else if ( sender.name == "Button2" ) {
            GUIScreenManager.Instance.CreateNewState();
            Scr[0].Hide();
            Scr[2].Show();
        }
        else if ( sender.name == "Button3" ) {
            GUIScreenManager.Instance.GotoPreviousState();
        }
    }
}
