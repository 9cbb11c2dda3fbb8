/*
 * Plays a genestealer unit's reaction to being hit: effects, sounds, body swaps and timed
 * explosions. Hit reads flags from the argument table, then the weapon's range and id, and picks
 * one reaction. It either calls a burn or blood method at once or starts a coroutine timed to the
 * chosen animation variant. Most coroutines end by hiding normalBody and spawning a
 * self-destroying explosion prefab. SpawnFloorBloodPool is the shared step that drops floor blood.
 * Init must run before Hit, since every reaction reads the stored unitManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

public class GenestealerHitHandler : MonoBehaviour, UnitHitHandler
{

	/// <summary>
	/// Keys read from the Hit arguments table; a missing key reads as false, so only flags that are
	/// present and true select these reactions.
	/// </summary>
	public static readonly string HeadExplodes = "HeadExplodes";
	public static readonly string FlameAttack = "FlameAttack";
	public static readonly string AcidAttack = "AcidAttack";
	public static readonly string ExplosionAttack = "ExplosionAttack";

    public GameObject normalBody;
    public GameObject noUpperBody;
    public GameObject genestealerBloodImpactFXPrefab;
    public GameObject genestealerHeadExplodeFXPrefab;
    public GameObject explosionPrefab;
    public GameObject fullExplosionPrefab;
    public GameObject powerHitImpactPrefab;
	public List<AudioClip> gsRangedDeathSounds;
	public List<AudioClip> gsFlamerDeathSounds;
	public List<AudioClip> gsMeleeDeathSounds;

    /// <summary>
    /// Stored by Init; every effect position, animator call and blood spawn goes through it.
    /// </summary>
    private UnitManager unitManager;

    /// <summary>
    /// Splashes blood, plays a sound and starts a blood pool at once, then spawns the head-burst
    /// effect 1.3 s later and removes it after 2.5 s.
    /// </summary>
    private IEnumerator HeadExplosion()
    {
        BloodImpact();

        yield return new WaitForSeconds(1.3f);

        GameObject fx = Instantiate(genestealerHeadExplodeFXPrefab) as GameObject;
        fx.transform.position = unitManager.transform.position;
        Destroy(fx, 2.5f);
    }

	private IEnumerator AcidMawExplosion()
	{
		// Animation is switched off and stopped before the body is hidden, so the explosion
		// replaces a frozen pose rather than a still-playing clip.
		unitManager.Animator.Animate = false;
        
		unitManager.OnDeathAnimation();

		unitManager.Animator.Stop();

		if (normalBody.activeSelf)
		{
			normalBody.SetActive(false);
		}

		StartCoroutine(SpawnFloorBloodPool());

		GameObject explosionObject = Instantiate(fullExplosionPrefab) as GameObject;
		explosionObject.transform.position = unitManager.transform.position + Vector3.up * 1;
		Destroy(explosionObject, 1.5f);

		// Tile state objects are refreshed after the body is hidden and the explosion spawned.
		GameManager.Instance.UpdateTileStateObjects();

		yield break;
	}

	private IEnumerator AssaultCannonExplosion()
	{
        // A Broodlord always gets the full explosion; any other unit gets it only when
        // Combat.Random.NextDouble() returns more than 0.5.
        bool fullExplosion = unitManager.Unit.SHID == UnitSHID.Broodlord || Combat.Random.NextDouble() > 0.5;

        AnimationActions action = AnimationActions.DeathBySB;

        unitManager.Animator.CrossFade(action, 0, 0.2f, 1f);

        // The variant is read after CrossFade, so it is the one chosen for this death animation;
        // the lower-body model later plays the clip with the same variant.
        int variant = unitManager.Animator.ChoosenVariant;

        unitManager.Animator.Animate = false;

        yield return new WaitForSeconds(0.5f);

        unitManager.Animator.Stop();

        normalBody.SetActive(false);

        StartCoroutine(SpawnFloorBloodPool());

        // On a partial explosion, the lower-body model replaces the hidden full body and plays the
        // matching DeathBySB clip, so the legs carry on the same death motion.
        if (!fullExplosion)
        {
            noUpperBody.AddComponent<UnitCombatSFXController>().UnitType = "Genestealer";
            noUpperBody.SetActive(true);
            AnimationDescriptor descriptor = AnimationsTable.Instance.GetDescriptor(action, unitManager.Unit);
            string animName = descriptor.GetName(variant);
            noUpperBody.animation.Play(animName);
        }

		// The full explosion prefab is used when the whole body goes, and the smaller one when the
		// lower body stays.
		GameObject explosionObject = Instantiate(fullExplosion ? fullExplosionPrefab : explosionPrefab) as GameObject;
		explosionObject.transform.position = unitManager.transform.position + Vector3.up * 1;
		Destroy(explosionObject, 1.5f);
	}

    private void BloodImpact()
    {
        GameObject fx = Instantiate(genestealerBloodImpactFXPrefab) as GameObject;
        fx.transform.position = unitManager.transform.position;
        Destroy(fx, 3.0f);

        PlayHitSound();

        StartCoroutine(SpawnFloorBloodPool());
    }

    private void BurnImpact()
    {
        unitManager.ActivateFlameBurn();
        PlayBurnSound();
    }

    private void AcidBurnImpact()
    {
        unitManager.ActivateAcidBurn();
        PlayBurnSound();
    }

    /// <summary>
    /// Drops three floor blood effects at one position, 0.15 s and then 0.2 s apart, so about 0.35
    /// s in total. The position is read once, so later drops do not follow a moving transform.
    /// </summary>
    private IEnumerator SpawnFloorBloodPool()
    {
        Vector3 bloodPosition = unitManager.bloodTransform.position;

        EffectsManager.Instance.FloorBloodEffect(unitManager.Unit, bloodPosition, 1);

        yield return new WaitForSeconds(0.15f);

        EffectsManager.Instance.FloorBloodEffect(unitManager.Unit, bloodPosition, 1);

        yield return new WaitForSeconds(0.2f);

        EffectsManager.Instance.FloorBloodEffect(unitManager.Unit, bloodPosition, 1);
    }

    /// <summary>
    /// With apothecary true, the power-hit prefab is skipped, but the melee sound and blood pool
    /// still play.
    /// </summary>
    private void PowerMeleeImpact(bool apothecary = false)
    {
        if (!apothecary)
        {
            GameObject fx = Instantiate(powerHitImpactPrefab) as GameObject;
            fx.transform.position = unitManager.transform.position;
            Destroy(fx, 4.0f);
        }

		PlayMeleeHitSound();

		StartCoroutine(SpawnFloorBloodPool ());
    }

    /// <summary>
    /// Crossfades to Idle and turns off animation before the delayed explosion, so the body holds
    /// still until it is hidden.
    /// </summary>
    private void THImpact(int variant)
    {
        unitManager.Animator.CrossFade(AnimationActions.Idle, 0, 0.4f, 1f);
        unitManager.Animator.Animate = false;

        StartCoroutine(THImpactCoroutine(variant));
    }

    private IEnumerator THImpactCoroutine(int variant)
    {        
        // Variants 0 and 1 wait 0.8 s and any other variant waits 1.767 s; then the body is hidden
        // and the full explosion spawns 1 unit above the unit.
        if (variant == 1 || variant == 0)
        {
            yield return new WaitForSeconds(0.8f);    
        }
        else
        {
            yield return new WaitForSeconds(1.767f);
        }
        
        normalBody.SetActive(false);

        StartCoroutine(SpawnFloorBloodPool());		

		GameObject explosionObject = Instantiate(fullExplosionPrefab) as GameObject;
		explosionObject.transform.position = unitManager.transform.position + Vector3.up * 1;
		Destroy(explosionObject, 1.5f);

		yield break;
    }

    private void LCImpact(int variant)
    {
        StartCoroutine(LCImpactCoroutine(variant));
    }

    private IEnumerator LCImpactCoroutine(int variant)
    {        
        // Variants 0 and 1 only add a blood pool after 0.9 s. Other variants wait 2.1 s and also
        // explode the body through DeadGenestealerExplodeFX.
        if (variant == 1 || variant == 0)
        {      
            yield return new WaitForSeconds(0.9f);

            StartCoroutine(SpawnFloorBloodPool());            
        }
        else
        {
            yield return new WaitForSeconds(2.1f);
           
            StartCoroutine(SpawnFloorBloodPool());

			DeadGenestealerExplodeFX explodeFX = gameObject.GetComponent<DeadGenestealerExplodeFX>();
			// Without a DeadGenestealerExplodeFX component, the body stays visible and only the
			// blood pool appears.
			if(explodeFX != null)
			{
				explodeFX.ExplodeBeforeDeath();
				normalBody.SetActive(false);

                if (noUpperBody != null)
                {
                    noUpperBody.SetActive(false);
                }
			}
        }
    }

    /// <summary>
    /// Starts the DeathByPF animation and the death callback first; the variant it chooses then
    /// sets the coroutine's extra effects.
    /// </summary>
    private void Fisting(bool apothecary)
    {
        AnimationActions action = AnimationActions.DeathByPF;

        unitManager.Animator.CrossFade(action, 0, 0.4f, 1f);
        unitManager.Animator.Animate = false;

        unitManager.OnDeathAnimation();

        int variant = unitManager.Animator.ChoosenVariant;

        StartCoroutine(FistingCoroutine(variant, apothecary));
    }

    private IEnumerator FistingCoroutine(int variant, bool apothecary)
    {
        // Both branches wait 0.5 s and play the melee impact. Variants other than 0 and 1 also add
        // a blood splash and the head-burst effect.
        if (variant == 1 || variant == 0)
        {
            yield return new WaitForSeconds(0.5f);
            PowerMeleeImpact(apothecary);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);

            PowerMeleeImpact(apothecary);

            GameObject fx = Instantiate(genestealerBloodImpactFXPrefab) as GameObject;
            fx.transform.position = unitManager.transform.position;
            Destroy(fx, 3.0f);

            GameObject obj = Instantiate(genestealerHeadExplodeFXPrefab) as GameObject;
            obj.transform.position = unitManager.transform.position;
            Destroy(obj, 2.5f);
        }
    }

    private void PSImpact(int variant)
    {        
        StartCoroutine(PSImpactCoroutine(variant));
    }

    private IEnumerator PSImpactCoroutine(int variant)
    {
        // The branches differ only in delay, 0.6 s against 0.667 s. Both play the full melee
        // impact, since apothecary defaults to false, and a 1 s blood splash.
        if (variant == 1 || variant == 0)
        {
            yield return new WaitForSeconds(0.6f);
            PowerMeleeImpact();

            GameObject fx = Instantiate(genestealerBloodImpactFXPrefab) as GameObject;
            fx.transform.position = unitManager.transform.position;
            Destroy(fx, 1.0f);
        }
        else
        {
            yield return new WaitForSeconds(0.667f);
            PowerMeleeImpact();
            GameObject fx = Instantiate(genestealerBloodImpactFXPrefab) as GameObject;
            fx.transform.position = unitManager.transform.position;
            Destroy(fx, 1.0f);
        }        
    }

    private void FAImpact(int variant)
    {
        unitManager.Animator.CrossFade(AnimationActions.Idle, 0, 0.4f, 1f);
        unitManager.Animator.Animate = false;

        StartCoroutine(FAImpactCoroutine(variant));
    }

    private IEnumerator FAImpactCoroutine(int variant)
    {
        // Variants 0 and 1 wait 0.867 s and others 1.4 s; the body is then hidden and the full
        // explosion spawns, as in the thunder hammer path.
        if (variant == 1 || variant == 0)
        {
            yield return new WaitForSeconds(0.867f);
        }
        else
        {
            yield return new WaitForSeconds(1.4f);
        }
        
        normalBody.SetActive(false);

        StartCoroutine(SpawnFloorBloodPool());		

		GameObject explosionObject = Instantiate(fullExplosionPrefab) as GameObject;
		explosionObject.transform.position = unitManager.transform.position + Vector3.up * 1;
		Destroy(explosionObject, 1.5f);
		yield break;
    }

	/// <summary>
	/// A sound plays only when its list has entries; RandomFromList picks one clip and plays it at
	/// the unit's transform. The same pattern holds for the melee and burn lists.
	/// </summary>
	private void PlayHitSound()
    {
	    if (gsRangedDeathSounds.Count > 0)
	    {
		    AudioHandler.Instance.PlayAudio(Combat.Random.RandomFromList(gsRangedDeathSounds), unitManager.transform);
	    }
    }

	private void PlayMeleeHitSound()
	{
		if (gsMeleeDeathSounds.Count > 0)
		{
			AudioHandler.Instance.PlayAudio(Combat.Random.RandomFromList(gsMeleeDeathSounds), unitManager.transform);
		}
	}

    private void PlayBurnSound()
    {
        if (gsFlamerDeathSounds.Count > 0)
        {
            AudioHandler.Instance.PlayAudio(Combat.Random.RandomFromList(gsFlamerDeathSounds), unitManager.transform);
        }
    }

	#region UnitHitHandler implementation

	public void Init (UnitManager unitManager)
	{
		this.unitManager = unitManager;
	}

	/// <summary>
	/// Branches are checked in order and only the first match runs. A dead acid maw comes first,
	/// then explosion, flame and acid flags, then no weapon, then ranged weapons, then melee weapon
	/// ids.
	/// </summary>
	public void Hit(SHUnit attacker, SHWeapon weapon, Hashtable arguments)
	{
        if (unitManager.Unit.ClassID == UnitClassID.GenestealerAcidMaw && unitManager.Unit.IsDead())
        {
            StartCoroutine(AcidMawExplosion());

            // The acid maw attack is reported finished only when a weapon caused the hit;
            // flag-driven hits skip it.
            if (weapon != null)
            {
                AttackEventView.AttackAcidMawFinished();
            }
        }
        else
        if (arguments.Read(ExplosionAttack, false))
		{
			StartCoroutine(AcidMawExplosion());
		}
		else if (arguments.Read(FlameAttack, false))
		{
            BurnImpact();
			return;
		}
		else if (arguments.Read(AcidAttack, false))
		{
            AcidBurnImpact();
			return;
		}
        else
        if (weapon == null)
        {
            // Without a weapon and without any flag, there is no reaction.
            return;
        }
		else if (weapon.Range > 1)
        {
            if (weapon.Id == WeaponKitID.AssaultCannon.ToString() ||
                weapon.Id == WeaponKitID.AssaultCannonMod1.ToString() ||
                weapon.Id == WeaponKitID.AssaultCannonMod2.ToString() ||
                weapon.Id == WeaponKitID.PlasmaCannon.ToString())
            {
                StartCoroutine(AssaultCannonExplosion());
            }
            else if (arguments.Read(HeadExplodes, false))
            {
                StartCoroutine(HeadExplosion());
            }
            else
            {
                BloodImpact();
            }
        }
        else
        if (weapon.Id == WeaponKitID.ThunderHammer.ToString() ||
			weapon.Id == WeaponKitID.ThunderHammerMod1.ToString() ||
			weapon.Id == WeaponKitID.ThunderHammerMod2.ToString() ||
			weapon.Id == WeaponKitID.FrostAxe.ToString() ||
			weapon.Id == WeaponKitID.FrostAxeMod1.ToString() ||
			weapon.Id == WeaponKitID.FrostAxeMod2.ToString())
        {
            // Melee reactions take their animation variant from the "variant" argument, 0 when
            // missing, which selects the short timing branch.
            THImpact(arguments.Read("variant", 0));
        }
        else
        if (weapon.Id == WeaponKitID.ForceAxe.ToString() ||
            weapon.Id == WeaponKitID.ForceAxeMod1.ToString() ||
            weapon.Id == WeaponKitID.ForceAxeMod2.ToString() ||
            weapon.Id == WeaponKitID.ForceSword.ToString() ||
            weapon.Id == WeaponKitID.ForceSwordMod1.ToString() ||
            weapon.Id == WeaponKitID.ForceSwordMod2.ToString())
        {
            FAImpact(arguments.Read("variant", 0));
        }
        else
        if (weapon.Id == WeaponKitID.LightningClaws.ToString() ||
            weapon.Id == WeaponKitID.LightningClawsMod1.ToString() ||
            weapon.Id == WeaponKitID.LightningClawsMod2.ToString() ||
            weapon.Id == WeaponKitID.WolfClaws.ToString() ||
            weapon.Id == WeaponKitID.WolfClawsMod1.ToString() ||
			weapon.Id == WeaponKitID.WolfClawsMod2.ToString())
        {
            LCImpact(arguments.Read("variant", 0));
        }
        else
        if (weapon.Id == WeaponKitID.PowerFist.ToString() ||
			weapon.Id == WeaponKitID.ChainFist.ToString() ||
			weapon.Id == WeaponKitID.WolfClaw.ToString())
        {
            // Power fist, chain fist and wolf claw share the punch reaction with the power-hit
            // effect.
            Fisting(false);
        }
		else
		if (weapon.Id == WeaponKitID.Narthecium.ToString())
		{
			// Narthecium uses the same reaction but passes apothecary true, which skips the
			// power-hit prefab.
			Fisting(true);
		}
        else
        if (weapon.Id == WeaponKitID.PowerSword.ToString() ||
            weapon.Id == WeaponKitID.PowerSwordMod1.ToString() ||
            weapon.Id == WeaponKitID.PowerSwordMod2.ToString() ||
            weapon.Id == WeaponKitID.FrostSword.ToString() ||
            weapon.Id == WeaponKitID.FrostSwordMod1.ToString() ||
            weapon.Id == WeaponKitID.FrostSwordMod2.ToString()  )
        {
            PSImpact(arguments.Read("variant", 0));
        }
        else
        if (weapon.Id == WeaponKitID.FrostAxe.ToString() ||
            weapon.Id == WeaponKitID.FrostAxeMod1.ToString() ||
            weapon.Id == WeaponKitID.FrostAxeMod2.ToString()  )
        {
            PSImpact(2);
        }
    }

	public void UpdateHitState ()
	{
		
	}

	#endregion

    private void Awake()
    {
    }
	// Use this for initialization
	void Start () 
	{
        // Hides the lower-body model at start, so only the full body shows until an assault cannon
        // hit turns it on.
        if (noUpperBody != null)
        {
            noUpperBody.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

    void LateUpdate()
    {
    }
}
