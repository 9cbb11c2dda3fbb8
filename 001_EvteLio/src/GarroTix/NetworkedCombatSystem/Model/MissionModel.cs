using System;
using System.Collections.Generic;

namespace GarroTix.NetworkedCombatSystem.Model
{
	/// <summary>
	/// The player's progress on one mission of a campaign: locked or unlocked, completed, hidden on
	/// the map, and the flash missions offered on the way to the missions it unlocks.
	/// </summary>
	[Serializable]
	public class MissionModel
	{
		private int campaignId;
		private int missionId;
		private bool isFlashMission;
		private bool unlocked;
		private bool completed;
		private bool visited;
		private bool hidden;
		private bool debriefingShown;
		private List<string> unlockedParts = new List<string>();

		/// <summary>
		/// Flash missions by the key of the mission they lead to.
		/// </summary>
		private Dictionary<string, MissionModel> flashMissions = new Dictionary<string, MissionModel>();

		/// <summary>
		/// A main mission starts unlocked when its data says so; a flash mission starts locked.
		/// </summary>
		public MissionModel(MissionData data, bool isFlashMission)
		{
			this.campaignId = data.CampaignId;
			this.missionId = data.MissionId;
			this.isFlashMission = isFlashMission;
			if (!isFlashMission && data.DefaultUnlocked)
			{
				SetMissionUnlockState(true);
			}
		}

		public MissionData Data
		{
			get { return MissionController.Instance.Campaigns[campaignId].Missions[missionId]; }
		}

		public string MissionKey
		{
			get { return Data.MissionKey; }
		}

		/// <summary>
		/// A number for the mission that stays the same between runs and saves, made from the
		/// campaign and mission ids (flash missions come from their own campaign). -1 means none.
		/// </summary>
		public int HashIndex
		{
			get { return campaignId * 1000 + missionId + 1; }
		}

		public bool IsFlashMission
		{
			get { return isFlashMission; }
		}

		public bool Unlocked
		{
			get { return unlocked; }
		}

		public bool Completed
		{
			get { return completed; }
		}

		/// <summary>
		/// The mission has been unlocked at some time.
		/// </summary>
		public bool Visited
		{
			get { return visited; }
		}

		public bool Hidden
		{
			get { return hidden; }
		}

		public Dictionary<string, MissionModel> FlashMissions
		{
			get { return flashMissions; }
		}

		/// <summary>
		/// Unlocking also shows the mission again.
		/// </summary>
		public void SetMissionUnlockState(bool unlock)
		{
			unlocked = unlock;
			if (unlock)
			{
				visited = true;
				hidden = false;
			}
		}

		/// <summary>
		/// Records that the mission fromMissionKey was completed; the mission unlocks once every
		/// mission it depends on has been.
		/// </summary>
		public void SetMissionPartialUnlockState(string fromMissionKey)
		{
			if (!unlockedParts.Contains(fromMissionKey))
			{
				unlockedParts.Add(fromMissionKey);
			}
			foreach (string dependency in Data.UnlockDependencies)
			{
				if (!unlockedParts.Contains(dependency))
				{
					return;
				}
			}
			SetMissionUnlockState(true);
		}

		public void CompleteMission()
		{
			completed = true;
		}

		public void Hide()
		{
			hidden = true;
		}

		/// <summary>
		/// True once, after completion, for a mission with a debriefing text.
		/// </summary>
		public bool CheckShowDebriefing()
		{
			if (!completed || debriefingShown || string.IsNullOrEmpty(Data.Debriefing))
			{
				return false;
			}
			debriefingShown = true;
			return true;
		}

		/// <summary>
		/// Null when no flash mission leads to the mission.
		/// </summary>
		public MissionModel GetFlashMissionTo(string missionKey)
		{
			MissionModel flashMission;
			return flashMissions.TryGetValue(missionKey, out flashMission) ? flashMission : null;
		}

		/// <summary>
		/// For each mission this one unlocks, with the mission's flash chance (in percent), takes a
		/// random flash mission out of the shared pool and offers it on the way there.
		/// </summary>
		public void InitFlashMissions(List<MissionData> pool)
		{
			foreach (string nextMissionKey in Data.MissionUnlocks)
			{
				if (pool.Count == 0)
				{
					return;
				}
				if (UnityEngine.Random.Range(0, 100) >= Data.FlashMissionChance)
				{
					continue;
				}
				int index = UnityEngine.Random.Range(0, pool.Count);
				flashMissions[nextMissionKey] = new MissionModel(pool[index], true);
				pool.RemoveAt(index);
			}
		}
	}
}
