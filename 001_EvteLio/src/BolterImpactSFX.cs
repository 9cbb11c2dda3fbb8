/*
 * Plays a random impact sound where a bolter particle hits, picking the clip set from the name of
 * the hit object's root transform. Roots whose names start with "unit_2" get flesh sounds,
 * "unit_1" or "Mission" get metal sounds, and any other root plays nothing.
 */
using EvteLio.SpaceHulk.Audio;
using UnityEngine;

public class BolterImpactSFX : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] impactFleshSound;

    [SerializeField]
    private AudioClip[] impactMetalSound;

    [SerializeField]
    private AudioProperties impactSettings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    private void OnParticleCollision(GameObject other)
    {
        // Set before each play so the shared settings point at the object just hit, not at the
        // previous one.
        impactSettings.AttachAudioToObject = other;

        if (other.transform.root.name.StartsWith("unit_2"))
        {
            AudioHandler.Instance.PlayAudio(ExtensionMethods.RandomFromList(GarroTix.NetworkedCombatSystem.Combat.Random, impactFleshSound), other.transform.position, false, impactSettings);
        }
        else if (other.transform.root.name.StartsWith("unit_1"))
        {
            AudioHandler.Instance.PlayAudio(ExtensionMethods.RandomFromList(GarroTix.NetworkedCombatSystem.Combat.Random, impactMetalSound), other.transform.position, false, impactSettings);
        }
        else if (other.transform.root.name.StartsWith("Mission")) // Debug Case
        {
            AudioHandler.Instance.PlayAudio(ExtensionMethods.RandomFromList(GarroTix.NetworkedCombatSystem.Combat.Random, impactMetalSound), other.transform.position, false, impactSettings);    
        }
    }
}
