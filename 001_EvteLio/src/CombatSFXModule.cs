/*
 * Loads combat sound effects from an XML resource into per-event clip lists and plays a random
 * clip for an event, but only when that event is tied to the requesting unit type. Awake builds
 * both dictionaries and fills them through LoadXML and LoadClipsForEvent. PlaySFX then checks
 * HasCombatSFXForUnit, picks a clip with GetRandomSFXForEvent, and hands it to AudioHandler with
 * the serialized audioProperties.
 */
using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;
using UnityEngine;


public class CombatSFXModule : MonoBehaviour
{
    [SerializeField]
    EvteLio.SpaceHulk.Audio.AudioProperties audioProperties;


    Dictionary<string, List<AudioClip>> sfxSounds;
    /// <summary>
    /// Maps an event name to the single unit type allowed to play it; events without a unit
    /// attribute have no entry and so never play.
    /// </summary>
    Dictionary<string, string> unitHasSfxForEvents;


    public static CombatSFXModule Instance;

    private readonly string combatSFXFile = "Data/AudioSystem/CombatSFX_Load";
    private readonly string combatSFXClipLocation = "AudioSystem/CombatSFX/";


    void Awake()
    {
        // Only the first instance loads data; a later one leaves Instance alone and keeps its own
        // dictionaries null.
        if (Instance == null)
        {
            Instance = this;
            unitHasSfxForEvents = new Dictionary<string, string>();
            sfxSounds = new Dictionary<string, List<AudioClip>>();
            LoadXML();
        }
    }

    void LoadXML()
    {
        XmlDocument xmlDoc = Storage.LoadXmlResource(combatSFXFile);
        XmlNode AllEvents = xmlDoc.DocumentElement;

        XmlNodeList eventList = AllEvents.SelectNodes("event");

        foreach (XmlNode eventNode in eventList)
        {
            string eventName = eventNode.Attributes["name"].InnerText;
            List<AudioClip> clips = new List<AudioClip>();
            XmlNodeList sfxList = eventNode.SelectNodes("sfx");
            //Fill the list with clips
            clips.AddRange(LoadClipsForEvent(sfxList));

            // This is an indexer assignment, so a repeated event name replaces the earlier clip
            // list.
            sfxSounds[eventName] = clips;

            //check if event belongs to a specific unit
            if (eventNode.Attributes["unit"] != null)
            {
                string unitType = eventNode.Attributes["unit"].InnerText;
                unitHasSfxForEvents[eventName] = unitType;
            }
        }

    }
    List<AudioClip> LoadClipsForEvent(XmlNodeList sfxList)
    {
        AudioClip tempClip = null;
        List<AudioClip> clips = new List<AudioClip>();

        foreach (XmlNode sfxNode in sfxList)
        {
            // Paths in the file are relative to AudioSystem/CombatSFX/ under a Resources folder.
            tempClip = Resources.Load(combatSFXClipLocation + sfxNode.InnerText) as AudioClip;
            if (tempClip == null)
            {
                Debug.LogError("CombatSFXController.LoadClipFromName could not load " + sfxNode.Name + "! File: " + sfxNode.InnerText);
            }

            clips.Add(tempClip);
        }
        return clips;
    }

    /// <summary>
    /// Check if the unit has a combat sfx for the event
    /// </summary>
    /// <param name="eventName"> name of the event, attacking, electricity, weapons exploding</param>
    /// <param name="unitType">melle, heavy, tank, info, hazard</param>
    bool HasCombatSFXForUnit(string eventName, string unitType)
    {
        // The match is exact and case-sensitive, so an event plays only for the one unit type
        // named in its unit attribute.
        if (unitHasSfxForEvents.ContainsKey(eventName) && unitHasSfxForEvents[eventName] == unitType)
        {
            return true;
        }

        return false;
    }

    AudioClip GetRandomSFXForEvent(string eventName)
    {
        if (sfxSounds.ContainsKey(eventName))
        {
            if (sfxSounds[eventName].Count == 0)
            {
                return null;
            }
            // Integer Random.Range excludes the maximum, so three clips give an index of 0, 1 or
            // 2.
            return sfxSounds[eventName][UnityEngine.Random.Range(0, sfxSounds[eventName].Count)];
        }
        return null;
    }


    public void PlaySFX(string eventName, string unitType, Transform transform)
    {
        if (HasCombatSFXForUnit(eventName, unitType))
        {
            // The parameter hides the component's own transform, so the sound plays at the
            // caller's object position at this moment and does not follow it.
            AudioHandler.Instance.PlayAudio(GetRandomSFXForEvent(eventName), transform.position, false, audioProperties);
        }
    }




    protected void OnDestroy()
    {
        Instance = null;
    }

}
