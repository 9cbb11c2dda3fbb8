/*
 * Sets up global game state on Awake and handles briefing button clicks by sender name; the back
 * button loads the Menu scene.
 */
using UnityEngine;
using GarroTix.Core;

public class TempBriefing : MonoBehaviour {

    void Awake()
    {
        GameController.InitGlobal();
    }

	void ButtonClicked (MonoBehaviour sender)
	{
		if (sender.name == "StartBtn") {
		} else if (sender.name == "BackBtn") {
			Application.LoadLevel("Menu");
		}
    }

    void InitSHModel(bool aiMode)
    {
    }
}
