using GarroTix.Core;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using EvteLio.SpaceHulk.Audio;

/// <summary>
/// Weapon attack sfx module.
/// Manages the audio subsystem for weapons SFXs (event name based)
/// </summary>
public class WeaponAttackSFXModule : MonoBehaviour {
    [SerializeField]
    AudioProperties audioProperties;
    private readonly string weaponAttackSFXFile = "Data/AudioSystem/WeaponAttackSFX_Load";
    private readonly string weaponAttackSFXClipLocation = "AudioSystem/WeaponAttackSFX/";
    private Dictionary<string, Dictionary<string, List<AudioClip>>> sfxSounds;

    /// <summary>
    /// The instance.
    /// </summary>
    public static WeaponAttackSFXModule Instance;

    void Awake() {
        // Only the first instance loads the table; later instances leave Instance and the table
        // untouched.
        if (Instance == null) {
            Instance = this;
            sfxSounds = new Dictionary<string, Dictionary<string, List<AudioClip>>>();
            LoadXML();
        }
    }

    /// <summary>
    /// Loads the XML.
    /// </summary>
    private void LoadXML() {
        // The root holds weapon elements keyed by a name attribute, attack children keyed by type,
        // and sfx children that give clip paths relative to weaponAttackSFXClipLocation.
        XmlDocument doc = Storage.LoadXmlResource(weaponAttackSFXFile);

        XmlNode root = doc.DocumentElement;
        XmlNodeList weaponList = root.SelectNodes("weapon");
        foreach ( XmlNode weapon in weaponList ) {
            // A missing name or type attribute throws here and stops loading the rest of the file.
            string weaponId = weapon.Attributes["name"].InnerText;
            Dictionary<string, List<AudioClip>> weaponSFXs = new Dictionary<string, List<AudioClip>>();
            XmlNodeList attackList = weapon.SelectNodes("attack");
            foreach ( XmlNode attackNumber in attackList ) {
                string attackType = attackNumber.Attributes["type"].InnerText;
                List<AudioClip> sfxForSingleAnimation = new List<AudioClip>();
                XmlNodeList sfxList = attackNumber.SelectNodes("sfx");
                sfxForSingleAnimation.AddRange(LoadClipsForEvent(sfxList));
                // A duplicate attack type logs an error, then the last entry wins.
                if ( weaponSFXs.ContainsKey(attackType) ) {
                    Debug.LogError("WeaponAttackSFXModule => Key is already present: " + attackType);
                }
                weaponSFXs[attackType] = sfxForSingleAnimation;
            }
            // A repeated weapon name silently replaces the earlier entry.
            sfxSounds[weaponId] = weaponSFXs;
        }
    }

    /// <summary>
    /// Loads the clips for event.
    /// </summary>
    /// <returns>The clips for event.</returns>
    /// <param name="sfxList">Sfx list.</param>
    private List<AudioClip> LoadClipsForEvent(XmlNodeList sfxList) {
        AudioClip tempAudioClip = null;
        List<AudioClip> restultClipList = new List<AudioClip>();

        foreach ( XmlNode sfxNode in sfxList ) {
            tempAudioClip = Resources.Load(weaponAttackSFXClipLocation + sfxNode.InnerText) as AudioClip;
            if ( tempAudioClip == null ) {
                Debug.LogError("WeaponAttackSFXController.LoadClipFromName could not load " + sfxNode.Name + "! File: " + sfxNode.InnerText);
            }
            // A clip that failed to load is still added as null, so it can be picked at random
            // later.
            restultClipList.Add(tempAudioClip);
        }

        return restultClipList;
    }

    /// <summary>
    /// Returns true if we have an sfx for that weapon
    /// </summary>
    /// <param name="weaponId">Weapon identifier.</param>
    /// <param name="attackType">Attack type.</param>
    private bool HasAttackSFXForWeapon(string weaponId, string attackType) {
        if ( !sfxSounds.ContainsKey(weaponId) ) {
            return false;
        }

        if ( !sfxSounds[weaponId].ContainsKey(attackType) ) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gets a random sfx for weapon type. If cannot find, returns a null.
    /// </summary>
    /// <returns>The random S F xfor weapon type.</returns>
    /// <param name="weaponId">Weapon identifier.</param>
    /// <param name="attackType">Attack type.</param>
    private AudioClip GetRandomSFXForWeaponType(string weaponId, string attackType) {
        if ( sfxSounds.ContainsKey(weaponId) ) {
            Dictionary<string, List<AudioClip>> temp = sfxSounds[weaponId];
            // An attack type with no sfx entries returns null instead of indexing an empty list.
            if ( temp[attackType].Count == 0 ) {
                return null;
            }
            return temp[attackType][Random.Range(0,temp[attackType].Count)];
        }
        return null;
    }

    /// <summary>
    /// Plays the SFX.
    /// </summary>
    /// <param name="weaponId">Weapon identifier.</param>
    /// <param name="attackType">Attack type.</param>
    /// <param name="transform">Transform.</param>
    public void PlaySFX(string weaponId, string attackType, Transform transform) {
        string weaponIdNew = weaponId;
        // Mod1 and Mod2 variants share the sounds of their base weapon, e.g. "BoltgunMod2" is
        // looked up as "Boltgun".
        if ( weaponIdNew.EndsWith("Mod1") || weaponIdNew.EndsWith("Mod2") ) {
            weaponIdNew = weaponIdNew.Remove(weaponId.Length - 4, 4);
        }

        // Sound plays only when both the weapon and the attack type are in the table.
        if ( HasAttackSFXForWeapon(weaponIdNew, attackType) ) {
            AudioHandler.Instance.PlayAudio(GetRandomSFXForWeaponType(weaponIdNew, attackType), transform.position, false, audioProperties);
        }
    }

    /// <summary>
    /// Cleanup
    /// </summary>
    protected void OnDestroy() {
        Instance = null;
    }
}
