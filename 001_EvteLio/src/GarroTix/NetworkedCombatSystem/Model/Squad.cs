/*
 * Holds a player's squad: id, name, owning player, deployment flags, chapter, kill count and two
 * unit lists. Game units are serialized by hand under "units", and editor units are left out. Both
 * AddUnit overloads skip units already in their list. The squad can report its living non-object
 * units and whether every free unit has a tile to deploy to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using EvteLio.TXEditor.Units;

using GarroTix.NetworkedCombatSystem;

namespace GarroTix.NetworkedCombatSystem.Model
{
    [Serializable]
    public class Squad : ISerializable  {
	  [CustomSerializedAttribute]
	  private List<SHUnit> units = new List<SHUnit>();

      /// <summary>
      /// Not serialized; the field initializer gives a deserialized squad a fresh empty list.
      /// </summary>
      [NonSerializedAttribute]
      private List<Unit> editorUnits = new List<Unit>();

      /// <summary>
      /// Restores the unit list under the same "units" name that GetObjectData writes.
      /// </summary>
      protected Squad(SerializationInfo info, StreamingContext context) {
        SerializationHelper.Deserialize(this, info, context);
        units = SerializationHelper.DeserializeList<SHUnit>(info, "units");
      }

      /// <summary>
      /// Starts with no units and an empty deploy object id.
      /// </summary>
      public Squad (int id, string name, int playerId) {
        Id   = id;
        Name = name;
        this.playerId = playerId;
        DeployObjectId = string.Empty;
      }

      public void GetObjectData(SerializationInfo info, StreamingContext context) {
        SerializationHelper.Serialize(this, info, context);
        SerializationHelper.SerializeList<SHUnit>(info, "units", units);
      }

      public int    Id   { get; private set; }
      public string Name { get; private set; }
      public string DeployObjectId { get; set; }

      /// <summary>
      /// Falls back to the raw Name when the localizer has no entry for it.
      /// </summary>
      public string LocalizedName {
        get {
          string key = Name;
          return Localizer.ContainsKey(key) ? Localizer.GetText(key) : Name;
        }
      }

      private bool halfTeamDeployMode;
      public bool HalfTeamDeployMode {
        get { return halfTeamDeployMode; }
        set { halfTeamDeployMode = value; }
      }

      private bool delayedDeployMode;
      public bool DelayedDeployMode {
        get { return delayedDeployMode; }
        set { delayedDeployMode = value; }
      }

      private UnitChapter chapter;
      public UnitChapter Chapter {
        get { return chapter; }
        set { chapter = value; }
      }

      private int playerId;
      public int PlayerId {
        get { return playerId; }
      }

      public List<SHUnit> Units {
        get { return units; }
      }

      public List<Unit> EditorUnits {
        get { return editorUnits; }
      }

      private int kills;
      public int Kills {
        get { return kills; }
        set { kills = value; }
      }

      /// <summary>
      /// Duplicates are detected with List.Contains, so the unit type's equality decides what
      /// counts as already added.
      /// </summary>
      public void AddUnit(SHUnit unit) {
        if(!units.Contains(unit)) {
          units.Add(unit);
        }
      }

      public void AddUnit(Unit unit) {
        if(!editorUnits.Contains(unit)) {
          editorUnits.Add(unit);
        }
      }

      /// <summary>
      /// Builds a new list on each call, excluding dead units and units flagged as ObjectUnit.
      /// </summary>
      public List<SHUnit> GetAliveUnits() {
        List<SHUnit> aliveUnits = new List<SHUnit>();

        foreach (SHUnit unit in Units) {
          if (unit.IsDead() == false && unit.ObjectUnit == false) {
            aliveUnits.Add(unit);
          }
        }

        return aliveUnits;
      }

      /// <summary>
      /// Returns false at the first free unit without a deploy tile; units that are not free are
      /// not checked, and an empty squad returns true.
      /// </summary>
      public bool AreAllUnitsPlaced() {
        foreach (SHUnit unit in units) {
          if (unit.IsFree() && unit.TileToDeploy == null) {
            return false;
          }
        }
        return true;
      }
    }
}
