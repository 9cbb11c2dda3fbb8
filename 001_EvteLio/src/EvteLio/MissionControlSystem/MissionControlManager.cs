/*
 * Holds the scripting state for one mission: a tree of named entities addressed by dot-separated
 * paths, six trigger lists keyed by when they fire, the win state, special entity values and
 * registered objective markers. It is reached through a lazily created singleton, and Initialize
 * or InitializeForMissionBriefing must run before entities are added, because InternalInit is what
 * creates the root dictionary. AddTrigger files triggers into their list in priority order.
 * ExecuteTrigger runs one list, but only while no win state is set. Serialize flattens the tree
 * into a path-keyed dictionary plus a win-state entry, and Deserialize routes each entry back
 * through GetEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GarroTix.Core;
using UnityEngine;

namespace EvteLio.MissionControlSystem
{
	public class MissionControlManager
    {
        /// <summary>
        /// None means the mission is still running. ExecuteTrigger treats every other value as
        /// finished, and Serialize stores the value as an int.
        /// </summary>
        public enum GameWinStates { None, SpaceMarines, Tyranids, Draw }
        public Entity Level;
        public Entity SpaceMarines;
        public Entity Objects;

        /// <summary>
        /// Set to each trigger's MissionControlEntity just before that trigger executes, so during
        /// Execute it names the firing trigger's entity; after the loop it keeps the last one.
        /// </summary>
        public IEntity CurrentEntity;
	    /// <summary>
	    /// Null until InternalInit or SpecialEntityValuesFromXml runs, and null again after
	    /// CleanUp. HasSpecialEntity and SpecialEntityValuesToXml iterate it without a null check.
	    /// </summary>
	    private List<EntityValue> specialEntityValues;

       
        private MissionControlManager() {  }

        /// <summary>
        /// These initializers give a fresh instance empty lists; InternalInit replaces them again,
        /// discarding any triggers added before it.
        /// </summary>
        private List<Trigger> onMissionStart = new List<Trigger>();
        private List<Trigger> onSpaceMarineTurnStart = new List<Trigger>();
        private List<Trigger> onTyranidTurnStart = new List<Trigger>();
        private List<Trigger> onTurnsEnd = new List<Trigger>();
        private List<Trigger> onAfterAction = new List<Trigger>();//triggered when the unit finishes their action
        private List<Trigger> onMove = new List<Trigger>();//triggered when a unit performs a standard move

        /// <summary>
        /// Union keeps list order (space marine turn start, then after-action, then turns end) and
        /// drops repeats by the trigger's equality, so a trigger present in two lists appears once.
        /// </summary>
        public List<Trigger> FailureTriggers()
        {
	        return onSpaceMarineTurnStart.Union(onAfterAction).Union(onTurnsEnd).ToList();
        }

        private GameWinStates gameWinState;        

		/// <summary>
		/// Maps each root name to its top-level entity. It is null until InternalInit, so
		/// GetEntity, FindOrCreatePath and AddRootEntity need an Initialize call first.
		/// </summary>
		private	Dictionary<string, Entity> entityRoot;

        public GameWinStates GameWinState { get { return gameWinState; } set { gameWinState = value; } }

        private static MissionControlManager instance;
        public List<EntityValue> SpecialEntityValues{get { return specialEntityValues; }}
        public static MissionControlManager Instance
        {
	        get
	        {
		        if (instance == null)
		        {
			        instance = new MissionControlManager();
		        }
		        return instance;
	        }
        }

        public void ExecuteTrigger(TriggerType type)
        {
            // Once any win state is set, no list runs at all, mission start included.
            if (GameWinState != GameWinStates.None)
            {
                return;
            }
            List<Trigger> activeTriggers;
            switch (type)
            {
                case TriggerType.OnMissionStart:
                    activeTriggers = onMissionStart;
                    break;
                case TriggerType.OnAfterAction:
                    activeTriggers = onAfterAction;
                    break;
                case TriggerType.OnSpaceMarineTurnStart:
                    activeTriggers = onSpaceMarineTurnStart;
                    break;
                case TriggerType.OnTyranidTurnStart:
                    activeTriggers = onTyranidTurnStart;
                    break;
                case TriggerType.OnMove:
                    activeTriggers = onMove;
                    break;
                // OnTurnsEnd and any other TriggerType value both land here.
                default:
                    activeTriggers = onTurnsEnd;
                    break;
            }
            // AddTrigger keeps each list in ascending priority, so lower priorities fire first.
            // The win state is checked only once, before the loop, so a trigger that ends the
            // mission does not stop later triggers in the same list.
            foreach (Trigger trigger in activeTriggers)
            {
                if (trigger.Enabled)
                {
                    CurrentEntity = trigger.MissionControlEntity;
                    // A throwing trigger is logged and skipped, so the remaining triggers in the
                    // list still run.
                    try
                    {
                        trigger.Execute();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("ExecuteTrigger => " + e);
                    }
                }
            }
        }


	/// <summary>
	/// Keyed by Unity instance ID, so registering the same marker again overwrites its entry.
	/// InternalInit does not reset this; only replacing the instance through CleanUp discards it.
	/// </summary>
	private Dictionary<int, ObjectiveIDMarker> objectiveMarkers = new Dictionary<int, ObjectiveIDMarker>();

        /// <summary>
        /// InternalInit resets the tree and trigger lists first, so
        /// MCMEntityInitialization.Initialize works against an empty state.
        /// </summary>
        public static void Initialize()
		{

            Instance.InternalInit();
            MCMEntityInitialization.Initialize();
		}

        private void InternalInit()
        {
            GameWinState = GameWinStates.None;
			entityRoot = new Dictionary<string, Entity>();
            onMissionStart = new List<Trigger>();
            onTurnsEnd = new List<Trigger>();
            onTyranidTurnStart = new List<Trigger>();
            onSpaceMarineTurnStart = new List<Trigger>();
            onAfterAction = new List<Trigger>();
            onMove = new List<Trigger>();
            specialEntityValues = new List<EntityValue>();
        }

        /// <summary>
        /// Applies the same reset as Initialize, but then calls InitializeWorldValues instead of
        /// the full entity setup.
        /// </summary>
        public static void InitializeForMissionBriefing()
        {
            Instance.InternalInit();
            MCMEntityInitialization.InitializeWorldValues();
        }

        /// <summary>
        /// Only the static reference is dropped. The next Instance access builds a manager whose
        /// root dictionary and special values stay null until an Initialize method runs.
        /// </summary>
        public void CleanUp()
        {
            Debug.LogInfo(DebugType.Game, "MissionControlManager cleaned up.");
            specialEntityValues = null;
            instance = null;
        }

		public void AddRootEntity(Entity entity)
		{
			// Dictionary.Add throws on a duplicate name, which is why FindOrCreatePath checks
			// ContainsKey before creating a root.
			entityRoot.Add(entity.Name, entity);
		}

        /// <summary>
        /// Text before the first dot selects the root and the rest goes to that root's GetChild.
        /// For example, "SpaceMarines.Squad1.Health" yields root "SpaceMarines" and
        /// GetChild("Squad1.Health"), while a path with no dot returns the root itself. Exceptions
        /// inside the try are logged and null is returned.
        /// </summary>
        public IEntity GetEntity(string path) {
            int pos = path.IndexOf('.');
            
            Entity eRoot = null;
            try
            {

			if (pos<0)
            {
                // The existence check only runs at ERROR log level. Otherwise a missing root
                // throws KeyNotFoundException, which the catch logs, and null is returned either
                // way.
                if(Debug.GetCategoryLogLevel(DebugType.MissionControl) == LogLevel.ERROR && !entityRoot.ContainsKey(path)) {
                    Debug.LogError(DebugType.MissionControl,"Entity does not exists at path: "+path);
                    return null;
                }
                eRoot = entityRoot[path];
            }
			else
            {
                if(Debug.GetCategoryLogLevel(DebugType.MissionControl) == LogLevel.ERROR && !entityRoot.ContainsKey(path.Substring(0,pos))) {
                    Debug.LogError(DebugType.MissionControl,"Entity does not exists at path: "+path.Substring(0,pos));
                    return null;
                }
                eRoot = entityRoot[path.Substring(0,pos)];
            }
                // eRoot is null here only if a null value was stored under that key.
                if(eRoot!=null)
                    return pos < 0 ? (IEntity)eRoot : eRoot.GetChild(path.Substring(pos + 1));
                else
                    Debug.LogError("Trying to get unknown Entity : " + path +". Root does not exist!");
                
            }
            catch (Exception e)
            {
		          Debug.LogError("MissionControlManager:GetEntity => "+path+ " - "+pos+"\n" + e);
            }

	        return null;
        }

        public void RegisterObjectiveMarker(ObjectiveIDMarker marker)
        {
            // Only GameObjects tagged "ObjectiveMarker" are kept; others are ignored without
            // logging.
            if (marker.gameObject.tag != "ObjectiveMarker")
            {
                return;
            }
	        objectiveMarkers[marker.GetInstanceID()] = marker;
        }
        public void UpdateObjectiveMarkers()
        {
            foreach (var marker in objectiveMarkers.Values)
            {
                // In Unity, activeInHierarchy is false whenever activeSelf is, so a marker is
                // passed on only when it and all its parents are active.
                if (!marker.gameObject.activeSelf || !marker.gameObject.activeInHierarchy)
                {
                    // skip inactive markers
                    continue;
                }
                    ViewManager.Instance.FlightsimMarkers.AddObjectiveMarker(marker.gameObject);
            }
        }


        // finds or creates Entity for the given path
        public Entity FindOrCreatePath(string path)
        {
            int pos = path.IndexOf('.');
            string key;
            string restPath = string.Empty;
            // pos < 1 covers both a path with no dot and a leading dot; ".A" becomes the whole key
            // ".A". GetEntity splits on pos < 0 instead, so the same string there looks up root ""
            // with child "A".
            if (pos < 1)
            {
                key = path;
            }
            else
            {
                key = path.Substring(0, pos);
                // For example, "Objects.Door.Open" gives key "Objects" and restPath "Door.Open",
                // which the root's own FindOrCreatePath then resolves.
                restPath = path.Substring(pos + 1);
            }

            if (entityRoot.ContainsKey(key))
            {
                if (restPath == string.Empty)
                {
                    return entityRoot[key];
                }
				return entityRoot[key].FindOrCreatePath(restPath);
            }
			// A missing root is created and registered before descending, so the whole chain
			// exists afterwards.
			Entity newEntity = new Entity(key);
            AddRootEntity(newEntity);
            if (restPath == string.Empty)
            {
                return newEntity;
            }
			return newEntity.FindOrCreatePath(restPath);
        }



		/// <summary>
		/// With unitVersion true only the "SpaceMarines" subtree is printed; with false every other
		/// root is printed. Roots appear in dictionary enumeration order.
		/// </summary>
		public string PrintTree(bool unitVersion)
		{
            string result = string.Empty;
                foreach(KeyValuePair<string,Entity> kvp in entityRoot)
                {
                    if (unitVersion)
                    {
                        if (kvp.Key == "SpaceMarines")
                        {
                            result += PrintTree(kvp.Value);
                        }
                        continue;
                    }
                    if (kvp.Key != "SpaceMarines")
                    {
                        result += PrintTree(kvp.Value);
                    }
                }
			return result;
		}

        public string PrintTree(IEntity entity)
        {
            string result = entity.Path;
            // pos is the index of the last dot in the full path, and the bare name is left-padded
            // to that width. For "Level.Timer", pos is 5, so PadLeft(10) puts 5 spaces before
            // "Timer". For a root, pos is -1 and the width is below the length, so nothing is
            // padded.
            int pos = result.LastIndexOf('.');
            result = result.Substring(pos + 1);
            result = result.PadLeft(pos + result.Length);
            if (entity is IEntityValue)
            {
                if (entity.Visible)
                {
                    result += " = " + ((IEntityValue)entity).Value;
                }
                else
                {
                    result += " = [hidden]";
                }
			}
			result += "\n";

			// Children print recursively beneath their parent, depth first.
			foreach(KeyValuePair<string,IEntity> kvp in entity.GetChildren())
				result += PrintTree(kvp.Value);

				return result;
		}

		#region serialize/deserialize

		/// <summary>
		/// Key "GameWinStateProperty" carries the win state and every other key is an entity's full
		/// path. Roots are stored whenever their data is non-null, while children also need
		/// IsSerializable. Add throws if two entities share a path.
		/// </summary>
		public Dictionary<string,List<object>> Serialize()
		{
			var result = new Dictionary<string,List<object>>();

            var gwListObj = new List<object>();
            gwListObj.Add((int)GameWinState);
            result.Add("GameWinStateProperty", gwListObj);

            foreach(KeyValuePair<string,Entity> kvp in entityRoot) {
                var rootData = kvp.Value.Serialize();
                if (rootData != null)
                {
				    result.Add(kvp.Value.Path,rootData);
                }
                Serialize(kvp.Value, result);
            }

			return result;
		}

        public bool HasSpecialEntity(string path)
        {
            foreach (var entityValue in specialEntityValues)
            {
                if (entityValue.Path == path)
                {
                    return true;
                }
            }
            return false;
        }

        private void Serialize(IEntity parent, Dictionary<string, List<object>> result) {
            var children = parent.GetChildren();
            foreach(var item in children)
            {
                if(item.Value.IsSerializable) {
                    var entityData = item.Value.Serialize();
                    if(entityData != null)
                        result.Add(item.Value.Path, entityData);
                }
                // Recursion continues even below non-serializable entities, so their serializable
                // descendants are still saved.
                Serialize(item.Value, result);
            }
        }

        public void Deserialize(Dictionary<string, List<object>> data) {
            try
            {
	            // The win state is restored first. If the key is missing or the value is not a
	            // boxed int, the catch logs it and no entity is restored.
	            var gwValue = (int)data["GameWinStateProperty"][0];
                GameWinState = (GameWinStates)gwValue;

				foreach(KeyValuePair<string,List<object>> kvp in data) {
                    if (kvp.Key == "GameWinStateProperty")
                        continue;
                    // Entities are looked up, not created, so the tree must already exist. An
                    // unknown path makes GetEntity return null, and the resulting exception ends
                    // the loop with earlier entries already applied.
                    var service = GetEntity(kvp.Key);
					service.Deserialize(kvp.Value);
				}
            } catch (Exception e) {
                Debug.LogError("Mission controll data deserialization error: " + e.Message + " " + e.StackTrace);
            }
        }
		public Dictionary<string, Entity> GetRootEntities() { return entityRoot;}

        #endregion

        public void AddTrigger(Trigger trigger)
        {
            // Keep each trigger list ordered by ascending priority
	        switch (trigger.WhenToExecute)
            {
		        // Unknown types join onAfterAction here, whereas ExecuteTrigger's default runs
		        // onTurnsEnd.
		        case TriggerType.OnAfterAction:
		        default:
					for (int i = 0; i < onAfterAction.Count; ++i)
					{
						// Strict < places a new trigger after existing ones of equal priority, so
						// ties keep insertion order. With priorities [1,3,3], a new 3 is appended
						// and a new 2 goes to index 1.
						if (trigger.Priority < onAfterAction[i].Priority)
						{
							onAfterAction.Insert(i, trigger);
							return;
						}
					}
					onAfterAction.Add(trigger);
			        break;
                case TriggerType.OnMissionStart:
					for (int i = 0; i < onMissionStart.Count; ++i)
					{
						if (trigger.Priority < onMissionStart[i].Priority)
						{
							onMissionStart.Insert(i, trigger);
							return;
						}
					}
					onMissionStart.Add(trigger);
			        break;
		        case TriggerType.OnSpaceMarineTurnStart:
					for (int i = 0; i < onSpaceMarineTurnStart.Count; ++i)
					{
						if (trigger.Priority < onSpaceMarineTurnStart[i].Priority)
						{
							onSpaceMarineTurnStart.Insert(i, trigger);
							return;
						}
					}
					onSpaceMarineTurnStart.Add(trigger);
			        break;
		        case TriggerType.OnTurnsEnd:
					for (int i = 0; i < onTurnsEnd.Count; ++i)
					{
						if (trigger.Priority < onTurnsEnd[i].Priority)
						{
							onTurnsEnd.Insert(i, trigger);
							return;
						}
					}
					onTurnsEnd.Add(trigger);
			        break;
		        case TriggerType.OnTyranidTurnStart:
					for (int i = 0; i < onTyranidTurnStart.Count; ++i)
					{
						if (trigger.Priority < onTyranidTurnStart[i].Priority)
						{
							onTyranidTurnStart.Insert(i, trigger);
							return;
						}
					}
					onTyranidTurnStart.Add(trigger);
			        break;
		        case TriggerType.OnMove:
					for (int i = 0; i < onMove.Count; ++i)
					{
						if (trigger.Priority < onMove[i].Priority)
						{
							onMove.Insert(i, trigger);
							return;
						}
					}
					onMove.Add(trigger);
			        break;
	        }
        }

        // Serialization of special Entity values to and from XML
        #region SpecialEntity XML

        public XmlNode SpecialEntityValuesToXml(XmlDocument doc)
        {
            // Each special value becomes an entity element with its path and value. A second path
            // segment is copied to ID, so "Marines.Sergeant.Ammo" gets ID "Sergeant". The returned
            // node is not attached to doc; the caller must append it.
            XmlNode parent = doc.CreateNode(XmlNodeType.Element, "SpecialEntityValues", string.Empty);
            foreach (EntityValue entityValue in specialEntityValues)
            {
                XmlNode newNode = parent.AppendChild(doc.CreateNode(XmlNodeType.Element, "entity", string.Empty));
                var split = entityValue.Path.Split('.');
                if (split.Length > 1)
                {
                    newNode.SetAttribute("ID", split[1]);
                }
                newNode.SetAttribute("path", entityValue.Path);
                newNode.SetAttribute("value", entityValue.Value);
            }
            return parent;
        }

        public void SpecialEntityValuesFromXml(XmlNode data)
        {
            // The list is replaced before the null check, so passing null clears it.
            specialEntityValues = new List<EntityValue>();

            if (data == null)
            {
                return;
            }

            foreach (XmlNode child in data.ChildNodes)
            {
                // Every child must carry a path attribute; without one, Attributes["path"] is null
                // and the loop throws.
                string path = child.Attributes["path"].Value;
                string[] names = path.Split('.');
                // The last segment names the new value and the rest is its parent: "A.B.C" adds
                // "C" under FindOrCreatePath("A.B"). A single-segment path becomes a root, and
                // AddRootEntity throws if that root name already exists.
                EntityValue newEntityValue = new EntityValue(names[names.Length - 1]);
                if (names.Length > 1)
                {
                    var hook = Instance.FindOrCreatePath(String.Join(".", names, 0, names.Length - 1));
                    hook.AddChild(newEntityValue);
                } 
                else
                {
                    Instance.AddRootEntity(newEntityValue);
                }
                newEntityValue.Value = child.GetAttribute<float>("value");

                specialEntityValues.Add(newEntityValue);
            }
        }

        /// <summary>
        /// Only the list is emptied; values already attached to the entity tree remain there.
        /// </summary>
        public void ClearSpecialEntities()
        {
            specialEntityValues = new List<EntityValue>();
        }

#endregion
	}
	
}
