/*
 * Moves a plasma shot from its spawn point toward one or more attack targets, spawning a tinted
 * explosion with an impact sound each time it reaches a target distance. StartFire builds the list
 * of distances and sets the speed. Update then advances the shot and uses up the list in order.
 * When the list is empty it hides the visuals and schedules the object for removal. Awake first
 * tints the lights and particles with the plasma colour chosen in SystemSettings.
 */
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.Audio;

public class CPWeaponSubVFX : MonoBehaviour
{
    [SerializeField]
    private GameObject muzzleExplosionPrefab;

    [SerializeField]
    private GameObject effects;
    
    [SerializeField]
    private GameObject lights;

    [SerializeField]
    private ParticleSystem[] emitters;
    
    [SerializeField]
    private AudioClip impactSound;

    [SerializeField]
    private bool manualMode;

    /// <summary>
    /// Seconds since Update began moving the shot; the distance travelled is totalTime times speed.
    /// </summary>
    private float totalTime = 0.0f;
    
    private Color plasmaColor;

    [SerializeField]
    private AudioProperties settings = new AudioProperties
                                       {
                                           MinMaxPitch = new Vector2(0.8f, 1.2f),
                                           Volume = 1.0f
                                       };

    private float speed = 0.3f;
    private Vector3 startPosition = Vector3.zero;
    /// <summary>
    /// Distances from the start position to each target, in the order StartFire met them; index 0
    /// is the next explosion point.
    /// </summary>
    private List<float> totalLengths = new List<float>();
    private Vector3 direction = Vector3.zero;
    
    private void Awake()
    {
        // Only the RGB channels are copied below, so each light and particle system keeps its own
        // alpha.
        plasmaColor = EffectsManager.Instance.plasmaColorList[SystemSettings.Instance.PlasmaColorIndex];

        // Muzzle light

        var light = lights.GetComponentInChildren<Light>();
        var lightColor = light.color;
        lightColor.r = plasmaColor.r;
        lightColor.g = plasmaColor.g;
        lightColor.b = plasmaColor.b;
        light.color = lightColor;

        // Particle systems

        var particleSystems = GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < particleSystems.Length; ++i)
        {
            var psStartColor = particleSystems[i].startColor;
            psStartColor.r = plasmaColor.r;
            psStartColor.g = plasmaColor.g;
            psStartColor.b = plasmaColor.b;
            particleSystems[i].startColor = psStartColor;
        }
    }

    private void Update()
    {
        if (manualMode)
            return;

        // direction stays zero until StartFire runs and is set back to zero after the last target,
        // which stops the movement.
        if (direction == Vector3.zero)
            return;

        if (totalLengths.Count == 0)
            return;

        totalTime += Time.deltaTime;

        // The cap sits 0.01 past the next target so the check below is reached. For example, with
        // lengths [4, 6] and speed 10, distance stops at 4.01 until 4 is removed, then grows
        // toward 6.01.
        float distance = Mathf.Min(totalTime * speed, totalLengths[0] + 0.01f);

        transform.position = startPosition + direction * distance;
        float currentDistance = (transform.position - startPosition).magnitude;

        // Every distance is measured from startPosition along the first target's direction, so
        // later targets explode at that distance on the same line.
        if (currentDistance >= totalLengths[0])
        {
            if (totalLengths.Count == 1)
                direction = Vector3.zero;

            totalLengths.RemoveAt(0);

            // Spawn explosion

            var explosion = InstantiateHelper.InstantiatePrefab(muzzleExplosionPrefab, transform);
            // Detached so the explosion stays where it spawned while the shot keeps moving.
            explosion.transform.parent = null;

            var light = explosion.GetComponentInChildren<Light>();
            var lightColor = light.color;
            lightColor.r = plasmaColor.r;
            lightColor.g = plasmaColor.g;
            lightColor.b = plasmaColor.b;
            light.color = lightColor;

            var particleSystems = explosion.GetComponentsInChildren<ParticleSystem>();

            for (int j = 0; j < particleSystems.Length; ++j)
            {
                var psStartColor = particleSystems[j].startColor;
                psStartColor.r = plasmaColor.r;
                psStartColor.g = plasmaColor.g;
                psStartColor.b = plasmaColor.b;
                particleSystems[j].startColor = psStartColor;
            }

            explosion.SetActive(true);

            settings.AttachAudioToObject = explosion;
            if (AudioHandler.Instance != null)
                AudioHandler.Instance.PlayAudio(
                    impactSound,
                    explosion.transform.position,
                    false,
                    settings);

            Destroy(explosion, 1.5f);

            if (totalLengths.Count == 0)
            {
                effects.SetActive(false);
                lights.SetActive(false);
                for (int i = 0; i < emitters.Length; ++i)
                    emitters[i].enableEmission = false;
                // Effects and lights are hidden at once, but the object lingers 10 seconds before
                // removal, so particles already emitted keep playing until then.
                Destroy(gameObject, 10f);
            }
        }
    }

    public void StartFire(List<AttackTarget> volatileTargets)
    {
        startPosition = transform.position;
        bool first = true;
        volatileTargets.ForEach(attackTarget =>
        {
            Vector3 targetPosition = GetTargetPosition(attackTarget);
            Vector3 attackDirection = targetPosition - transform.position;
            float length = attackDirection.magnitude;

            // Targets at exactly the same distance collapse into one entry and share one
            // explosion.
            if (!totalLengths.Contains(length))
            {
                totalLengths.Add(length);
                if (first)
                {
                    direction = attackDirection.normalized;
                    first = false;
                }
            }
        });
        
        // Sets the speed so the first target is reached in 0.4 seconds; for example, length 4
        // gives speed 10. StartFire needs at least one target, since index 0 is read here.
        speed = totalLengths[0] / 0.4f;
    }

    private static Vector3 GetTargetPosition(AttackTarget attackTarget)
    {
        Vector3 targetPosition;

        if (attackTarget != null)
        {
            var tile = attackTarget.IsDoor()
                ? attackTarget.Door.Tile
                : attackTarget.Unit.SafeTile;
            // Aims 1.5 units above the tile's object position. A door target uses the door's tile,
            // and a unit target uses its SafeTile.
            targetPosition = tile.View.GetObjectPosition() + new Vector3(0f, 1.5f, 0f);
        }
        else
        {
            // A null target aims at the world point ten units along +Z rather than at a tile.
            targetPosition = Vector3.forward * 10f;
        }
        return targetPosition;
    }
}
