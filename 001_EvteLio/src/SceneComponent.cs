/*
 * Base behaviour for scene objects that carry an ID and a config name and that can be written to
 * and read back from XML. Awake checks that a scene manager exists, and Start then runs the Init
 * hook that subclasses override. Editable components can join groups that share one list and copy
 * state from each other, and that list also travels in the state dictionary. The config name picks
 * an XML resource, which the instance loader reads once and keeps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using static EvteLio.TXEditor.Events;
using EvteLio.Helpers;
using EvteLio.TXEditor;
using EvteLio.MissionControlSystem;
using GarroTix.Core;

public abstract class SceneComponent : MonoBehaviour, GarroTix.IIDObject
{
    public EvteLio.MissionControlSystem.IEntity MissionControlEntity;
    public string _Id = string.Empty;
    public string config = string.Empty;
    /// <summary>
    /// Starts as an empty delegate, so callers can invoke it without a null check unless it is
    /// later set to null.
    /// </summary>
    private EvteLio.TXEditor.Events.NoParams onChanged = () => { };

    [System.NonSerialized]
    private XmlDocument _componentConfig;

    public string ID
    {
        get { return _Id; }
        set { _Id = value; }
    }
    void Awake()
    {
        if (SceneManager.Instance == null)
        {
            // A disabled behaviour does not get Start from Unity, so Init and afterAwake are both
            // skipped when no scene manager exists.
            enabled = false;
            return;
        }

        afterAwake();
    }

    protected virtual void afterAwake()
    {
    }

    void Start()
    {
		Init();
	}

    protected virtual void Init()
    {

    }

    protected string getUniqueName(string baseName)
    {
        return EvteLio.MissionControlSystem.MissionControlManager.Instance.Level.CreateUniqueName(baseName);
    }

	void OnDestroy()
	{
		// Only objects with an ID can have been registered, so empty IDs skip unregistering.
		if (!string.IsNullOrEmpty(ID) && Manager.IDManager != null)
		{
			Manager.IDManager.UnregisterObject(this);
		}

        if (MissionControlEntity != null)
        {
            Manager.MissionControlManager.Level.RemoveChild(MissionControlEntity);
        }

	}

    public string TransformPath
    {
        get
        {
            string path = TransformHelper.GetHierarchy(this.gameObject);
            string scenePath = TransformHelper.GetHierarchy(SceneManager.Instance.SceneContainer.gameObject);
            // The object must lie below the scene container. For "Root/Scene/Group/Child/Me" under
            // "Root/Scene", this cut leaves "Group/Child/Me".
            path = path.Substring(scenePath.Length + 1); // +1 for "/"
            if (path.IndexOf("/") == -1)
            {
                path = string.Empty;
            }
            else
            {
                // Drops the first level under the container: "Group/Child/Me" becomes "Child/Me",
                // while a lone "Group" gives an empty path.
                path = path.Substring(path.IndexOf("/") + 1);
            }
            return path;
        }
    }

    public virtual XmlNode ToMetaXml(XmlNode node)
    {
        // The element is made in the same document as node but is not appended; the caller decides
        // where it goes.
        XmlNode metaNode = node.OwnerDocument.CreateElement("Meta");

        if (!string.IsNullOrEmpty(ID))
        {
            metaNode.SetAttribute("ID", ID);
        }

        if (!string.IsNullOrEmpty(config))
        {
            metaNode.SetAttribute("config", config);
        }

        return metaNode;
    }

    public virtual XmlNode ToXml(XmlDocument doc)
    {
        // Objects without an ID give null and so take no part in saving; config is written even
        // when empty.
        if (!string.IsNullOrEmpty(ID))
        {
            XmlNode node = doc.CreateElement("data");
            node.SetAttribute("ID", ID);
            node.SetAttribute("config", config);
            return node;
        }

        return null;
    }

    public virtual XmlNode ToModelXml(XmlDocument doc)
    {
        return null;
    }

    public virtual void FromXml(XmlNode data)
    {
        // The node must carry an ID attribute, or the indexer yields null and reading Value
        // throws.
        this.ID = data.Attributes["ID"].Value;
    }

    public virtual Vector3 GetWorldPosition()
    {
        return this.transform.position;
    }

    protected string GetDirection()
    {
        return RotationToDirection(this.transform.eulerAngles.y).ToString();
    }

    /// <summary>
    /// This maps a yaw angle to a direction by rounding to the nearest quarter turn and reversing
    /// the order. For example 0 degrees gives 3 and 270 degrees gives 0. An angle near 360
    /// rounds to a full turn and gives 3 like 0 degrees.
    /// </summary>
    public static GarroTix.NetworkedCombatSystem.UnitDirections RotationToDirection(float rotation)
    {
        // 100 degrees gives 1.11, which rounds to 1, so the direction is 3 - 1 = 2. At an exact
        // half, RoundToInt picks the even number, so 225 gives 2 and direction 1.
        int dir = Mathf.RoundToInt(AngleHelper.NormalizeDegrees(rotation) / 90) % 4;
        dir = 3 - dir;

        return (GarroTix.NetworkedCombatSystem.UnitDirections)dir;
    }

    public static float DirectionToRotation(GarroTix.NetworkedCombatSystem.UnitDirections dir)
    {
        // Inverse of RotationToDirection: direction 3 gives 0 degrees and direction 0 gives 270.
        int angle = 3 - (int)dir;
        return angle * 90;
    }

    #region IEditableComponent Implementation

    public NoParams OnChanged
    {
        get
        {
            return this.onChanged;
        }
        set
        {
            this.onChanged = value;
        }
    }

    /// <summary>
    /// List of all linked components
    /// </summary>
    /// <value>The linked.</value>
    public List<IEditableComponent> Linked
    {
        get;
        set;
    }

    public void LinkTo(IEditableComponent source)
    {
        if (!(this is IEditableComponent))
        {
            return;
        }

        // From here on, comp is never null, because of the check above.
        IEditableComponent comp = this as IEditableComponent;

        // if already linked, delete link
        if (this.Linked != null)
        {
            // Leaves any earlier group first. If this is already in source's group, it is taken
            // out of the shared list here and added back below, so no duplicate appears.
            this.Linked.Remove(comp);
        }


        // create the new link
        // if the source is not linked, create the links
        if (source.Linked == null)
        {
            source.Linked = new List<IEditableComponent>();
            // A new group holds its source as the first member.
            source.Linked.Add(source);
        }

        // Every member holds the same list instance, so adding or removing through one member is
        // seen by all.
        this.Linked = source.Linked;
        source.Linked.Add(comp);

        // copy the current state of the linked object
        comp.SetComponentState(source.GetComponentState(), false);
    }

    public void Unlink()
    {
        if (this.Linked != null)
        {
            // Only this member leaves; the others keep the shared list.
            this.Linked.Remove(this as IEditableComponent);
            this.Linked = null;
        }
    }

    public virtual Dictionary<string, object> GetComponentState()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        if (this is IEditableComponent)
        {
            // Stores the list reference itself, not a copy, so a receiver joins the same group.
            result.Add("Linked", this.Linked);
        }

        return result;
    }

    public virtual void SetComponentState(Dictionary<string, object> state, bool includeLinked)
    {
        if (state.ContainsKey("Linked"))
        {
            // A missing or non-list value leaves Linked null. The object then adds itself to any
            // list it adopts.
            this.Linked = state["Linked"] as List<IEditableComponent>;
            if (this.Linked != null && !this.Linked.Contains(this as IEditableComponent))
            {
                this.Linked.Add(this as IEditableComponent);
            }
        }
    }

    /// <summary>
    /// Gets the component config. Loads it once and caches it.
    /// </summary>
    /// <returns>The component config.</returns>		
    public XmlDocument GetComponentConfig()
    {
        if (this._componentConfig == null)
        {
            if (string.IsNullOrEmpty(this.config))
            {
                Debug.LogError("Component config is not specified for object " + this.ID);
                return null;
            }

            // The config name is a path under a Resources folder, given without an extension, as
            // Resources.Load expects.
            string path = "Data/Components/" + this.config;
            TextAsset textAsset = Resources.Load<TextAsset>(path);
            if (textAsset == null)
            {
                Debug.LogError("Component config cannot be loaded for the object " + this.ID + ": " + path);
                return null;
            }

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(textAsset.text);
            }
            catch (Exception e)
            {
                Debug.LogError("Error pasrsing the component config XML for the object " + this.ID + ": " + e.Message + " " +e.StackTrace);
                return null;
            }

            // Only a successful load is cached, so after a failure each later call logs and tries
            // again.
            this._componentConfig = doc;
        }

        return this._componentConfig;
    }

    /// <summary>
    /// Gets the component config.
    /// </summary>
    /// <returns>The component config.</returns>
    /// <param name="config">Config.</param>
    public static XmlDocument GetComponentConfig(string config)
    {
        if (string.IsNullOrEmpty(config))
        {
            // Unlike the instance overload, this one does not cache, and it throws where the other
            // logs and returns null; XML parse errors also propagate.
            throw new System.Exception("Component config string is not specified");
        }

        string path = "Data/Components/" + config;
        TextAsset textAsset = Resources.Load<TextAsset>(path);
        if (textAsset == null)
        {
            throw new System.Exception("Component config cannot be loaded by path " + path);
        }

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(textAsset.text);

        return doc;
    }

    #endregion
}
