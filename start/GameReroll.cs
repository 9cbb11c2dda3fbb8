// The game scene's command point re-roll: the squad panel's re-roll button (SquadPanel.RerolButtonClicked) and the re-roll
// panel (RerollPanel: its command points label, the re-roll and close buttons, each closing it), held hidden as nothing opens it.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void RerollHud(GameObject hud, SquadPanel squads)
	{
		RerollButton(squads, "rerollButton", squads, "RerolButtonClicked");
		RerollPanel panel = Child(hud, "RerollPanel", typeof(UIPanel), typeof(RerollPanel)).GetComponent<RerollPanel>();
		panel.cpLabel = Label(panel, "cpLabel", null);
		RerollButton(panel, "rerollBtn", panel, "OnButtonClicked");
		RerollButton(panel, "closeBtn", panel, "OnButtonClicked");
		panel.gameObject.SetActive(false);
	}

	static void RerollButton(Component parent, string name, Component target, string function) =>
		Child(parent, name, typeof(BoxCollider), typeof(Button)).GetComponent<Button>().onReleased = new ForwardEvent { Target = target.gameObject, FunctionName = function };
}
