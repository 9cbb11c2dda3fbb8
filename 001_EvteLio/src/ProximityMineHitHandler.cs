/*
 * Shows a proximity mine unit. Init shows the frag or flame model, chosen by the unit's SHID, and
 * plays the deploy sound. Hit, when its arguments flag a detonation, spawns explosion FX over the
 * given tiles one after another and plays the matching explosion sound. Every Hit ends by hiding
 * the mine model once the unit is dead. Init must come before Hit, since both read unitManager.
 */
using EvteLio.SpaceHulk.Audio;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Core;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class ProximityMineHitHandler : MonoBehaviour, UnitHitHandler
{
    /// <summary>
    /// Keys read from the Hit arguments: the first holds a bool that triggers a detonation, the
    /// second a list of tile models.
    /// </summary>
    public static readonly string ProximityMineFrag = "ProximityMineFrak";

    public static readonly string ProximityMineTiles = "ProximityMineTiles";     

    [SerializeField]
    GameObject explosionPrefab;

    /// <summary>
    /// Proximity mine object
    /// </summary>    
    [SerializeField]
    GameObject proximityMine;

    /// <summary>
    /// Proximity mine frag object
    /// </summary>    
    [SerializeField]
    GameObject fragMine;

    /// <summary>
    /// Proximity mine flame object
    /// </summary>    
    [SerializeField]
    GameObject flameMine;

    /// <summary>
    /// Deploy sound
    /// </summary>    
    [SerializeField]
    AudioClip deploySound;

    /// <summary>
    /// Explosion sound
    /// </summary>    
    [SerializeField]
    AudioClip fireExplosionSound;

    /// <summary>
    /// Explosion sound
    /// </summary>    
    [SerializeField]
    AudioClip fragExplosionSound;

    private UnitManager unitManager;

    /// <summary>
    /// Sound settings
    /// </summary>   	
    [SerializeField]
    AudioProperties settings = new AudioProperties()
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1f
    };

    public void Init(UnitManager unitManager)
    {
        this.unitManager = unitManager;
        
        // Any SHID other than ProximityMineFrag shows the flame model.
        if (this.unitManager.Unit.SHID == UnitSHID.ProximityMineFrag)
        {
            fragMine.SetActive(true);
            flameMine.SetActive(false);
        }
        else
        {
            fragMine.SetActive(false);
            flameMine.SetActive(true);
        }
        settings.AttachAudioToObject = gameObject;
        AudioHandler.Instance.PlayAudio(deploySound, Vector3.zero, false, settings);
    }

    public void Hit(SHUnit attacker, SHWeapon weapon, Hashtable arguments)
    {
        // Defaults to false when the key is missing, so an ordinary hit only refreshes the model
        // state.
        if (arguments.Read<bool>(ProximityMineFrag, false))
        {
            var listTiles = arguments.Read<List<SHTileModel>>(ProximityMineTiles, null);
            var grid = GameManager.Instance.Grid;

            // Starts with no delay and a 0.15 s step; the callback places one explosion at each
            // tile's world centre.
            StartCoroutine(FlamedTilesProcessor.TurnOnTiles(0f, listTiles, 0.15f, (tile, range) =>
            {
                GridTile gridTile = grid.GetTile(tile.Id);
                var worldPos = gridTile.GetWorldCenter();
                var fx = InstantiateHelper.InstantiatePrefab(explosionPrefab, transform);
                fx.transform.parent = transform;
                fx.transform.position = worldPos;
                // Scale shrinks with range: range 0 gives full size 1, range 1 gives 0.1.
                fx.transform.localScale = ((Vector3.one) * (1f - (float)range * 0.9f));
                fx.transform.localRotation = Quaternion.identity;    
            }));
            settings.AttachAudioToObject = gameObject;
            if (unitManager.Unit.SHID == UnitSHID.ProximityMineFrag)
            {
                if (AudioHandler.Instance != null)
                {
                    AudioHandler.Instance.PlayAudio(fragExplosionSound, Vector3.zero, false, settings);
                }            
            }
            else
            {
                if (AudioHandler.Instance != null)
                {
                    AudioHandler.Instance.PlayAudio(fireExplosionSound, Vector3.zero, false, settings);
                }            
            }
        }
        UpdateHitState();
    }

    public void UpdateHitState()
    {
        var unit = unitManager.Unit;
        bool dead = unit.IsDead();

        // The mine model is shown while the unit lives and hidden once it is dead.
        proximityMine.SetActive(!dead);
    }
}
