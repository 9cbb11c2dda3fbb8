/*
 * Flies one missile object towards a point and detonates it there. SetTarget starts the flight. It
 * stores the point, raises it to a height of 1 for a non-frag missile, and sets the speed so that
 * the distance is covered in about the given duration. Each FixedUpdate turns the missile towards
 * the target and moves it forward. Once the missile is close enough, the target is cleared and
 * DestroySlow runs once. DestroySlow stops the flight sound, hides the listed parts and spawns
 * either a single krak explosion or staggered frag explosions over fragTiles. It plays an
 * explosion clip, then destroys the object after 10 s.
 */
using System.Collections;
using System.Collections.Generic;
using EvteLio.SpaceHulk.Audio;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;

public class CycloneMissileView : MonoBehaviour
{
    
    [SerializeField]
    private GameObject explosionFragPrefab;
    
    [SerializeField]
    private GameObject explosionKrakPrefab;
    
    [SerializeField]
    private GameObject[] disabledOnImpact;
    
    [SerializeField]
    private ParticleSystem[] disableEmitterOnImpact;
    
    [SerializeField]
    private AudioClip flightSoundLoop;
    
    [SerializeField]
    private AudioClip[] fragExplosionSound;
    
    [SerializeField]
    private AudioClip[] krakExplosionSound;
    
    [SerializeField]
    private AudioProperties flightSettings = new AudioProperties {MinMaxPitch = new Vector2(0.8f, 1.2f), Volume = 1};
    
    [SerializeField]
    private AudioProperties settings = new AudioProperties {MinMaxPitch = new Vector2(0.8f, 1.2f), Volume = 1};
    
    private float destroyAfterSeconds = 10;
    
    /// <summary>
    /// Vector3.zero means there is no target. Guidance does nothing until SetTarget is called, and
    /// the target is reset to zero on arrival so that DestroySlow starts only once.
    /// </summary>
    private Vector3 target = Vector3.zero;
    private float turnSpeed = 1f;
    private float missileForce = 10f;

    private float startTime = 0;

    private bool frag = true;
    private float explosionHeight = 0;

    private List<SHTileModel> fragTiles;

    private void Start() {
        if (AudioHandler.Instance != null) {
            flightSettings.AttachAudioToObject = gameObject;
            AudioHandler.Instance.PlayAudio(flightSoundLoop, transform.position, true, flightSettings);
        }
    }

    private void FixedUpdate() {
        GuidanceSystem();
    }

    private void GuidanceSystem() {
        if (target == Vector3.zero) {
            return;
        }

        if (Mathf.Approximately(startTime, 0)) {
            startTime = Time.time;
        }
        
        float dist = (transform.position - target).sqrMagnitude;
        // The squared distance is compared with 0.2, so the missile arrives within about 0.45
        // units.
        if (dist < 0.2f) {
            target = Vector3.zero;
            StartCoroutine(DestroySlow());
            return;
        }
        // The turn rate grows with speed. With a force of 10, a turn speed of 1 and a 0.02 s step,
        // each fixed step slerps 0.2 of the way towards facing the target.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(target - transform.position), missileForce * turnSpeed * Time.deltaTime);
        // Moves missileForce units per second along the current heading.
        transform.position += transform.forward * missileForce * Time.deltaTime;
    }
    
    private IEnumerator DestroySlow() {
        
        if (AudioHandler.Instance != null) {
            AudioHandler.Instance.Stop(flightSoundLoop, gameObject);
        }
        
        foreach (GameObject go in disabledOnImpact) {
            if (go) {
                go.SetActive(false);
            }
        }
        
        foreach (ParticleSystem ps in disableEmitterOnImpact) {
            if (ps) {
                ps.enableEmission = false;
            }
        }

        // Each kind needs its matching prefab. If it is missing, no explosion spawns and no
        // explosion sound plays.
        bool isFrag = frag && explosionFragPrefab;
        bool isKrak = !frag && explosionKrakPrefab;
        
        if (isFrag || isKrak) {
            
            if (!frag) {
                // Krak: one explosion, parented at explosionHeight above the missile.
                GameObject explosion = Instantiate(isFrag ? explosionFragPrefab : explosionKrakPrefab) as GameObject;
                explosion.transform.parent = transform;
                explosion.transform.localPosition = frag ? Vector3.zero : Vector3.up * explosionHeight;
                explosion.transform.localScale = Vector3.one;
                explosion.transform.localRotation = Quaternion.identity;
                
                
            } else {
                Grid grid = GameManager.Instance.Grid;

                 // Frag: TurnOnTiles calls the delegate for each tile in fragTiles with a range.
                 // The scale is 1 - range * 0.9, so range 0 gives full size and range 1 gives 0.1.
                 StartCoroutine(FlamedTilesProcessor.TurnOnTiles(0, fragTiles, 0.15f, delegate(SHTileModel tile, int range) {
                 
                     GridTile gridTile = grid.GetTile(tile.Id);
                    Vector3 position = gridTile.GetWorldCenter();                   
                    GameObject explosion = Instantiate(isFrag ? explosionFragPrefab : explosionKrakPrefab) as GameObject;
                    // Explosions are parented to the missile, so they are destroyed together with
                    // it.
                    explosion.transform.parent = transform;
                    explosion.transform.position = position;                   
                    explosion.transform.localScale = Vector3.one * (1f - (range * 0.9f));
                    explosion.transform.localRotation = Quaternion.identity;

                }));
            }

            if (AudioHandler.Instance != null) {
                if (frag) {
                    AudioHandler.Instance.PlayAudio(Combat.Random.RandomFromList(fragExplosionSound), transform.position, false, settings);
                } else {
                    AudioHandler.Instance.PlayAudio(Combat.Random.RandomFromList(krakExplosionSound), transform.position, false, settings);
                }
            }    
        }
        
        // The explosions get 10 s to play before the missile and its children are removed.
        yield return new WaitForSeconds(destroyAfterSeconds);
        DestroyImmediate(gameObject);
    }
    
    public void SetTarget(Vector3 target, float duration, bool frag, List<SHTileModel> fragTiles) {
        this.target = target;
        if(!frag) {
            this.explosionHeight = 1f;
            // Krak missiles aim 1 unit up, and the explosion is placed at the same height.
            this.target.y = explosionHeight;
        }
        // Measured to the target as it was passed in, before the height change. For example, a
        // distance of 8 with a duration of 1.6 gives a speed of 5 units per second.
        float distance = (transform.position - target).magnitude;
        missileForce = distance / duration;
        this.frag = frag;
        this.fragTiles = fragTiles;
    }
}
