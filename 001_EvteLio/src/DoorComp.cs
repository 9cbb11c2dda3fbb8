/*
 * A door scene component that holds open, jammed, destroyed and sealed flags. It shows them by
 * sampling or playing clips on doorAnimation, swapping textures, and switching the collider and
 * status objects. In game, UpdateInfo takes an SHDoor model, reapplies its state, and rebuilds the
 * world-space status icons above guiNode. In the editor, GetComponentState and SetComponentState
 * carry Open, Jammed and Destroyed for undo commands, and SetComponentState raises OnChanged so
 * that open editor panels refresh. The door is also written to three XML forms and read back from
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

using HighlightingSystem;

using EvteLio.SpaceHulk.Audio;
using EvteLio.SpaceHulk.GUI;
using EvteLio.MissionControlSystem;
using EvteLio.TXEditor;
using static EvteLio.TXEditor.Events;
using EvteLio.Helpers;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class DoorComp : SceneComponent, GarroTix.IIDObject, IEditableComponent
{
	/// <summary>
	/// Clip names used as keys into doorAnimation. Closing plays openAnim backwards rather than
	/// using a separate clip.
	/// </summary>
	private string openAnim = "DoorOpenAnim";
	private string jammedAnim = "DoorJammedAnim";
	private string destroyedAnim = "DoorDestroyAnim";

	public GameObject EditorPrefab;
	public Animation doorAnimation;
	public Transform guiNode;

	public GameObject jammedFX;
	public GameObject destroyedFX;
	public Texture destroyedDoorTexture;
	public Texture openDoorTexture;
	public Texture closedDoorTexture;

	public GameObject onOpen;
	public GameObject onClose;

	public GameObject statusObject;
	public GameObject statusOverlayObject;

	public GameObject doorCollider;

	public Transform worldTransformPointer;

	Highlighter highligher = null;

	/// <summary>
	/// While true, the Open and Destroyed setters store the flag and set the collider but skip
	/// sampling, so a clip that is playing is not overwritten. The open and close coroutines play a
	/// clip only when this is already true, and clear it after the clip's length.
	/// </summary>
	bool animating;
	public bool Animating
	{
		get
		{
			return animating;
		}

		set
		{
			animating = value;
		}
	}


	Transform doorMeshRoot;
	Texture normalDoorTexture;

	/// <summary>
	/// Looked up lazily by ID from SHModel and cached once found. NonSerialized keeps Unity from
	/// saving it with the component.
	/// </summary>
	[System.NonSerialized]
	private SHDoor _door = null;
	public SHDoor Door
	{
		get
		{
			if (_door == null) _door = SHModel.Instance.GetDoorByClientId(ID);
			return _door;
		}
	}

	/// <summary>
	/// Off-screen updates and AlwaysAnimate keep sampled and played poses applied even when the
	/// door is not visible. The onOpen and onClose objects start hidden.
	/// </summary>
	protected override void afterAwake()
	{
		EditorPrefab = null;
		AttackableBySpaceMarines = true;
		AttackableByTyranids = true;
		
		SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer smr in smrs)
		{
			smr.updateWhenOffscreen = true;
		}
		doorAnimation.playAutomatically = false;
		doorAnimation.cullingType = AnimationCullingType.AlwaysAnimate;

		DisableOnOpenClose();
	}

	// Use this for initialization
	protected override void Init ()
	{
		// Needs a child named Door_01. Its first renderer's texture is kept as normalDoorTexture,
		// which ApplyDestroy restores.
		doorMeshRoot = transform.FindChild("Door_01");
		if (doorMeshRoot == null)
		{
			Debug.LogError("Cannot find the Door_01 object in the door: " + this.name + " !");
		}

		normalDoorTexture = doorMeshRoot.GetComponentInChildren<Renderer> ().material.mainTexture;

		// A door with no ID gets a generated unique name with the "Door_" prefix before it is
		// registered.
		if (string.IsNullOrEmpty(ID))
		{
			ID = Manager.IDManager.GenerateUniqueName("Door_", true);
		}

		Manager.IDManager.RegisterObject(this);
		
		// The mission-control entity is created only outside the game, that is, in the editor.
		if (!Manager.SceneManager.IsInGame)
		{
			MissionControlEntity = new DoorEntity(ID);
			Manager.MissionControlManager.Level.AddChild(MissionControlEntity);

			if (MenuManager.Instance.Mode == EditorMode.Piece)
				transform.parent = SceneManager.Instance.SceneContainer;
		}

		SetDoorCollider(!open);
	}


	// -- Animations
	bool open;
	/// <summary>
	/// In the editor, assigning the current value returns early. In game it always reapplies the
	/// collider and, unless a clip is playing, samples openAnim at 1 for open or 0 for closed.
	/// </summary>
	public bool Open 
	{
		get
		{
			return open;
		}
		set
		{
			if (!SceneManager.Instance.IsInGame && open == value)
				return;

			open = value;

			SetDoorCollider(!open);

			if (animating)
				return;

			if (open) doorAnimation.Sample(openAnim, 1);
			else doorAnimation.Sample(openAnim, 0);
		}
	}

	/// <summary>
	/// Waits for the open or close coroutine to finish.
	/// </summary>
	public IEnumerator PlayOpenCloseCoroutine(bool open)
	{
		if (open)
			yield return StartCoroutine(PlayOpenCoroutine());
		else
			yield return StartCoroutine(PlayCloseCoroutine());
	}

	IEnumerator PlayOpenCoroutine()
	{
		// Textures, status objects and the collider change at once, even when no clip is played.
		ApplyOpenClose(true);
		if(!animating) 
			yield break;

		doorAnimation[openAnim].speed = 1.0f;
		doorAnimation.Play(openAnim, PlayMode.StopAll);
		PlayAudioOpenClose(true);

		float length = doorAnimation[openAnim].length;

		yield return new WaitForSeconds(length);

		animating = false;
	}

	IEnumerator PlayCloseCoroutine()
	{
		ApplyOpenClose(false);

		if(!animating) yield break;

		// Starting at the clip's end with speed -1 runs the opening backwards into the closed
		// pose.
		doorAnimation[openAnim].time = doorAnimation[openAnim].length;
		doorAnimation[openAnim].speed = -1.0f;
		doorAnimation.Play(openAnim, PlayMode.StopAll);
		PlayAudioOpenClose(false);
			
		float length = doorAnimation[openAnim].length;
			
		yield return new WaitForSeconds(length);

		animating = false;
	}

	void PlayAudioOpenClose(bool open)
	{
		// Sound is played only in game, as a random clip from the list with pitch between 0.9 and
		// 1.1. An empty list plays nothing.
		if (!Manager.SceneManager.IsInGame)
			return;

		List<AudioClip> sfxs = open ? EffectsManager.Instance.openDoorSfx : EffectsManager.Instance.closeDoorSfx;
		if (sfxs.Count > 0)
		{
			AudioProperties audioProperties = new AudioProperties ();
			audioProperties.MinMaxPitch = new Vector2 (0.9f, 1.1f);
			audioProperties.AttachAudioToObject = gameObject;
			AudioHandler.Instance.PlayAudio (ExtensionMethods.RandomFromList(GarroTix.NetworkedCombatSystem.Combat.Random, sfxs), Vector2.zero, false, audioProperties);
		}
	}

	void ApplyOpenClose(bool open)
	{
		// apply material changes
		if(statusObject)
		{
			statusObject.renderer.material.mainTexture = open ? openDoorTexture : closedDoorTexture;
		}

		// The activeSelf checks skip SetActive calls that would change nothing.
		if (onOpen != null && onOpen.activeSelf != open) onOpen.SetActive(open);
		if (onClose != null && onClose.activeSelf != !open) onClose.SetActive(!open);

		SetDoorCollider(!open);
	}

	void DisableOnOpenClose()
	{
		if (onOpen != null)  
			onOpen.SetActive(false);
		
		if (onClose != null) 
			onClose.SetActive(false);
	}

	/// <summary>
	/// Stops every coroutine on this behaviour and clears animating; the door keeps whatever pose
	/// the clip had reached.
	/// </summary>
	public void Interrupt()
	{
		StopAllCoroutines();
		animating = false;
	}

	// -- Jam
	bool jammed;
	/// <summary>
	/// The setter only stores the flag. Jam visuals come from UpdateJam, which UpdateDoorAnimations
	/// calls.
	/// </summary>
	public bool Jammed 
	{
		get
		{
			return jammed;
		}

		set
		{
			if (jammed == value)
				return;

			jammed = value;
		}
	}

	void UpdateJam(bool jammed)
	{
		if (jammed)
		{
			doorAnimation[jammedAnim].speed = 1.0f;
			doorAnimation[jammedAnim].wrapMode = WrapMode.Loop;
			// A random start time keeps several jammed doors from looping in step.
			doorAnimation[jammedAnim].normalizedTime = UnityEngine.Random.Range(0f, 1f);
			doorAnimation.Play (jammedAnim, PlayMode.StopAll);

			if (jammedFX) jammedFX.particleSystem.Play();
			if (statusOverlayObject) statusOverlayObject.SetActive(true);

			if (AudioHandler.Instance != null && EffectsManager.Instance != null)
			{
				// Returns if the jam sound is already playing on this door, so repeated updates
				// don't stack copies.
				if (AudioHandler.Instance.IsPlaying(EffectsManager.Instance.jammedDoorSfx, this.gameObject))
				{
					return;
				}

				AudioProperties audioProperties = new AudioProperties ();
				audioProperties.MaxDistance = 30;
				audioProperties.MinMaxDistance = new Vector2 (0, 30);
				audioProperties.AttachAudioToObject = this.gameObject;
				AudioHandler.Instance.PlayAudio (EffectsManager.Instance.jammedDoorSfx, this.transform.position, true, audioProperties);
			}
		
		}
		else
		{
			doorAnimation[jammedAnim].time = 0;
			doorAnimation.Stop(jammedAnim);

			if (jammedFX) jammedFX.particleSystem.Stop();
			if (statusOverlayObject) statusOverlayObject.SetActive(false);

			if (AudioHandler.Instance != null && EffectsManager.Instance != null)
			{
				AudioHandler.Instance.Stop(EffectsManager.Instance.jammedDoorSfx, this.gameObject);
			}
		}
	}

	// -- Destroyed
	bool destroyed;
	public bool Destroyed
	{
		get
		{
			return destroyed;
		}

		set
		{
			// Same early return in the editor as Open. Destroying turns the collider off; clearing
			// the flag here does not turn it back on.
			if (!SceneManager.Instance.IsInGame && destroyed == value)
				return;

			destroyed = value;
			if (destroyed)
			{
				SetDoorCollider(false);
			}

			if (animating)
				return;


			if (destroyed) doorAnimation.Sample(destroyedAnim, 1);
			else
			{
				// Undoing destruction resamples the destroy clip at 0 and, for a closed door, the
				// open clip at 0, to rebuild the intact closed pose.
				doorAnimation.Sample(destroyedAnim, 0);
				if (!open)
				{
					doorAnimation.Sample(openAnim, 0);
				}
			}

			ApplyDestroy(destroyed);
		}
	}

	void ApplyDestroy(bool detsroyed)
	{
		// Every renderer under Door_01 gets the destroyed or normal texture according to the
		// destroyed field. The status object gets the destroyed or closed texture, and the overlay
		// is shown while destroyed.
		Renderer[] rs = doorMeshRoot.GetComponentsInChildren<Renderer>();

		foreach(Renderer r in rs)
		{
			r.material.mainTexture = destroyed ? destroyedDoorTexture : normalDoorTexture;
		}

		if (this.statusObject != null)
			this.statusObject.renderer.material.mainTexture = destroyed ? destroyedDoorTexture : closedDoorTexture;

		if (statusOverlayObject != null)
			statusOverlayObject.SetActive(destroyed);
	}

	public void PlayDestroy()
	{
		// Sets the field directly, so the setter's sampling is skipped and the played clip decides
		// the pose.
		destroyed = true;
		doorAnimation[destroyedAnim].time = doorAnimation[destroyedAnim].length;
		doorAnimation[destroyedAnim].speed = 1.0f;
		doorAnimation.Play (destroyedAnim, PlayMode.StopAll);

		if(EffectsManager.Instance.destroyDoorSfx)
		{
			AudioHandler.Instance.PlayAudio (EffectsManager.Instance.destroyDoorSfx, transform.position);
		}

		if (destroyedFX)
		{
			GameObject fx = Instantiate(destroyedFX) as GameObject;
			fx.transform.parent = this.transform;
			// The effect is parented to the door at a fixed local offset of 2 up and -0.45 on z.
			fx.transform.localPosition = new Vector3(0.0f, 2.0f, -0.45f);
			fx.particleSystem.Play();
		}

		if (jammedFX != null)
		{
			jammedFX.particleSystem.Play();
		}

		if(destroyed)
		{
			SetDoorCollider(false);
		}

		ApplyDestroy(true);


	}

	// -- Sealed
	bool doorSealed;
	/// <summary>
	/// Plain stored flags with no visuals here. They are written to XML and read back with a
	/// default of false.
	/// </summary>
	public bool Sealed
	{
		get { return this.doorSealed; }
		set { this.doorSealed = value; }
	}

	bool sealingAllowed;
	public bool SealingAllowed
	{
		get { return this.sealingAllowed; }
		set { this.sealingAllowed = value; }
	}


	// -- Highlight --------------

	public void SetHighlight()
	{
		// A 0.25 _HighlightInt override on every child renderer. ResetHighlight applies an empty
		// block, which removes the overrides.
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		mpb.AddFloat("_HighlightInt", 0.25f);

		if (transform != null)
		{
			Renderer[] rs = this.transform.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in rs)
			{
				r.SetPropertyBlock(mpb);
			}
		}
	}

	public void ResetHighlight()
	{
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		mpb.Clear();

		if (transform != null)
		{
			Renderer[] rs = this.transform.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in rs)
			{
				r.SetPropertyBlock(mpb);
			}
		}
	}

	// -- Collider --
	void SetDoorCollider(bool turnOn)
	{
		// The collider is active only while the door blocks, that is, when it is closed and not
		// destroyed. A missing collider is ignored.
		if (doorCollider != null && doorCollider.activeSelf != turnOn)
		{
			doorCollider.SetActive(turnOn);
		}
	}


	// ----------------- Scan
	void UpdateDoorAnimations(SHDoor door)
	{
		// Destroyed is applied first, and Open only for an intact door. Jam effects run only for a
		// door that is jammed, not crashed, not open and not sealed; a jammed and sealed door gets
		// no jam animation.
		Destroyed = door.Crashed;
		if (!Destroyed)
			Open = door.Opened;
		UpdateJam(door.Jammed && !door.Crashed && !door.Opened && !door.Sealed);
	}

	/// <summary>
	/// Order matters: state first, then old icons cleared, then discovery visuals, new icons, and
	/// finally centering. Both exits call RearangeStatusIcons.
	/// </summary>
	public void UpdateInfo(SHDoor door)
	{
		UpdateDoorAnimations(door);
		ClearStatusIcons();
		// Undiscovered doors hide the onOpen and onClose objects. Discovered ones reapply the open
		// state and, if destroyed, the destroyed textures and the disabled collider.
		if(!door.Discovered )
		{
			DisableOnOpenClose();
		}
		else
		{
			ApplyOpenClose(open);
			if (destroyed) { SetDoorCollider(false); ApplyDestroy(true); }
		}

		if(!door.Opened && !door.Crashed && door.IsSustainedByCurrentUnit())
			AddStatusIcon("TargetReticleSustainedFireIcon");

		if(door.Jammed && !door.Crashed)
			AddStatusIcon("JammedIndicator", GameConstants.IconColor);

		if(door.Sealed)
			AddStatusIcon("JammedIndicator", GameConstants.IconColor);

		SHUnit activeUnit = SHTurnController.Instance.GetCurrentUnit();
		// The move-and-fire reticle is checked only when the current unit belongs to Faction1.
		if(activeUnit==null || activeUnit.Faction != UnitFaction.Faction1)
		{
			RearangeStatusIcons();
			return;
		}

		SHUnit moveAndShootUnit;
		SHDoor doorFiredAtFreely;
		activeUnit.GetCurrentFreeShotTarget(out moveAndShootUnit, out doorFiredAtFreely);

		if(door==doorFiredAtFreely)
		{
			AddStatusIcon("TargetReticleMoveAndFireIcon");
		}

		RearangeStatusIcons();
	}

	private void ClearStatusIcons()
	{
		foreach (GUIFromWorldspace gui in guiItems)
		{
			// Null entries are skipped, because icons may already have been destroyed elsewhere.
			if (gui == null)
				continue;

			gui.Remove();
		}
		
		guiItems.Clear();
	}
	
	/// <summary>
	/// The icons this door created under guiNode, replaced on each UpdateInfo.
	/// </summary>
	private List<GUIFromWorldspace> guiItems = new List<GUIFromWorldspace>();
	private GUIFromWorldspace AddStatusIcon(string iconName)
	{
		return AddStatusIcon(iconName, Color.white);
	}

	private GUIFromWorldspace AddStatusIcon(string iconName, Color color)
	{
		GUIFromWorldspace gui = GUIFromWorldspace.InstatiateSelf(guiNode);
		gui.Sprite =  iconName;
		// A bottom-left pivot lets RearangeStatusIcons place icons by their left edge.
		gui.sprite.pivot = UIWidget.Pivot.BottomLeft;
		gui.sprite.color = color;
		guiItems.Add(gui);
		
		return gui;
	}
	
	private void RearangeStatusIcons()
	{
		// The row is centred with a 2-unit gap between icons. For widths 20 and 30 the total is 22
		// + 32 - 2 = 52, so offsets are -26 and -4. An empty list leaves width at -2 and places
		// nothing.
		float width = 0;
		float gap = 2;
		
		foreach (GUIFromWorldspace gui in guiItems)
		{
			width += gui.sprite.width + gap;
		}
		width -= gap; // Remove the gap for the last GUI
		
		Vector3 offset = new Vector3(-width * 0.5f, 0, 0);
		
		foreach (GUIFromWorldspace gui in guiItems)
		{
			gui.Offset = offset;
			offset.x += gui.sprite.width + gap;
		}
	}
	// -------------- end over ride icon

	[UnityEngine.SerializeField]
	bool attackableByTyranids = true;
	public bool AttackableByTyranids
	{
		get { return this.attackableByTyranids; }
		set { this.attackableByTyranids = value; }
	}
	
	[UnityEngine.SerializeField]
	bool attackableBySpaceMarines = true;
	public bool AttackableBySpaceMarines
	{
		get { return this.attackableBySpaceMarines; }
		set { this.attackableBySpaceMarines = value; }
	}

	// XML;

	public override XmlNode ToXml(XmlDocument doc)
	{
		// Appends the door's attributes to the base node. The bools are written as "True" or
		// "False", which bool.Parse in FromXml reads back.
		XmlNode xnComp = base.ToXml(doc);

		xnComp.Attributes.Append(doc.CreateAttribute("open")).Value = this.Open.ToString ();
		xnComp.Attributes.Append(doc.CreateAttribute("jammed")).Value = this.Jammed.ToString ();
		xnComp.Attributes.Append(doc.CreateAttribute("destroyed")).Value = this.Destroyed.ToString ();
		xnComp.SetAttribute("sealed", Sealed.ToString ());
		xnComp.SetAttribute("sealingAllowed", SealingAllowed.ToString());
		xnComp.Attributes.Append(doc.CreateAttribute("attackBySM")).Value = this.AttackableBySpaceMarines.ToString();
		xnComp.Attributes.Append(doc.CreateAttribute("attackByTyranid")).Value = this.AttackableByTyranids.ToString();
		xnComp.SetAttribute("attackBySM", AttackableBySpaceMarines.ToString());
		xnComp.SetAttribute("attackByTyranid", AttackableByTyranids.ToString());
		xnComp.SetAttribute("direction", GetDirection());

		return xnComp;
	}

	// METADATA;

	public override XmlNode ToMetaXml(XmlNode node)
	{
		XmlNode xnComp = base.ToMetaXml(node);
		// Metadata form, tagged with a fixed Type and the scene manager's TempLayer.
		xnComp.Attributes.Append(node.OwnerDocument.CreateAttribute("Type")).Value = "LODoorMetadata";
		xnComp.Attributes.Append(node.OwnerDocument.CreateAttribute("Layer")).Value = SceneManager.Instance.TempLayer;
		xnComp.Attributes.Append(node.OwnerDocument.CreateAttribute("open")).Value = this.Open.ToString();
		xnComp.Attributes.Append(node.OwnerDocument.CreateAttribute("jammed")).Value = this.Jammed.ToString();
		xnComp.Attributes.Append(node.OwnerDocument.CreateAttribute("destroyed")).Value = this.Destroyed.ToString();
		xnComp.SetAttribute("sealed", Sealed.ToString());
		xnComp.SetAttribute("sealingAllowed", SealingAllowed.ToString());
		xnComp.Attributes.Append(node.OwnerDocument.CreateAttribute("direction")).Value = GetDirection();
		xnComp.SetAttribute("attackBySM", AttackableBySpaceMarines.ToString());
		xnComp.SetAttribute("attackByTyranid", AttackableByTyranids.ToString());

		return xnComp;
	}

	// MODEL;
	public override XmlNode ToModelXml(XmlDocument doc)
	{
		// The model form is a standalone "object" element built without the base serializer,
		// carrying the ID, type and door flags.
		XmlNode xnDoor = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
		xnDoor.SetAttribute("ID", ID);
		xnDoor.SetAttribute("type", "Door");
		xnDoor.SetAttribute("open", Open.ToString());
		xnDoor.SetAttribute("jammed", Jammed.ToString());
		xnDoor.SetAttribute("destroyed", Destroyed.ToString());
		xnDoor.SetAttribute("sealed", Sealed.ToString ());
		xnDoor.SetAttribute("sealingAllowed", SealingAllowed.ToString());
		xnDoor.SetAttribute("direction", GetDirection());
		xnDoor.SetAttribute("attackBySM", AttackableBySpaceMarines.ToString());
		xnDoor.SetAttribute("attackByTyranid", AttackableByTyranids.ToString());

		return xnDoor;
	}

	public override void FromXml(XmlNode data)
	{
		base.FromXml(data);

		// open, jammed and destroyed must be present. Open is set before Destroyed, so the
		// destroyed setter resamples the right closed pose.
		Open = bool.Parse (data.Attributes ["open"].Value);
		Jammed = bool.Parse (data.Attributes ["jammed"].Value);
		Destroyed = bool.Parse (data.Attributes ["destroyed"].Value);
		AttackableBySpaceMarines = data.GetAttribute<bool>("attackBySM", true);
		AttackableByTyranids = data.GetAttribute<bool>("attackByTyranid", true);
		Sealed = data.GetAttribute<bool>("sealed", false);
		SealingAllowed = data.GetAttribute<bool>("sealingAllowed", false);
	}

	public override Dictionary<string, object> GetComponentState()
	{
		Dictionary<string, object> state = base.GetComponentState();
		// These keys are the ones SetComponentState reads back.
		state.Add("Open", Open);
		state.Add("Jammed", Jammed);
		state.Add("Destroyed", Destroyed);
		return state;
	}

	public override void SetComponentState(Dictionary<string, object> state, bool includeLinked)
	{
		base.SetComponentState(state, includeLinked);

		// With includeLinked set and links present, the state goes to each linked component with
		// includeLinked false, and only the base state is applied here. Otherwise the flags are
		// applied here and OnChanged fires, which makes subscribed editors rebuild.
		if (includeLinked && Linked != null)
		{
			foreach (IEditableComponent link in Linked)
			{
				link.SetComponentState(state, false);
			}
		}
		else
		{
			Open = (bool) state["Open"];
			Jammed = (bool) state["Jammed"];
			Destroyed = (bool) state["Destroyed"];
			OnChanged();
		}
	}

	public GameObject GetEditorPrefab()
	{
		return EditorPrefab;
	}

	public override Vector3 GetWorldPosition ()
	{
		// Uses worldTransformPointer's position when it is set, and the base position otherwise.
		if(worldTransformPointer == null)
			return base.GetWorldPosition ();
		return worldTransformPointer.position;
	}

	#region IEditableComponent implementation

	/// <summary>
	/// The explicit interface members forward to the inherited LinkTo, Unlink, OnChanged and
	/// Linked.
	/// </summary>
	void IEditableComponent.LinkTo(IEditableComponent source)
	{
		LinkTo(source);
	}

	void IEditableComponent.Unlink()
	{
		Unlink();
	}

	NoParams IEditableComponent.OnChanged
	{
		get { return OnChanged; }
		set { OnChanged = value; }
	}

	System.Collections.Generic.List<IEditableComponent> IEditableComponent.Linked {
		get {
			return Linked;
		}
		set {
			Linked = value;
		}
	}


	#endregion
}
