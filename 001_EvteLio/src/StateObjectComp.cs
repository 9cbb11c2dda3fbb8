// TXE:IGNORE
using System;
using System.Collections;
using UnityEngine;
using System.Xml;
using GarroTix;
using GarroTix.NetworkedCombatSystem;
using GarroTix.Core;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;

public class StateObjectComp : SceneComponent, IIDObject
{
    /// <summary>
    /// Empty until FromXml reads it or EnsureCurrentState falls back to the config's first state.
    /// </summary>
    private string currentState = string.Empty;
	/// <summary>
	/// With the default, Init asks the ID manager for a unique name built from "Bridge_".
	/// </summary>
	public string namePrefix = "Bridge";
    /// <summary>
    /// Read by FromXml and written by ToMetaXml, with NW as the default both ways.
    /// </summary>
    private UnitDirections8 direction = UnitDirections8.NW;

    [NonSerialized]
    private StateObjectModel _stateObject;

    public override XmlNode ToXml(XmlDocument doc)
    {
        // Runs before writing, so a state missing from the scene data is taken from the component
        // config.
        this.EnsureCurrentState();

        XmlNode result = base.ToXml(doc);
        result.SetAttribute("currentState", this.currentState);
        result.SetAttribute("tileId", this.GetPivotTileId());
        return result;
    }

    public override XmlNode ToModelXml(XmlDocument doc)
    {
        EnsureCurrentState();

        XmlNode node = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);

        node.SetAttribute("ID", this.ID);
        // The type is always "Bridge", whatever namePrefix holds.
        node.SetAttribute("type", "Bridge");
        node.SetAttribute("currentState", this.currentState);
        node.SetAttribute("tileId", GetPivotTileId());

        return node;
    }

    public override XmlNode ToMetaXml(XmlNode node)
    {
        // Outside Piece editor mode, no meta is produced. In that mode, the meta is the model
        // element plus config and direction, not the base Meta element.
        if(MenuManager.Instance.Mode != EditorMode.Piece)
        {
            return null;
        }

        XmlNode result = ToModelXml(node.OwnerDocument);
        result.SetAttribute("config", config);
        result.SetAttribute("direction", direction);
        return result;
    }

    public override void FromXml(XmlNode data)
    {
        base.FromXml(data);

        // A missing currentState gives empty, which EnsureCurrentState fills on the next save.
        this.currentState = data.GetAttribute<string>("currentState", string.Empty);
        this.direction = data.GetAttribute<UnitDirections8>("direction", UnitDirections8.NW);
    }

    public static StateObjectComp GetInstance(string id)
    {
        // Gives null when the ID is not registered or belongs to another component type.
        return SceneManager.Instance.IDManager.GetObject(id) as StateObjectComp;
    }

    /// <summary>
    /// Get the model for this door from the combat system
    /// </summary>
    /// <value>The get.</value>
    public StateObjectModel StateObject
    {
        get
        {
            // A failed lookup is not cached, so the model is looked up again on the next access.
            if (this._stateObject == null)
            {
                this._stateObject = SHModel.Instance.GetLevelObjectByClientId(this.ID) as StateObjectModel;
            }

            return this._stateObject;
        }
    }

    protected override void Init()
    {
        if(string.IsNullOrEmpty(this.ID))
        {
            // TXE only, ID is set in XML
            this.ID = Manager.IDManager.GenerateUniqueName(namePrefix + "_", true);
        }

        // Registration needs the ID, so it comes after generating one.
        Manager.IDManager.RegisterObject(this);

        if(!Manager.SceneManager.IsInGame && MenuManager.Instance.Mode == EditorMode.Piece)
        {
            transform.parent = SceneManager.Instance.SceneContainer;
        }
    }

    public void UpdateView()
    {
        ObjectStateDefinition state = this.StateObject.GetState(this.StateObject.State);
        if (!this.CheckStateDefined(state))
        {
            return;
        }

        // A state without an animation name leaves the view as it is.
        if (!string.IsNullOrEmpty(state.AnimationName))
        {
            if (!this.CheckAnimationDefined(state.AnimationName))
            {
                return;
            }
            this.animation.Sample(state.AnimationName, 1);
        }
    }

    public IEnumerator Transition(StateObjectUpdatedEvent evt)
    {
        ObjectStateDefinition state = this.StateObject.GetState(this.StateObject.State);

        // Every way out of this coroutine calls EventFinished exactly once, including the two
        // early exits.
        if (!this.CheckStateDefined(state))
        {
            EventManager.Instance.EventFinished(evt);
            yield break;
        }


        if (state.Audio != null)
        {
            AudioHandler.Instance.PlayAudio(state.Audio, this.transform);
        }

        if (!string.IsNullOrEmpty(state.AnimationName))
        {
            if (!this.CheckAnimationDefined(state.AnimationName))
            {
                EventManager.Instance.EventFinished(evt);
                yield break;
            }


            // Units are parented to the object for the clip's length, so they move along with it,
            // and are released after it ends.
            ParentUnits(evt, true);

            float length = animation[state.AnimationName].length;

            animation.Play(state.AnimationName);
            yield return new WaitForSeconds(length);

            ParentUnits(evt, false);
        }

        EventManager.Instance.EventFinished(evt);
    }

    private void ParentUnits(StateObjectUpdatedEvent evt, bool parent)
    {
        Dictionary<int, SHUnit> units = evt.UnitsChangeTiles;
        if (units == null)
        {
            return;
        }

        foreach (SHUnit unit in units.Values)
        {
            UnitManager unitManager =  unit.View;

            // Unparenting sets the parent to null, which moves the unit to the scene root.
            unitManager.transform.parent = parent ? this.transform : null;
            // If the unit belongs to the player, play its dodge animation
			if(parent && unit.Faction == UnitFaction.Faction1)
			{
				unitManager.Animator.Play(AnimationActions.Dodge);
			}
        }

    }

    private bool CheckAnimationDefined(string animationName)
    {
        if (this.animation[animationName] == null)
        {
            Debug.LogError("Animation with the name " + animationName + " is not found on the object " + this.ID + " ==> " + this.gameObject.name);
            return false;
        }

        return true;
    }

    private bool CheckStateDefined(ObjectStateDefinition state)
    {
        if (state == null)
        {
            Debug.LogError("Undefined state for object " + ID + " " + this.StateObject.State);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ensures that the current state of the state object is set.
    /// </summary>
    /// <remarks>
    /// This is a fallback support that's there due to a decision to put the current 
    /// state in the scene XML file instead of putting it in the model XML. Placing it
    /// in the model XML would change the default method of creating a state object when
    /// making it from the XML.
    /// 
    /// Should probably be removed at some point and instead the current state should be added
    /// to the model XML.
    /// </remarks> 
    private void EnsureCurrentState()
    {
        if (string.IsNullOrEmpty(this.currentState))
        {
            // Turns a null state into empty, so it stays empty if no config state is found.
            this.currentState = string.Empty;

            XmlDocument doc = this.GetComponentConfig();
            if (doc != null)
            {
                // Uses the first State element under AssetConfiguration; its id becomes the state.
                XmlNode state = doc.SelectSingleNode("//AssetConfiguration//State");
                if (state != null)
                {
                    this.currentState = state.GetAttribute<string>("id", string.Empty);
                }
            }
        }
    }

    private int GetPivotTileId()
    {
        // Uses the tile under the object's pivot position.
        return SceneManager.Instance.GetTileIdByRealWorldPosition(this.transform.position);
    }

}
