using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI
{
	/// <summary>
	/// The AI's state kept with the model (SHModel.AIData), so it is saved and sent with it; the
	/// distance caches are rebuilt instead.
	/// </summary>
	[Serializable]
	public class AIGlobalData : ISerializable
	{
		private bool aiEnabled;
		private int actionCounter;
		private AIPhase phase = AIPhase.PlaceBlips;
		private AIUnitState defaultUnitState = AIUnitState.Enraged;

		[CustomSerialized]
		private List<IAction> processedActions = new List<IAction>();

		[NonSerialized]
		private Dictionary<int, double> distanceCache = new Dictionary<int, double>();
		[NonSerialized]
		private Dictionary<int, double> attackZoneDistanceCache = new Dictionary<int, double>();
		[NonSerialized]
		private Dictionary<int, double> waitingZoneDistanceCache = new Dictionary<int, double>();

		protected AIGlobalData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Deserialize(this, info, context);
			processedActions = SerializationHelper.DeserializeList<IAction>(info, "processedActions") ?? new List<IAction>();
			distanceCache = new Dictionary<int, double>();
			attackZoneDistanceCache = new Dictionary<int, double>();
			waitingZoneDistanceCache = new Dictionary<int, double>();
		}

		public AIGlobalData()
		{
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Serialize(this, info, context);
			SerializationHelper.SerializeList<IAction>(info, "processedActions", processedActions);
		}

		/// <summary>
		/// The current model's AI data; null without a model or before the AI was set up.
		/// </summary>
		public static AIGlobalData Instance
		{
			get { return SHModel.Instance != null ? SHModel.Instance.AIData : null; }
		}

		public bool AIEnabled
		{
			get { return aiEnabled; }
			set { aiEnabled = value; }
		}

		/// <summary>
		/// Actions performed in the current turn.
		/// </summary>
		public int ActionCounter
		{
			get { return actionCounter; }
			set { actionCounter = value; }
		}

		public AIPhase Phase
		{
			get { return phase; }
			set { phase = value; }
		}

		/// <summary>
		/// The state units get when they are picked up by the AI.
		/// </summary>
		public AIUnitState DefaultUnitState
		{
			get { return defaultUnitState; }
			set { defaultUnitState = value; }
		}

		/// <summary>
		/// Actions of the current decision still to be performed.
		/// </summary>
		public List<IAction> ProcessedActions
		{
			get { return processedActions; }
			set { processedActions = value; }
		}

		/// <summary>
		/// Estimated distance to the closest marine, by tile id.
		/// </summary>
		public Dictionary<int, double> DistanceCache
		{
			get { return distanceCache; }
		}

		public Dictionary<int, double> AttackZoneDistanceCache
		{
			get { return attackZoneDistanceCache; }
		}

		public Dictionary<int, double> WaitingZoneDistanceCache
		{
			get { return waitingZoneDistanceCache; }
		}
	}
}
