/*
 * Keeps one campaign's progress: a mission model for every mission in the campaign data, keyed by
 * mission key, plus flash missions attached to those missions, the order in which missions were
 * completed, and which mission is current or in play. CompleteMission drives most state changes.
 * It marks the mission done, adds it to the path, applies its lock, unlock and partial-unlock
 * lists, and then locks and hides the flash missions of the previous current mission. Missions are
 * found by key or by hash index, checking main missions before flash missions. Only the campaign
 * key is stored, and the campaign data is looked up again through MissionController each time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.Model
{
[Serializable]
public sealed class CampaignModel : ISerializable {
	[CustomSerializedAttribute]
	private Dictionary<string, MissionModel> missions = new Dictionary<string, MissionModel>();

  [CustomSerializedAttribute]
  private List<string> missionsPath = new List<string>();
  /// <summary>
  /// Only link to the campaign data; Data resolves it on every access.
  /// </summary>
  private string campaignKey;
  /// <summary>
  /// Hash index of the last completed mission, or -1 before any completion; CompleteMission reads
  /// it as the previous mission and then overwrites it.
  /// </summary>
  private int currentMission = -1;
  /// <summary>
  /// Hash index of the mission being played, set by SetInGameMission; CompleteInGameMission ignores
  /// values of 0 or below.
  /// </summary>
  private int inGameMission = -1;
  private bool storyBriefingShown;
  private bool storyDebriefingShown;
  private bool lastMissionCompleted;
  /// <summary>
  /// A value of -1 means both squads, per HasBothSquads.
  /// </summary>
  private int inGameSquadIndex = 0;
  public bool missionsUnlockedDEBUG = false;

  /// <summary>
  /// InitMissions reads Data, so the key must be set first and must resolve through
  /// MissionController at this point.
  /// </summary>
  public CampaignModel(CampaignData campaign) {
    campaignKey = campaign.CampaignKey;
    InitMissions();
	}

  /// <summary>
  /// The dictionary and path list are read back under the names "missions" and "missionsPath",
  /// which must match GetObjectData.
  /// </summary>
  private CampaignModel(SerializationInfo info, StreamingContext context) {
    SerializationHelper.Deserialize(this, info, context);
    missions   = SerializationHelper.DeserializeDictionary<string, MissionModel>(info, "missions");
    missionsPath = SerializationHelper.DeserializeList<string>(info, "missionsPath");
  }

  public void GetObjectData(SerializationInfo info, StreamingContext context) {
    SerializationHelper.Serialize(this, info, context);
    SerializationHelper.SerializeDictionary<string, MissionModel>(info, "missions", missions);
    SerializationHelper.SerializeList<string>(info, "missionsPath", missionsPath);
  }

  private void InitMissions() {
    currentMission = -1;
		// Dictionary.Add throws on a duplicate mission key.
		foreach (MissionData mission in Data.Missions.Values) {
			missions.Add (mission.MissionKey, new MissionModel(mission, false));
		}

    // Flash missions come from a separate campaign named by FlashMissionCampaignKey, and only when
    // that key is not empty.
    if (Data.FlashMissionCampaignKey != string.Empty) {
      CampaignData flashingCampaignsData = MissionController.Instance.GetCampaign(Data.FlashMissionCampaignKey);
      // One list instance is passed to each mission in turn; once it is empty, a warning is logged
      // and the remaining missions get no flash missions.
      List<MissionData> missionsFromFlash = new List<MissionData>(flashingCampaignsData.Missions.Values);

      foreach (MissionModel mission in missions.Values) {
        if (missionsFromFlash.Count == 0) {
          Debug.LW ("Not enough flashmissions available in " + Data.FlashMissionCampaignKey);
          return;
        }
        mission.InitFlashMissions(missionsFromFlash);
      }
    }
  }

  /// <summary>
  /// Collects uncompleted missions but drops those that are locked and already visited; locked
  /// missions that were never visited stay in.
  /// </summary>
  private List<MissionModel> GetAvailableMissions() {
    List<MissionModel> resultMissions = new List<MissionModel>();
    int numberOfAvailableMissions = 0;
    foreach (MissionModel mission in missions.Values) {
      if (mission.Completed) {
        continue;
      }

      if (mission.Unlocked) {
        numberOfAvailableMissions++;
      }

      if (mission.Unlocked == false && mission.Visited) { //unlocked can change behind the scenes by alternative unique paths
        continue;
      }

      resultMissions.Add(mission);
    }

    // If no uncompleted mission is unlocked, the result is empty even when locked, unvisited
    // missions exist, so CampaignProgress reports 1.0.
    if (numberOfAvailableMissions == 0) {
      return new List<MissionModel>();
    }

    return resultMissions;
  }

  public MissionModel InGameMission {
    get { return GetMainOrFlashMission(inGameMission); }
  }

	public Dictionary<string, MissionModel> Missions {
		get { return missions; }
	}

	public CampaignData Data {
		get { return MissionController.Instance.GetCampaign(campaignKey); }
	}

  public MissionModel CurrentMission {
    get { return GetMainOrFlashMission(currentMission); }
  }

  public int InGameSquadIndex { get { return inGameSquadIndex; } }

  public bool StoryBriefingShown {
    get { return storyBriefingShown; }
    set { storyBriefingShown = value; }
  }

  public bool StoryDebriefingShown {
    get { return storyDebriefingShown; }
    set { storyDebriefingShown = value; }
  }

  public bool LastMissionCompleted { get { return lastMissionCompleted; } }

  public bool HasBothSquads() {
    return (inGameSquadIndex == -1);
  }

  public void SetInGameSquadIndex(int index) {
    inGameSquadIndex = index;
  }

  public void SetInGameMission(int missionHashIndex) {
    inGameMission = missionHashIndex;
  }

	public void CompleteMission(int missionHashIndex) {
    MissionModel completedMission = GetMainOrFlashMission(missionHashIndex);

    if (completedMission == null) {
      Debug.LW("Mission index:" + missionHashIndex + " not found in the campaign!");
      return;
    }

    completedMission.CompleteMission();

    TrackMissionToPath(completedMission);

    // The last main mission has MissionId equal to the mission count minus one; with 5 missions
    // that is id 4.
    if (completedMission.IsFlashMission == false && completedMission.Data.MissionId == Data.Missions.Count - 1) { //last mission of campaign
      lastMissionCompleted = true;
    }

    // Locks are applied before unlocks, so a key in both lists ends up unlocked. Locked missions
    // are also hidden unless already completed.
    foreach (string missionKeyToLock in completedMission.Data.MissionLocks) {
      MissionModel mission = GetMission(missionKeyToLock);
      mission.SetMissionUnlockState(false);
      if (mission.Completed == false) {
        mission.Hide();
      }
    }

    foreach (string missionKeyToUnlock in completedMission.Data.MissionUnlocks) {
      GetMission(missionKeyToUnlock).SetMissionUnlockState(true);

      // Also unlocks the completed mission's flash mission that leads to this key, if there is
      // one.
      MissionModel flashMission = completedMission.GetFlashMissionTo(missionKeyToUnlock);
      if (flashMission != null) {
        flashMission.SetMissionUnlockState(true);
      }
    }

    foreach (string missionPartialKeyToUnlock in completedMission.Data.UnlockParts) {
      GetMission(missionPartialKeyToUnlock).SetMissionPartialUnlockState(completedMission.MissionKey);
    }

    // currentMission still holds the previous completion here. All of that mission's flash
    // missions are locked, and hidden unless completed, because only one alternative may be taken.
    if (currentMission != -1) { //disable concurrent flash missions of the current mission - only one option met
      MissionModel mission = GetMission(currentMission);
      if (mission != null) {
        MissionModel usedMission = null;
        foreach (KeyValuePair<string, MissionModel> flashMission in mission.FlashMissions) {

          // Records the main mission keyed by the flash entry that was just completed.
          if (flashMission.Value == completedMission) {
            usedMission = GetMission(flashMission.Key);
          }

          flashMission.Value.SetMissionUnlockState(false);
          if (flashMission.Value.Completed == false) {
            flashMission.Value.Hide();
          }
        }

        // When a flash mission was completed, every mission the previous mission unlocks is hidden
        // except the one that flash mission was keyed to.
        if (completedMission.IsFlashMission) {
          foreach (string missionKeyToUnlock in mission.Data.MissionUnlocks) {
            MissionModel m = GetMission(missionKeyToUnlock);
            if (m == usedMission) {
              continue;
            }

            m.Hide();
          }
        }
      }
    }

		// This becomes the previous mission for the next call.
		currentMission = missionHashIndex;
	}

  /// <summary>
  /// Records the path on WorldModel's current campaign, not necessarily on this instance.
  /// </summary>
  private void TrackMissionToPath(MissionModel model) {
    if (model == null) {
      return;
    }

    CampaignModel campaign = WorldModel.Instance.CurrentCampaign;
    campaign.TrackMissionPath(model.Data.MissionKey);
  }

  /// <summary>
  /// Duplicate keys are ignored, so each key keeps the position of its first completion.
  /// </summary>
  public void TrackMissionPath(string key) {
    if (missionsPath == null) {
      return;
    }

    if (missionsPath.Contains(key) == false) {
      missionsPath.Add(key);
    }
  }

  /// <summary>
  /// Returns the neighbours of the key's first occurrence. With path [A,B,C], B gives [A,C], A
  /// gives [B], and an absent key gives an empty list.
  /// </summary>
  public List<string> GetMissionPathConnections(string key) {
    List<string> lst = new List<string>();

    if (missionsPath == null) {
      return lst;
    }

    for (int i = 0; i < missionsPath.Count; i++) {
      string mis = missionsPath[i];
      if (mis == key) {
        if (i > 0) {
          lst.Add(missionsPath[i-1]);
        }
        if (i < missionsPath.Count - 1) {
          lst.Add(missionsPath[i+1]);
        }
        break;
      }
    }

    return lst;
  }

  public void CompleteInGameMission() {
    if (inGameMission > 0) {
      CompleteMission(inGameMission);
    }
  }

  public MissionModel GetMission(string missionKey) {
    if (missions.ContainsKey(missionKey) == false) {
      return null;
    }
    return missions[missionKey];
  }

  /// <summary>
  /// Linear scan over main missions only; flash missions are searched by GetMainOrFlashMission.
  /// </summary>
  private MissionModel GetMission(int missionHashIndex) {
    foreach (MissionModel mission in Missions.Values) {
      if (mission.HashIndex == missionHashIndex) {
        return mission;
      }
    }

    return null;
  }

  /// <summary>
  /// Checks main missions first, then each main mission's flash missions, and returns null if
  /// neither matches.
  /// </summary>
  public MissionModel GetMainOrFlashMission(int missionHashIndex) {
    MissionModel mission = GetMission(missionHashIndex);
    if (mission != null) {
      return mission;
    }

    foreach (MissionModel missionModel in missions.Values) {
      foreach (MissionModel flashMission in missionModel.FlashMissions.Values) {
        if (flashMission.HashIndex == missionHashIndex) {
          return flashMission;
        }
      }
    }

    return null;
  }

  /// <summary>
  /// Progress is 1 minus available over total; with 10 missions and 4 available that is 1 - 0.4 =
  /// 0.6.
  /// </summary>
  public float CampaignProgress() {
    float total = (float)missions.Count;
    float notCompletedMissions = (float)GetAvailableMissions().Count;
    float campaignProgress = 1.0f - (notCompletedMissions / total);
    return campaignProgress;
  }

  /// <summary>
  /// Objective text is parsed and the in-game mission is recorded before the game starts, so the
  /// completion can be applied later through CompleteInGameMission.
  /// </summary>
  public void StartMission(MissionModel missionModel) {
    missionModel.Data.ParseObjectiveText();
    WorldModel.Instance.CurrentCampaign.SetInGameMission(missionModel.HashIndex);
    GameController.StartSingleGame(missionModel.Data.MissionKey);
  }

  /// <summary>
  /// Sets the debug flag and unlocks every main and flash mission without changing completion.
  /// </summary>
  public void UnlockMissions() {
    missionsUnlockedDEBUG = true;
    foreach (MissionModel mission in missions.Values) {
      mission.SetMissionUnlockState(true);
      foreach (MissionModel flashMission in mission.FlashMissions.Values) {
        flashMission.SetMissionUnlockState(true);
      }
    }
  }
}
}
