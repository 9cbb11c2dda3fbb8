/*
 * Keeps a GameObject's active state in step with the Enabled value of a named entity under
 * MissionControlManager's Level, but only while a game is running. On Start it finds the entity or
 * creates one, applies the current value when it was found, and then wraps the Enabled setter so
 * every later write also shows or hides the object.
 */
using UnityEngine;
using EvteLio.SpaceHulk.GUI;

namespace EvteLio.MissionControlSystem
{
	public class GameObjectEntityComponent : MonoBehaviour
	{
		[SerializeField]
		string entityName;
		[SerializeField]
		GameObject rootObject;
		
		Entity rootEntity;

		// Use this for initialization
		void Start ()
		{
			// Defaults to this component's own GameObject when no root object is assigned.
			if (this.rootObject == null)
				this.rootObject = this.gameObject;
			
			if (null == SceneManager.Instance || !SceneManager.Instance.IsInGame)
				return;
			
			this.rootEntity = MissionControlManager.Instance.Level.GetChild (entityName) as Entity;
			EntityValue enabledEntity;
			// A created entity has no saved state, so the object's current active state is left
			// unchanged here.
			if (this.rootEntity == null) {
				this.rootEntity = new Entity (entityName);
				enabledEntity = new EntityValue ("Enabled");
				MissionControlManager.Instance.Level.AddChild (this.rootEntity);
				rootEntity.AddChild (enabledEntity);
				
				Debug.LogInfo (6, "GameObjectEntityComponent could not find entity named Level." + entityName + ". One has been created but will not serialize properly!");
			} else {
				enabledEntity = this.rootEntity.GetChild ("Enabled") as EntityValue;
				// Marks the existing Enabled value for serialization so that visibility changes
				// persist.
				enabledEntity.IsSerializable = true;
				if (Mathf.Approximately (enabledEntity.Value, 0f))
					IngameGUIManager.SetActive (this.rootObject, false);
				else
					IngameGUIManager.SetActive (this.rootObject, true);
			}

			// Chains any setter already installed so that it still runs, and uses the value it
			// returns to decide visibility.
			var previousValueSet = enabledEntity.CustomValueSet;
			enabledEntity.CustomValueSet = delegate (EntityValue sender, float value) {
				if (previousValueSet != null)
					value = previousValueSet (sender, value);
				// A value approximately equal to zero hides the object; any other value shows it.
				if (Mathf.Approximately (value, 0f))
					IngameGUIManager.SetActive (this.rootObject, false);
				else
					IngameGUIManager.SetActive (this.rootObject, true);
				return value;
			};
		}
		
		public string EntityName
		{
			get { return entityName; }
			set { this.entityName = value; }
		}
	}
}
