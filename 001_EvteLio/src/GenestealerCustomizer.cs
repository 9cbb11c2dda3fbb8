/*
 * Holds one view configuration (class, armor and size) for a genestealer preview, plays the idle
 * clip and pushes the configuration to the view after every change. Changes come from SetClass,
 * which other scripts call, or from an on-screen panel shown while ShowUI is true. Each path edits
 * only its own fields, so a size chosen in the panel survives a later SetClass call.
 */
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class GenestealerCustomizer : MonoBehaviour
{
    [SerializeField]
	private GenestealerCustomizerView view;

	[SerializeField]
	private Animation unitAnimator;

	private GenestealerCustomizerView.GenestealerViewConfiguration config;

	public bool ShowUI { get; set; }

	private void Awake()
	{
		ShowUI = false;

		// Awake starts the idle clip and sets the defaults of plain class, unarmored and standard
		// size before the first Configure, and SetClass depends on this having run.
		PlayIdleAnim();

		config = new GenestealerCustomizerView.GenestealerViewConfiguration();
		config.ClassID = UnitClassID.Genestealer;
		config.IsArmored = false;
		config.Size = UnitSize.Standard;

		view.Configure(config);
	}

	private void PlayIdleAnim()
	{
		unitAnimator.Play("BiomorphIdle");
	}

    public void SetClass(UnitClassID classID, bool armor)
    {
        config.IsArmored = armor;
        config.ClassID = classID;

        view.Configure(config);
    }

	private void OnGUI()
	{
		if(!ShowUI)
		{
			return;
		}

		// The panel is a 200 pixel wide strip down the left edge; OnGUI runs several times per
		// frame, but a button returns true only on the event that completes the click.
		GUILayout.BeginArea(new Rect(0, 0, 200, Screen.height));

		
		GUILayout.BeginVertical();
		GUILayout.Label("Size");
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Small"))
		{
			config.Size = UnitSize.Small;
			view.Configure(config);
		}

		if (GUILayout.Button("Standard"))
		{
			config.Size = UnitSize.Standard;
			view.Configure(config);
		}

		if (GUILayout.Button("Large"))
		{
			config.Size = UnitSize.Large;
			view.Configure(config);
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();

		GUILayout.BeginVertical();
		GUILayout.Label("Armor");
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("None"))
		{
			config.IsArmored = false;
			view.Configure(config);
		}

		if (GUILayout.Button("Armored"))
		{
			config.IsArmored = true;
			view.Configure(config);
		}
		GUILayout.EndHorizontal();

		GUILayout.Label("Biomorph");
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Rending Claws"))
		{
			config.ClassID = UnitClassID.Genestealer;
			view.Configure(config);
		}
		if (GUILayout.Button("Scything Talons"))
		{
			config.ClassID = UnitClassID.GenestealerScythingTalons;
			view.Configure(config);
		}
		if (GUILayout.Button("Feeder Tendrils"))
		{
			config.ClassID = UnitClassID.GenestealerFeederTendrils;
			view.Configure(config);
		}
		if (GUILayout.Button("Flesh Hooks"))
		{
			config.ClassID = UnitClassID.GenestealerFleshHooks;
			view.Configure(config);
		}
		if (GUILayout.Button("Acid Maw / Toxin Sacks"))
		{
			config.ClassID = UnitClassID.GenestealerAcidMaw;
			view.Configure(config);
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		
		GUILayout.EndArea();
	}
}
