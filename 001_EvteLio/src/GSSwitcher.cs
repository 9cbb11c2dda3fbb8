/*
 * Debug controller that drives a customizer and a skin switcher from the keyboard: U toggles the
 * customizer panel, A toggles armor, Space cycles four classes and S cycles ten skins. Class and
 * armor keys only set a flag, and the class is re-applied once in any frame where the flag is set.
 */
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class GSSwitcher : MonoBehaviour
{
	public GenestealerCustomizer customizer;
	public GenestealerSkinSwitcher skinSwitcher;
	private int currentGS;
	private int currentSkin;
	private bool armor;
	private bool hasChanged;

	private void Awake()
	{
		currentGS = 0;
		currentSkin = 0;
	}

	private void Start()
	{
		// Index 0 with the unset armor flag starts as acid maw, unarmored, which matches the first
		// Space entry; this relies on the customizer's Awake having built its configuration first.
		customizer.SetClass(UnitClassID.GenestealerAcidMaw, armor);
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.U))
		{
			customizer.ShowUI = !customizer.ShowUI;
		}

		if(Input.GetKeyDown(KeyCode.A))
		{
			armor = !armor;
			hasChanged = true;
		}

		if(Input.GetKeyDown(KeyCode.Space))
		{
			currentGS++;

			if (currentGS > 3)
			{
				currentGS = 0;
			}

			hasChanged = true;
		}

		if (hasChanged)
		{
			hasChanged = false;

			if (currentGS == 0)
			{
				customizer.SetClass(UnitClassID.GenestealerAcidMaw, armor);
			}

			else if (currentGS == 1)
			{
				customizer.SetClass(UnitClassID.GenestealerFeederTendrils, armor);
			}

			else if (currentGS == 2)
			{
				customizer.SetClass(UnitClassID.GenestealerScythingTalons, armor);
			}

			else if (currentGS == 3)
			{
				customizer.SetClass(UnitClassID.GenestealerFleshHooks, armor);
			}
		}

		if(Input.GetKeyDown(KeyCode.S))
		{
			// The index is incremented before the switch, so the first press applies index 1 and
			// index 0 is reached only after wrapping past 9.
			currentSkin++;

			if(currentSkin > 9)
			{
				currentSkin = 0;
			}

			switch(currentSkin)
			{
				case 0:
					skinSwitcher.SetSkin("spacehulk");
					break;
				case 1:
					skinSwitcher.SetSkin("kraken");
					break;
				case 2:
					skinSwitcher.SetSkin("behemoth");
					break;
				case 3:
					skinSwitcher.SetSkin("leviathan");
					break;
				case 4:
					skinSwitcher.SetSkin("typhon");
					break;
				case 5:
					skinSwitcher.SetSkin("thamuz");
					break;
				case 6:
					skinSwitcher.SetSkin("alastor");
					break;
				case 7:
					skinSwitcher.SetSkin("cerastes");
					break;
				case 8:
					skinSwitcher.SetSkin("hydrus");
					break;
				case 9:
					skinSwitcher.SetSkin("valafar");
					break;
			}
		}
	}
}
