/*
 * Runtime state of one grid tile: the occupying unit, movement and line-of-sight blocking flags,
 * and the level objects on it. It implements ISerializable by passing itself to
 * SerializationHelper and handling the level object list separately under the key levelObjects.
 */
using System;
using System.Collections.Generic;
using GarroTix.Core;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem{

  /// <summary>
  /// Game model tile, contains runtime information about tiles.
  /// </summary>
  [Serializable()]
  public class TileData:ISerializable {
    /// <summary>
    /// -1 marks an unset id and, for unitId, a tile with no unit; IsDefault relies on that value.
    /// </summary>
    protected int id=-1;
    protected int unitId=-1;

    // Does level objects block movement
    protected bool moveBlockedByObject=false;
    // Is there doors in the selected edge blocking movement
    protected bool moveBlockedByDoor=false;
    // Does level objectks block line of sight
    protected bool losBlockedByObject=false;

    [CustomSerializedAttribute]
    protected List<LevelObject> levelObjects=new List<LevelObject>();

    /// <summary>
    /// This is the deserialization constructor of the ISerializable pattern, and its list key must
    /// match the one written in GetObjectData.
    /// </summary>
    protected TileData(SerializationInfo info, StreamingContext context)
    {
      SerializationHelper.Deserialize(this,info,context);
      this.levelObjects=SerializationHelper.DeserializeList<LevelObject>(info,"levelObjects");
    }

    public TileData (int id){
      this.id=id;
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      SerializationHelper.Serialize(this,info,context);
      SerializationHelper.SerializeList(info,"levelObjects",levelObjects);    
    }

    /// <summary>
    /// True only for an empty tile, with no unit, no blocking flag set and no level objects; the id
    /// is not considered.
    /// </summary>
    public virtual bool IsDefault(){
      return  (unitId==-1
          && !moveBlockedByObject
          && !moveBlockedByDoor 
          && !losBlockedByObject
          && levelObjects.Count==0
      );
    }

    /// <summary>
    /// The id is read-only and is fixed by the constructor or by deserialization.
    /// </summary>
    public int Id{
      get {
        return this.id;
      }
    }

    public List<LevelObject> LevelObjects{
      get {
        return this.levelObjects;
      }
      set {
        this.levelObjects=value;
      }
    }

    public bool LosBlockedByObject{
      get {
        return this.losBlockedByObject;
      }
      set {
        this.losBlockedByObject=value;
      }
    }

    public bool MoveBlockedByDoor{
      get {
        return this.moveBlockedByDoor;
      }
      set {
        this.moveBlockedByDoor=value;
      }
    }

    public bool MoveBlockedByObject{
      get {
        return this.moveBlockedByObject;
      }
      set {
        this.moveBlockedByObject=value;
      }
    }

    public int UnitId{
      get {
        return this.unitId;
      }
      set {
        this.unitId=value;
      }
    }
    
  }

}
