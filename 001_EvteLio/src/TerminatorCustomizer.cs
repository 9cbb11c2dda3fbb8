/*
 * Contains two preview behaviours. ChapterSwitcher keeps one of three badge, model and randomizer
 * sets active and moves to the next set each time Space is pressed, then sends Awake to the newly
 * shown randomizer. TerminatorCustomizer holds a single TerminatorViewConfiguration and fills it
 * with defaults in Awake. It then draws a panel whose buttons edit that configuration and pass it
 * to view.Configure after every change. Which weapon buttons appear depends on the serialized
 * chapter and on whether the selected class is Librarian.
 */
using UnityEngine;

using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

public class ChapterSwitcher : MonoBehaviour
{
    public GameObject BABadge;
    public GameObject BARandomizer;
    public GameObject BAModel;

    public GameObject UMBadge;
    public GameObject UMRandomizer;
    public GameObject UMModel;

    public GameObject SWBadge;
    public GameObject SWRandomizer;
    public GameObject SWModel;

    /// <summary>
    /// Index of the active set: 0 is the BA objects, 1 the SW objects and 2 the UM objects. Update
    /// cycles it 0, 1, 2, 0.
    /// </summary>
    int currentChapter;


	/// <summary>
	/// Forces the state of set 0 no matter how the objects were saved in the scene, so
	/// currentChapter and the visible objects agree from the start.
	/// </summary>
	void Awake () 
    {
        currentChapter = 0;

        BABadge.SetActive(true);
        BAModel.SetActive(true);
        BARandomizer.SetActive(true);

        UMBadge.SetActive(false);
        UMModel.SetActive(false);
        UMRandomizer.SetActive(false);

        SWBadge.SetActive(false);
        SWModel.SetActive(false);
        SWRandomizer.SetActive(false);
	}
	
	
	void Update () 
    {
	    if(Input.GetKeyDown(KeyCode.Space))
        {
            currentChapter++;
            // Wraps past 2 back to 0; for example, three presses from the start give 1, 2, 0.
            if (currentChapter > 2)
            {
                currentChapter = 0;
            }
            // Each branch writes all nine objects, so the result does not depend on which set was
            // active before.
            if (currentChapter == 0)
            {
                BABadge.SetActive(true);
                BAModel.SetActive(true);
                BARandomizer.SetActive(true);

                UMBadge.SetActive(false);
                UMModel.SetActive(false);
                UMRandomizer.SetActive(false);

                SWBadge.SetActive(false);
                SWModel.SetActive(false);
                SWRandomizer.SetActive(false);

                // Unity runs Awake only once per component, so this message makes the components
                // on the randomizer run their Awake method again each time its set is selected.
                BARandomizer.SendMessage("Awake");
            }
            else if (currentChapter == 1)
            {
                BABadge.SetActive(false);
                BAModel.SetActive(false);
                BARandomizer.SetActive(false);

                UMBadge.SetActive(false);
                UMModel.SetActive(false);
                UMRandomizer.SetActive(false);

                SWBadge.SetActive(true);
                SWModel.SetActive(true);
                SWRandomizer.SetActive(true);

                SWRandomizer.SendMessage("Awake");
            }
            else if (currentChapter == 2)
            {
                BABadge.SetActive(false);
                BAModel.SetActive(false);
                BARandomizer.SetActive(false);

                UMBadge.SetActive(true);
                UMModel.SetActive(true);
                UMRandomizer.SetActive(true);

                SWBadge.SetActive(false);
                SWModel.SetActive(false);
                SWRandomizer.SetActive(false);

                UMRandomizer.SendMessage("Awake");
            }
        }//if
	}
}

public class TerminatorCustomizer : MonoBehaviour
{

	#region C#

    #region Serialized Variables

    /// <summary>
    /// These fields are assigned in the Inspector; view and unitAnimator are used in Awake, so they
    /// must be set before it runs. chapter decides which chapter-specific weapon buttons OnGUI
    /// draws.
    /// </summary>
    [SerializeField]
    private TerminatorCustomizerView view;
    [SerializeField]
    private UnitChapter chapter;
    [SerializeField]
    private Animation unitAnimator;

    #endregion

    #region Private Variables

    //client view configuration
    TerminatorCustomizerView.TerminatorViewConfiguration config;

    #endregion

    #region MonoBehaviour Messages

    /// <summary>
    /// config must exist before OnGUI reads it, and Awake creates it. ShowVfx is set before the
    /// first Configure call, and the weapon kit XML is loaded only after that call, on a config
    /// with no weapons assigned.
    /// </summary>
    void Awake()
    {
        PlayIdleAnim();
        view.ShowVfx = true;

        config = new TerminatorCustomizerView.TerminatorViewConfiguration();
        config.Name = "Valen";
        // -1 is the lowest value that the adornment buttons cycle through, one below index 0.
        config.Adornment = -1;
        config.Body = 0;
        config.ClassID = UnitClassID.RangedMarine;
        config.Head = 0;
        // Rank starts inside the 1 to 3 range that the rank buttons keep.
        config.Rank = 1;
        view.Configure(config);

        WeaponKitsLoader.Instance.LoadXML();
    }//Awake

