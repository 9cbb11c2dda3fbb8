using System;
using System.Collections;
using System.Collections.Generic;
using EvteLio.SpaceHulk.Audio;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class PowerFieldGeneratorHitHandler : MonoBehaviour, UnitHitHandler {

	// __public:
	
	/// <summary>
    /// First Vortex gun object.
    /// </summary>	
	public GameObject servo1;
	
	/// <summary>
    /// Second Vortex gun object.
    /// </summary>	
	public GameObject servo2;
	
	/// <summary>
    /// Indicator of this unit's hit.
    /// </summary>	
	public Transform woundsIndicatorPosition;
	
	/// <summary>
    /// Explosion VFX prefab used when Power Field Generator is still alive but in critical condition.
    /// </summary>	
	public GameObject skullExplosionVfxPrefab;
	
	/// <summary>
    /// Explosion VFX prefab used when Power Field Generator is destroyed (player loses).
    /// </summary>	
	public GameObject shieldExplosionVfxPrefab;

    /// <summary>
    /// Power Field Generator deploy sound
    /// </summary>    
    [SerializeField]
    AudioClip deploySfx;

    /// <summary>
    /// Power Field Generator sound settings used for all sfx of this object
    /// </summary>    
    [SerializeField]
    AudioProperties deploySetting = new AudioProperties() {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1f
    };

    /// <summary>
    /// Power Field Generator skull sound
    /// </summary>    
    [SerializeField]
    AudioClip skullExplosionSfx;

    /// <summary>
    /// Power Field Generator skull sound settings
    /// </summary>    
    [SerializeField]
    AudioProperties skullSetting = new AudioProperties() {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1f
    };

    /// <summary>
    /// Power Field Generator explosion sound
    /// </summary>    
    [SerializeField]
    AudioClip explosionSfx;

    /// <summary>
    /// Power Field Generator explosion sound settings
    /// </summary>    
    [SerializeField]
    AudioProperties explodeSetting = new AudioProperties() {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1f
    };
	
	// __private:
	
	private UnitManager unitManager;	
	
	private GUIFromWorldspace icon;	
	
	public void Init(UnitManager unitManager) {
		this.unitManager = unitManager;	

		icon = GUIFromWorldspace.InstatiateSelf(woundsIndicatorPosition);
		icon.Sprite = "EnergyIcon";
        icon.sprite.pivot = UIWidget.Pivot.Bottom;

        icon.sprite.type = UIBasicSprite.Type.Filled;
        icon.sprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
		icon.sprite.fillAmount = 1;
		
		icon.sprite.width = 50;
        icon.sprite.height = 25;
        icon.sprite.color = new Color(0f, 0.6901961f, 0f);        

        // A second sprite on the same object, using the same atlas and size, shows the empty-bar
        // image for the filled bar.
        UISprite empty = icon.sprite.gameObject.AddComponent<UISprite>();
        empty.pivot = UIWidget.Pivot.Bottom;

        empty.atlas = icon.sprite.atlas;
        empty.spriteName = "EnergyEmptyIcon";
        empty.color = new Color(41 / 255f, 71 / 255f, 40 / 255f);
        empty.width = 50;
        empty.height = 25;
	}

    void Awake() {
        deploySetting.AttachAudioToObject = gameObject;
        explodeSetting.AttachAudioToObject = gameObject;
        skullSetting.AttachAudioToObject = gameObject;
        // The deploy sound plays once when the component wakes, after the audio settings are tied
        // to this object.
        AudioHandler.Instance.PlayAudio(deploySfx, Vector3.zero, false, deploySetting); 
    }	
	
	public void Hit(SHUnit attacker, SHWeapon weapon, Hashtable arguments) {			
		UpdateHitState();
	}			
	
	public void UpdateHitState() {		
		var unit = unitManager.Unit;
	
		// Any life above 1 shows the full state; the only partly damaged state is life 1.
		if (unit.Life > 1) {            
			servo1.SetActive(true);			
			servo2.SetActive(true);
			icon.sprite.fillAmount = 1;
		} else if (unit.Life == 1) {            
            AudioHandler.Instance.PlayAudio(skullExplosionSfx, Vector3.zero, false, skullSetting); 
            // This effect is placed at the first servo, which is the one hidden in this state.
            GameObject fx = Instantiate(skullExplosionVfxPrefab, servo1.transform.position, servo1.transform.rotation) as GameObject;
			fx.transform.parent = transform;						
			servo1.SetActive(false);			
			servo2.SetActive(true);
			// With one servo lost, the bar shows half full; 1 is full and 0.5 is half.
			icon.sprite.fillAmount = .5f;
		} else if (unit.Life == 0) {            						
            AudioHandler.Instance.PlayAudio(explosionSfx, Vector3.zero, false, explodeSetting);
            GameObject fx = Instantiate(shieldExplosionVfxPrefab, transform.position, transform.rotation) as GameObject;
			fx.transform.parent = transform;				
			servo1.SetActive(false);			            
			servo2.SetActive(false);
            // Once the icon is removed it is set to null, so a later update with life above 0
            // would throw here.
            icon.Remove();
            icon = null;
		}
	}
}
