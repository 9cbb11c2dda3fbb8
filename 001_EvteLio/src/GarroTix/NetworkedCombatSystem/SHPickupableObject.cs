/*
 * Interactive objects a unit can activate, each serialized through SerializationHelper and
 * reporting a fixed action cost, an empty icon and a tooltip looked up by key. The sample object
 * flags the current unit as having extracted a sample, the exit tile removes the current unit, and
 * the dead marine and level gain objects remove their own unit. The level gain object also
 * generates a gain from the model's gains, stores it unless its type is Empty, and shows it in the
 * GUI.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class BroodLordSampleObject : ISerializable, InteractiveObject
	{
		public BroodLordSampleObject()
		{
		}
		
		protected BroodLordSampleObject(SerializationInfo info, StreamingContext context) {
            SerializationHelper.Deserialize(this, info, context);
        }

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
        SerializationHelper.Serialize(this, info, context);
        }
		
		#region InteractiveObject impl 
		public void Interact(SHUnit thisObject)
		{
			SHUnit u = SHTurnController.Instance.GetCurrentUnit();
			// A missing current unit is ignored, and a unit that already holds a sample is left
			// unchanged.
			if (u != null && u.ExtractedSample == false)
				u.ExtractedSample = true;
		}
		
		public int GetCost()
		{
			// Costs 2, while the other interactive objects here cost 1.
			return 2;
		}
		
		public string GetIcon() {
			return string.Empty;
		}
		
		public string GetLocalizedToolTip() {
			return Localizer.GetText("GAME_TEXT_UNITPANEL_ACTIVATE_BROODLORDSAMPLE");
		}		
		#endregion
		
	}
	
	[Serializable]
	public class DeadSpaceMarineObject : ISerializable, InteractiveObject
	{
		public DeadSpaceMarineObject()
		{
		}
		
		protected DeadSpaceMarineObject(SerializationInfo info, StreamingContext context) {
            SerializationHelper.Deserialize(this, info, context);
        }

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
        	SerializationHelper.Serialize(this, info, context);
		}
		
		#region InteractiveObject impl 
		public void Interact(SHUnit thisObject)
		{
			// Exit is called on the object's own unit, not on the acting unit.
			thisObject.Exit(); // only a marine can interact
		}
		
		public int GetCost()
		{
			return 1;
		}
		
		public string GetIcon() {
			return string.Empty;
		}
		
		public string GetLocalizedToolTip() {
			return Localizer.GetText("GAME_TEXT_UNITPANEL_ACTIVATE_DEADSPACEMARINE");
		}		
		#endregion		
	}
	
	[Serializable]
	public class ExitTileObject : ISerializable, InteractiveObject
	{
		public ExitTileObject()
		{
		}
		
		protected ExitTileObject(SerializationInfo info, StreamingContext context) {
            SerializationHelper.Deserialize(this, info, context);
        }

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
        	SerializationHelper.Serialize(this, info, context);
		}
		
		#region InteractiveObject impl 
		public void Interact(SHUnit thisObject)
		{
			// Removes the acting unit, not the exit tile's own unit.
			SHUnit u = SHTurnController.Instance.GetCurrentUnit();
			if (u != null)
				u.Exit();
		}
		
		public int GetCost()
		{
			return 1;
		}
		
		public string GetIcon() {
			return string.Empty;
		}
		
		public string GetLocalizedToolTip() {
			return Localizer.GetText("GAME_TEXT_UNITPANEL_ACTIVATE_EXITTILE");
		}		
		#endregion	
	}
	
	[Serializable]
	public class LevelGainObject : ISerializable, InteractiveObject
	{
		public LevelGainObject()
		{
		}
		
		protected LevelGainObject(SerializationInfo info, StreamingContext context) {
            SerializationHelper.Deserialize(this, info, context);
        }

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			SerializationHelper.Serialize(this, info, context);
		}

		#region InteractiveObject impl 
		public void Interact(SHUnit thisObject)
		{
			thisObject.Exit(); // only a marine can interact
			
			// The new gain is generated from the gains already collected.
			Gain gain = Gain.GenerateGain(SHModel.Instance.Gains);
			
			if (gain.GainType != GainType.Empty)
			{
				SHModel.Instance.AddGain(gain);
			}
			
			// The found-item display is shown even when the gain type is Empty and nothing was
			// stored.
			EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.ShowItemFound(gain);
		}
		
		public int GetCost()
		{
			return 1;
		}
		
		public string GetIcon() {
			return string.Empty;
		}
		
		public string GetLocalizedToolTip() {
			return Localizer.GetText("GAME_TEXT_UNITPANEL_ACTIVATE_LEVELGAIN");
		}		
		#endregion			
	}

}