    #region Methods

    void PlayIdleAnim()
    {
        unitAnimator.Play("Idle01");
    }//PlayIdleAnim

    /// <summary>
    /// Unity calls this for every GUI event, and a button returns true only on the event in which
    /// it is clicked. So each branch changes config once and then reapplies the whole configuration
    /// with view.Configure. Controls skipped by a condition are simply not drawn on that call.
    /// </summary>
    void OnGUI()
    {
        //Create a GUI area
        GUILayout.BeginArea(new Rect(0, 0, 200, Screen.height));

        // This group and the one opened for the per-class controls are both closed by the two
        // EndVertical calls at the end. Each conditional block opens and closes its own horizontal
        // group, so the groups stay balanced.
        GUILayout.BeginVertical();
        GUILayout.Label("Name");
        config.Name = GUILayout.TextField(config.Name);

        GUILayout.Label("Rank");

        GUILayout.BeginHorizontal();

        // A class button changes only ClassID; the head, body, rank, adornment and weapon choices
        // carry over to the new class.
        if (GUILayout.Button("Heavy Terminator"))
        {
            config.ClassID = UnitClassID.HeavyMarine;
            view.Configure(config);
        }
        if (GUILayout.Button("Librarian"))
        {
            config.ClassID = UnitClassID.Librarian;
            view.Configure(config);
        }
        if (GUILayout.Button("Apothecary"))
        {
            config.ClassID = UnitClassID.Apothecary;
            view.Configure(config);
        }
        if (GUILayout.Button("Commander"))
        {
            config.ClassID = UnitClassID.Sergeant;
            view.Configure(config);
        }

        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        // Librarian hides the head, body and adornment controls and gets its own weapon row
        // further down.
        if (config.ClassID != UnitClassID.Librarian)
        {
            GUILayout.Label("Head");
            GUILayout.BeginHorizontal();

            if (GUILayout.Button("<"))
            {
                // Below 0 this wraps to the last head; with 3 heads, 0 becomes 2. If view.Heads is
                // empty, Head becomes -1.
                config.Head--;
                if (config.Head < 0)
                {
                    config.Head = view.Heads.Count - 1;
                }
                view.Configure(config);
            }//unit head left
            GUILayout.Label(config.Head.ToString());
            if (GUILayout.Button(">"))
            {
                config.Head++;
                // Going past the last index wraps back to 0.
                if (config.Head > view.Heads.Count - 1)
                {
                    config.Head = 0;
                }
                view.Configure(config);
            }//unit head right
            GUILayout.EndHorizontal();
        }

        if (config.ClassID != UnitClassID.Librarian)
        {
            GUILayout.Label("Body");
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("<"))
            {
                config.Body--;
                // Wraps the same way as Head, using the count of view.BodiesTerminator.
                if (config.Body < 0)
                {
                    config.Body = view.BodiesTerminator.Count - 1;
                }
                view.Configure(config);
            }//unit body left
            GUILayout.Label(config.Body.ToString());
            if (GUILayout.Button(">"))
            {
                config.Body++;
                if (config.Body > view.BodiesTerminator.Count - 1)
                {
                    config.Body = 0;
                }
                view.Configure(config);
            }//unit body right
            GUILayout.EndHorizontal();
        }
        GUILayout.Label("Rank");
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("<"))
        {
            config.Rank--;
            // Rank uses fixed bounds 1 to 3 rather than a list count; from 1, "<" gives 3, and
            // from 3, ">" gives 1.
            if (config.Rank < 1)
            {
                config.Rank = 3;
            }
            view.Configure(config);
        }//unit rank left
        GUILayout.Label(config.Rank.ToString());
        if (GUILayout.Button(">"))
        {
            config.Rank++;
            if (config.Rank > 3)
            {
                config.Rank = 1;
            }
            view.Configure(config);
        }//unit rank right

        GUILayout.EndHorizontal();

        if (config.ClassID != UnitClassID.Librarian)
        {

            GUILayout.Label("Adornment");
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("<"))
            {
                config.Adornment--;
                // Adornment runs from -1 to NumAdornmentsForBody(Body) - 1 for the current body.
                // From -1, "<" wraps to the highest index, so with 3 adornments it gives 2. When
                // the body has no adornments, both directions land on -1.
                if (config.Adornment < -1)
                {
                    config.Adornment = view.NumAdornmentsForBody(config.Body) - 1;
                }
                view.Configure(config);
            }//unit adorn left
            GUILayout.Label(config.Adornment.ToString());
            if (GUILayout.Button(">"))
            {
                config.Adornment++;
                if (config.Adornment > view.NumAdornmentsForBody(config.Body) - 1)
                {
                    config.Adornment = -1;
                }
                view.Configure(config);
            }//unit adorn right

            GUILayout.EndHorizontal();
        }

        if (config.ClassID != UnitClassID.Librarian)
        {
            GUILayout.Label("Weapons");

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Power Fist / Bolter"))
            {
                // Each weapon is stored as the name of a WeaponKitID, one for each side, and every
                // button here sets both sides.
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
                view.Configure(config);
            }
            if (GUILayout.Button("Chain Fist / Bolter"))
            {
                config.LeftWeapon = WeaponKitID.ChainFist.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
                view.Configure(config);
            }
            // Ultramarines get no Claws or Thunder Hammer buttons but do get Cyclone further down;
            // Space Wolves also get the Frost buttons.
            if (chapter != UnitChapter.Ultramarines)
            {
                if (GUILayout.Button("Claws"))
                {
                    // Space Wolves get WolfClaws on both sides, and every other non-Ultramarines
                    // chapter gets LightningClaws.
                    if (chapter == UnitChapter.SpaceWolves)
                    {
                        config.LeftWeapon = WeaponKitID.WolfClaws.ToString();
                        config.RightWeapon = WeaponKitID.WolfClaws.ToString();
                    }
                    else
                    {
                        config.LeftWeapon = WeaponKitID.LightningClaws.ToString();
                        config.RightWeapon = WeaponKitID.LightningClaws.ToString();
                    }
                    view.Configure(config);
                }
                if (GUILayout.Button("Thunder Hammer"))
                {
                    config.LeftWeapon = WeaponKitID.ThunderHammer.ToString();
                    config.RightWeapon = WeaponKitID.StormShield.ToString();
                    view.Configure(config);
                }
            }
            if (GUILayout.Button("Heavy Flamer"))
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.HeavyFlamer.ToString();
                view.Configure(config);
            }
            if (GUILayout.Button("Power Sword / Bolter"))
            {
                config.LeftWeapon = WeaponKitID.PowerSword.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
                view.Configure(config);
            }
            if (GUILayout.Button("Assault Cannon"))
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.AssaultCannon.ToString();
                view.Configure(config);
            }
            if (chapter == UnitChapter.Ultramarines)
            {
                if (GUILayout.Button("Cyclone"))
                {
                    config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                    config.RightWeapon = WeaponKitID.StormBolter.ToString();
                    // Only this button assigns TopWeapon, so after it is chosen, the value stays
                    // in config through later weapon choices.
                    config.TopWeapon = WeaponKitID.CycloneMissileLauncherFrag.ToString();
                    view.Configure(config);
                }
            }
            if (GUILayout.Button("Combi Flamer Bolter"))
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.CombiFlamerBolter.ToString();
                view.Configure(config);
            }
            if (GUILayout.Button("Combi Plasma Bolter"))
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.CombiPlasmaBolter.ToString();
                view.Configure(config);
            }
            if (GUILayout.Button("Combi Melta Bolter"))
            {
                config.LeftWeapon = WeaponKitID.PowerFist.ToString();
                config.RightWeapon = WeaponKitID.CombiMeltaBolter.ToString();
                view.Configure(config);
            }
            if (chapter == UnitChapter.SpaceWolves)
            {
                if (GUILayout.Button("Frost Sword"))
                {
                    config.LeftWeapon = WeaponKitID.FrostSword.ToString();
                    config.RightWeapon = WeaponKitID.StormBolter.ToString();
                    view.Configure(config);
                }
                if (GUILayout.Button("Frost Axe"))
                {
                    config.LeftWeapon = WeaponKitID.FrostAxe.ToString();
                    config.RightWeapon = WeaponKitID.StormBolter.ToString();
                    view.Configure(config);
                }
            }
            
            GUILayout.EndHorizontal();
        }

        // The Librarian row offers only ForceAxe or ForceSword, each paired with StormBolter.
        if (config.ClassID == UnitClassID.Librarian)
        {
            GUILayout.Label("Weapons");

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Force Axe / Bolter"))
            {
                config.LeftWeapon = WeaponKitID.ForceAxe.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
                view.Configure(config);
            }
            if (GUILayout.Button("Force Sword / Bolter"))
            {
                config.LeftWeapon = WeaponKitID.ForceSword.ToString();
                config.RightWeapon = WeaponKitID.StormBolter.ToString();
                view.Configure(config);
            }

            GUILayout.EndHorizontal();
        }

        // Closes the inner vertical group opened for the per-class controls, then the outer one
        // opened at the top of the panel.
        GUILayout.EndVertical();
        GUILayout.EndVertical();

        //End the GUI area
        GUILayout.EndArea();
    }//OnGUI

    #endregion

    #endregion

	#endregion
}//TerminatorCustomizer
