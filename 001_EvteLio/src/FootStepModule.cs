/*
 * Loads per-unit footstep clips from an XML resource and plays the left or right clip for a unit
 * type and ground material through AudioHandler. LoadXML reads each unitType node into a
 * UnitFootstepType via ForEachUnitType. That method adds each material's left and right lists,
 * which ForEachMaterial builds with LoadAudio.
 */
using UnityEngine;
using GarroTix.Core;
using System.Collections.Generic;
using System.Xml;
using EvteLio.SpaceHulk.Audio;

public class FootstepModule : MonoBehaviour
{
    public static FootstepModule Instance;
    public AudioProperties audioProperties;

    List<UnitFootstepType> footStepSounds;

    private readonly string footStepFile = "Data/AudioSystem/Footstep_Load";

    /// <summary>
    /// Instance is set in Start rather than Awake, so it stays null for code that runs before this
    /// Start; a second instance logs an error but still replaces the first.
    /// </summary>
    void Start()
    {
        if (Instance != null)
        {
            Debug.LogError("Multiple instances of FootstepModule");
        }

        Instance = this;

        footStepSounds = new List<UnitFootstepType>();
        LoadXML();

    }

    protected void OnDestroy()
    {
        Instance = null;
    }

    public void PlayLeftFootStep(string unitType, string material, Transform obj)
    {
        PlayFootStep(unitType, material, ActiveFoot.LEFT, obj);
    }
    public void PlayRightFootStep(string unitType, string material, Transform obj)
    {
        PlayFootStep(unitType, material, ActiveFoot.RIGHT, obj);
    }

    public void PlayFootStep(string unitType, string material, ActiveFoot activeFoot, Transform obj)
    {
        // Every entry with a matching unit type plays, so a unit listed twice in the file sounds
        // twice, and an unknown unit plays nothing.
        foreach (UnitFootstepType unitfootstepType in footStepSounds)
        {
            if (unitfootstepType.UnitType == unitType)
            {
                // A null transform places the sound at the world origin.
                AudioHandler.Instance.PlayAudio(unitfootstepType.GetSound(material, activeFoot), obj != null ? obj.position : Vector3.zero, false, audioProperties);
            }
        }
    }


    void LoadXML()
    {
        XmlDocument xmlDoc = Storage.LoadXmlResource(footStepFile);
        XmlNode AllUnits = xmlDoc.DocumentElement;

        XmlNodeList unitTypeList = AllUnits.SelectNodes("unitType");

        foreach (XmlNode unitNode in unitTypeList)
        {
            footStepSounds.Add(ForEachUnitType(unitNode));
        }
    }


    UnitFootstepType ForEachUnitType(XmlNode aUnitNode)
    {
        bool isDefault = false;
        UnitFootstepType newUnit = new UnitFootstepType(aUnitNode.Attributes["name"].InnerText);

        XmlNodeList materialList = aUnitNode.SelectNodes("material");

        foreach (XmlNode materialNode in materialList)
        {
            // Only the attribute's presence counts: any value, even false, marks the material as
            // default.
            isDefault = materialNode.Attributes["default"] != null ? true : false;
            newUnit.AddMaterial(materialNode.Attributes["name"].InnerText, ForEachMaterial(materialNode), isDefault);
        }

        // The unit is still returned and added even when no material was marked default.
        if (newUnit.DefaultMaterial == string.Empty)
        {
            Debug.LogError("FootstepModule.LoadXML.ForEachUnitType " + newUnit.UnitType + ": No default material set!");
        }

        return newUnit;
    }


    List<List<AudioClip>> ForEachMaterial(XmlNode aMaterial)
    {
        //Left
        XmlNodeList leftList = aMaterial.SelectNodes("left");
        List<AudioClip> tempLeft = LoadAudio(leftList);
        //Right
        XmlNodeList rightList = aMaterial.SelectNodes("right");
        List<AudioClip> tempRight = LoadAudio(rightList);

        // The order is fixed: index 0 holds the left clips and index 1 the right.
        return new List<List<AudioClip>>() { tempLeft, tempRight };
    }


    List<AudioClip> LoadAudio(XmlNodeList aNodeList)
    {
        AudioClip tempClip = null;
        List<AudioClip> tempList = new List<AudioClip>();

        foreach (XmlNode aNode in aNodeList)
        {
            // Paths are relative to a Resources folder root, unlike the combat effects, and a
            // failed load still appends null so the list keeps its file order.
            tempClip = Resources.Load(aNode.InnerText) as AudioClip;
            if (tempClip == null)
            {
                Debug.LogError("FootstepModule.LoadXML could not load " + aNode.Name + "! File: " + aNode.InnerText);
            }

            tempList.Add(tempClip);
        }

        return tempList;
    }
}
