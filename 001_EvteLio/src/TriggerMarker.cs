/*
 * Editor scene component that places a mission trigger. The wrapped Trigger starts with a False
 * condition and effect. Init gives the marker a unique Trigger_ ID, registers it and, outside the
 * game, builds a mission control entity with Enabled and Tile children under the level. The
 * trigger goes into both editor XML and model XML. Its settings move through GetComponentState and
 * SetComponentState, which either pass the state on to linked components or apply it locally.
 */
using System.Xml;
using EvteLio.MissionControlSystem;
using EvteLio.TXEditor;
using GarroTix;
using EvteLio.Helpers;
using System.Collections.Generic;
using GarroTix.Core;
using System.Linq;
using UnityEngine;

public class TriggerMarker : SceneComponent, IIDObject, IEditableComponent
{
	public GameObject EditorPrefab;
    public Color MarkerColor;

	Trigger trigger = new Trigger();
	
	protected override void afterAwake()
	{
		// A new marker holds one False expression in both Condition and Effect until FromXml or
		// SetComponentState replaces them.
		trigger.Condition = new Expression[1];
		trigger.Condition[0] = Expression.Parse("False");

		trigger.Effect = new Expression[1];
		trigger.Effect[0] = Expression.Parse("False");
	}
	
	protected override void Init()
	{
		if (string.IsNullOrEmpty(ID))
		{
			// Runs only when no ID was loaded or set before Init.
			ID = Manager.IDManager.GenerateUniqueName("Trigger_", true);
		}
		
		Manager.IDManager.RegisterObject(this);
		
		if (!Manager.SceneManager.IsInGame)
		{
            MissionControlEntity = new Entity(ID);
            MissionControlEntity.Description = "Triggers are scripts that are run if a condition is met at the trigger event specified";
            
            var triggerEnabled = new BoolEntity("Enabled");
            triggerEnabled.IsSerializable = true;
            triggerEnabled.Description = "Triggers are only run if they are enabled. Set this to False to prevent it from being testet.";
            
            MissionControlEntity.AddChild(triggerEnabled);

            var tileEntity = new TileEntity("Tile", null);
            MissionControlEntity.AddChild(tileEntity);
                
            Manager.MissionControlManager.Level.AddChild(MissionControlEntity);
		}
	  
        // Requires a child at tform/Marker with a renderer. Reading renderer.material gives that
        // renderer its own material instance before the colour is set.
        TransformHelper.FindChildRecursively(transform, "tform/Marker").renderer.material.color = MarkerColor;
	}

	public override XmlNode ToMetaXml(XmlNode node)
	{
		// Triggers add nothing to the meta XML.
		return null;
	}

	public override XmlNode ToModelXml(XmlDocument doc)
	{
		XmlNode node = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
		XmlHelper.SetAttribute(node, "type", "Trigger");
		XmlHelper.SetAttribute(node, "ID", ID);
		
		trigger.toXml(node);

		return node;
	}

	/// <summary>
	/// Adds the trigger's XML to the base node, then sets its type attribute to Trigger.
	/// </summary>
	public override XmlNode ToXml(XmlDocument doc)
	{
		XmlNode node = base.ToXml(doc);

		toXml(node);
		XmlHelper.SetAttribute(node, "type", "Trigger");
		return node;
	}
	
	private XmlNode toXml(XmlNode node)
	{
		return trigger.toXml(node);
	}

	public override void FromXml(XmlNode data)
	{
		base.FromXml(data);
		trigger.FromXml(data);
	}

	public override Dictionary<string, object> GetComponentState()
	{
        var data = base.GetComponentState();

        // SetComponentState reads these four keys back. Effect and Condition are stored as strings
        // and parsed again there.
        data.Add("OnTrigger", trigger.WhenToExecute);
        data.Add("Effect", Trigger.ExpressionArrayToString(trigger.Effect));
        data.Add("Condition", Trigger.ExpressionArrayToString(trigger.Condition));
        data.Add("IsEnabled", trigger.Enabled);
        
        return data;
	}

    public override void SetComponentState(Dictionary<string, object> state, bool includeLinked)
	{
        base.SetComponentState(state, includeLinked);
        
		// When links exist, only the linked components get the state, each with includeLinked
		// false so it does not cascade further. This marker's own trigger is left unchanged in
		// that branch.
		if (includeLinked && Linked != null)
		{
            foreach (IEditableComponent sceneComponent in Linked)
			{
                sceneComponent.SetComponentState(state, false);
            }
		}
        else
		{
            // The casts need OnTrigger to be a boxed TriggerType or int, Effect and Condition to
            // be strings and IsEnabled to be a bool, which is what GetComponentState stores.
            trigger.WhenToExecute = (TriggerType)(int)state["OnTrigger"];
            trigger.Effect = Trigger.Parse((string)state["Effect"]);
            trigger.Condition = Trigger.Parse((string)state["Condition"]);
            trigger.Enabled = (bool)state["IsEnabled"];
            
            OnChanged();
        }
	}
	
    #region IEditableComponent Members

    public GameObject GetEditorPrefab()
    {
        return EditorPrefab;
    }

    #endregion
}
