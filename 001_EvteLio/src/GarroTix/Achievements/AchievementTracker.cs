using System;
using System.Collections.Generic;
using GarroTix.Core;

namespace GarroTix.Achievements
{
	/// <summary>
	/// Base of the trackers. Progress is one number, currentValue, read from the tracker data at
	/// creation; the requirements give the value each level needs. Subclasses raise currentValue
	/// in ProcessMessage and call PersistTrackerData to keep it.
	/// </summary>
	public abstract class AchievementTracker : IAchievementTracker
	{
		private readonly Dictionary<AchievementLevel, int> requirements;
		private readonly ITrackerData trackerData;

		protected int currentValue;

		protected AchievementTracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData)
		{
			this.requirements = requirements;
			this.trackerData = trackerData;
			currentValue = trackerData.Value;
		}

		/// <summary>
		/// Set by AchievementManager when it registers the achievement this tracker follows.
		/// </summary>
		public Achievement Achievement { get; set; }

		public int CurrentValue
		{
			get { return currentValue; }
		}

		public abstract List<int> GetProcessableMessageTypes();
		public abstract AchievementLevel ProcessMessage(Message msg);
		public abstract string GetCurrentScore();

		/// <summary>
		/// The highest level whose requirement the current value meets, or None.
		/// </summary>
		public AchievementLevel CalculateCurrentLevel()
		{
			AchievementLevel result = AchievementLevel.None;
			foreach (KeyValuePair<AchievementLevel, int> requirement in requirements)
			{
				if (currentValue >= requirement.Value && requirement.Key > result)
				{
					result = requirement.Key;
				}
			}
			return result;
		}

		/// <summary>
		/// The requirement of the next level not reached yet. Once every level is reached, the top
		/// requirement negated, e.g. -15 for a goal of 15 that is met.
		/// </summary>
		public int GetNextLevel()
		{
			int next = int.MaxValue;
			int top = 0;
			foreach (int value in requirements.Values)
			{
				if (value > currentValue && value < next)
				{
					next = value;
				}
				top = Math.Max(top, value);
			}
			return next != int.MaxValue ? next : -top;
		}

		/// <summary>
		/// Current value against the top requirement, from 0 to 1.
		/// </summary>
		public float GetPercentageComplete()
		{
			int top = 0;
			foreach (int value in requirements.Values)
			{
				top = Math.Max(top, value);
			}
			if (top <= 0)
			{
				return 1.0f;
			}
			return Math.Min(1.0f, (float)currentValue / top);
		}

		/// <summary>
		/// Stores the current value in the tracker data.
		/// </summary>
		protected void PersistTrackerData()
		{
			trackerData.Value = currentValue;
			trackerData.Save();
		}
	}
}
