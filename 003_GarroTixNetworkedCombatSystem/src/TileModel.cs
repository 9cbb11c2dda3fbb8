/*
 * Abstract grid tile whose position, id, type, tag and cost are plain fields, while its unit id,
 * blocking flags and level objects live in a TileData object from GameModel. The protected
 * accessors load that data on first use through AssertTileData and, on every write, hand the tile
 * back to GameModel.UpdateTileData. Adding or removing a level object updates the list, saves it
 * and recomputes the three blocking flags. Subclasses supply Distance and PointDistance and may
 * override the neighbour, access and direction logic, and static helpers map and turn
 * UnitDirections values.
 */
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


namespace GarroTix.NetworkedCombatSystem
{
	public abstract class TileModel :  ITile {
        protected MetaObjectsContainer meta;

        /// <summary>
        /// Returns the cached reference without loading it, so it is null until one of the
        /// protected accessors has run.
        /// </summary>
        public TileData TileData { get { return tileData; } }

        public void ClearTileData()
        {
            // Dropping the cached reference makes the next access fetch the data from GameModel
            // again.
            tileData = null;
        }

        public abstract int Distance(TileModel tile);

        public abstract double PointDistance(TileModel tile);


        protected int id = -1;
        protected int iPos = -1;
        protected int jPos = -1;
        protected int type = 0;
        protected string tag = "";
        protected int cost = 0;
	    public TileModel()
        {
	    }

        protected TileData tileData = null;

		protected void AssertTileData()
        {
            if (tileData == null)
            {
                // The data is fetched only when nothing is cached, so one TileData object is
                // reused until ClearTileData runs.
                tileData = GameModel.Instance.GetTileData(this);
			}
		}
	
		protected void SaveTileData()
        {
            GameModel.Instance.UpdateTileData(this);
		}
	
		protected int unitId{
			get  {
                AssertTileData();
				// Each of these protected accessors reads through the cached TileData, and each
				// setter writes the change back at once with SaveTileData.
				return tileData.UnitId;
			} set {
                AssertTileData();
				tileData.UnitId = value;
                SaveTileData();
			}
		}
		
		
		protected bool moveBlockedByObject {
			get {
                AssertTileData();
				return tileData.MoveBlockedByObject;
			}set {
                AssertTileData();
				tileData.MoveBlockedByObject = value;
                SaveTileData();
			}
		}
		
		protected bool moveBlockedByDoor {
			get {
                AssertTileData();
				return tileData.MoveBlockedByDoor;
			} set {
                AssertTileData();
				tileData.MoveBlockedByDoor = value;
                SaveTileData();
			}
		}
		
		protected bool losBlockedByObject { 
			get {
                AssertTileData();
				return tileData.LosBlockedByObject;
			} set {
                AssertTileData();
				tileData.LosBlockedByObject = value;
                SaveTileData();
			}
		}

        public MetaObjectsContainer Meta { get { return meta; } }

		public int IPos {
			get {
				return iPos;
			}
			set {
				iPos = value;
			}
		}

		public int JPos {
			get {
				return jPos;
			}
			set {
				jPos = value;
			}
		}

		public int Id {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public int UnitId {
			get {
				return unitId;
			}
			set {
				unitId = value;
			}
		}

		public int Type {
			get {
				return type;
			}
			set {
				type = value;
			}
		}

		public string Tag {
			get {
				return tag;
			}
			set {
				tag = value;
			}
		}

		public int Cost {
			get {
				return cost;
			}
			set {
				cost = value;
			}
		}

		public bool LosBlockedByObject {get{return losBlockedByObject;}}
		public bool MoveBlockedByObject {get{return moveBlockedByObject;}}
		public bool MoveBlockedByDoor {get{return moveBlockedByDoor;}}

		public virtual void RecalculateObjectBlocks()
        {
			// Resetting through the setters saves each flag, and the loop below then sets them
			// again from the current objects.
			moveBlockedByObject=false;
			moveBlockedByDoor=false;
			losBlockedByObject=false;
            AssertTileData();

			List<LevelObject> objs = tileData.LevelObjects;
			
			foreach (LevelObject obj in objs)
            {
				// A blocking door counts only as a door block and any other blocking object as an
				// object block. Line of sight is judged separately, so one object can set both
				// kinds of flag.
				if (obj.BlockMovement)
                {
					if (obj.IsDoor)
                    {
						moveBlockedByDoor=true;
					} else {
						moveBlockedByObject=true;
					}
				}

				if (obj.BlockLOS)
                {
					losBlockedByObject=true;
				}
			}
		}

		public void PoseUnit(IUnit unit)
        {
            // The unit's tile id is set first, then this tile's unit id, which is saved to
            // TileData.
            unit.SetTileId(id);
			unitId=unit.Id;
		}

		public void RemoveUnit(IUnit unit)
        {
			unit.SetTileId(-1);
			// -1 marks an empty tile, which is the value IsEmpty tests.
			unitId = -1;
		}
		
		
		public void AddLevelObject(LevelObject levelObject)
        {
			// The object is tagged with this tile's Id before it is stored, so Id must already be
			// set.
			levelObject.TileId=Id;
            AssertTileData();
			tileData.LevelObjects.Add(levelObject);
            SaveTileData();
			// Recalculating after saving keeps the flags in step with the new object list.
			RecalculateObjectBlocks();
		}
		
		public void RemoveLevelObject(LevelObject levelObject)
        {
			levelObject.TileId = -1;
            AssertTileData();
			tileData.LevelObjects.Remove(levelObject);
            SaveTileData();
			RecalculateObjectBlocks();
		}
		
		
		public T GetLevelObject<T>()where T:LevelObject
        {
            AssertTileData();
			List<LevelObject> objs =tileData.LevelObjects;
			
			// Returns the first object of type T, or of a subclass, in list order; default(T) is
			// null here because T is a class.
			foreach (LevelObject obj in objs) {
                T found = obj as T;
                if (found != null)
                {
                    return found;
                }
			}

            return default(T);
		}

		public bool IsEmpty()
        {
			return unitId == -1;
		}

		public GameUnit Unit
        {
			get {
				if (IsEmpty()){
					return null;
				} else {
					// The unit is looked up by id in Combat.Model, not in GameModel.
					return Combat.Model.GetUnit(unitId);
				}
			}
        }


        /// <summary>
        /// dest tile from this call
        /// </summary>
        public virtual bool IsAccessible(TileModel dest, int accessFlags)
        {
		    return true;
	    }


        public virtual ArrayList GetNeighbours()
        {
            // The base returns null rather than an empty list; HexTileModel supplies real
            // neighbours.
            return null;
        }

        public virtual void CopyValuesFrom(TileModel otherTile)
        {
            // The unit id goes through TileData and is saved, while tag, position, id and level
            // objects are not copied. The metadata list is new but holds the same entries, and no
            // Added calls are made.
            unitId = otherTile.unitId;
            type = otherTile.type;
            cost = otherTile.cost;
            Meta.FullMetaObjectsList = new List<BaseTileMetadata>(otherTile.Meta.FullMetaObjectsList);
        }

        public virtual double GetRealDistance(TileModel tile)
        {
            return Distance(tile);
        }

        public virtual int GetBoxDistance(TileModel tile)
        {
            return Distance(tile);
        }

        public virtual int GetCost(TileModel tile)
        {
            return 1;
        }

        public virtual bool TestWall(int wallNum)
        {
            return false;
        }


        public virtual UnitDirections GetDirection(TileModel tile)
        {
            TileModel tile1 = this;
            // Tiles are compared by Id, not by reference.
            if (tile1.Id == tile.Id)
            {
                return UnitDirections.None;
            }
            
            int di = tile.IPos - tile1.IPos;
            int dj = tile.JPos - tile1.JPos;


            if(di == 0)
            {
                if(dj < 0)
                {
                    return UnitDirections.West;
                } else {
                    return UnitDirections.East;
                }
            } 
            if(dj == 0) {
                if (di < 0)
                {
                    return UnitDirections.North;
                }
                else
                {
                    return UnitDirections.South;
                }
            } 
            // dj is converted to double so the ratio keeps its fraction. Example: di = 1, dj = 2
            // gives atan 0.5, about 26.6 degrees, so East; di = 2, dj = 1 gives about 63.4
            // degrees, so South. An exact diagonal at 45 degrees counts as horizontal.
            double devision = di / Convert.ToDouble(dj);
            double spiral = Math.Atan(devision);
            double angle = Math.Abs(spiral * 360 / (2 * Math.PI));
            if(angle <= 45) {
                    // horizontal
                    if(dj > 0) {
				        return UnitDirections.East;
                    } else {
				        return  UnitDirections.West;
                    }
            }


            // vertical
            if (di > 0)
            {
                return  UnitDirections.South;
            }
            else
            {
                return UnitDirections.North;
            }

        }

        public virtual UnitDirections8 GetDirection8(TileModel tile)
        {
            TileModel tile1 = this;
            if (tile1.Id == tile.Id)
            {
                return UnitDirections8.None;
            }

            int di = tile.IPos - tile1.IPos;
            int dj = tile.JPos - tile1.JPos;


            if (di == 0)
            {
                if (dj < 0)
                {
                    return UnitDirections8.West;
                }
                else
                {
                    return UnitDirections8.East;
                }
            }
            if (dj == 0)
            {
                if (di < 0)
                {
                    return UnitDirections8.North;
                }
                else
                {
                    return UnitDirections8.South;
                }
            }

            // Any offset off the two axes becomes a diagonal by sign alone, whatever the ratio.
            // Example: di = 1, dj = 5 gives SE.
            if (di > 0 && dj > 0)
            {
                return UnitDirections8.SE;
            }

            if (di > 0 && dj < 0)
            {
                return UnitDirections8.SW;
            }


            if (di < 0 && dj < 0)
            {
                return UnitDirections8.NW;
            }

            if (di < 0 && dj > 0)
            {
                return UnitDirections8.NE;
            }
            
            return UnitDirections8.None;
        }

		public static double GetDirectionAngle(UnitDirections dir)
        {
		    // Four-way directions are first converted by GameUnit.DirToDir8.
		    return GetDirectionAngle(GameUnit.DirToDir8(dir));
	    }
	
		public static double GetDirectionAngle(UnitDirections8 dir)
        {
            double res = 0d;

            // East is 0 and angles grow toward South at 90, following i increasing southward; any
            // other value, including None, gives 0.
            if (dir == UnitDirections8.North)
            {
                res = 270f;
            } else if(dir == UnitDirections8.South) {
                res = 90f;
            } else if (dir == UnitDirections8.West)
            {
                res = 180f;
            } else if(dir == UnitDirections8.East) {
                res = 0f;
            } else if(dir == UnitDirections8.SE) {
                res = 45f;
            } else if(dir == UnitDirections8.SW) {
                res = 135f;
            } else if(dir == UnitDirections8.NW) {
                res = 225f;
            } else if(dir == UnitDirections8.NE) {
                res = 315f;
            }

		    return res;
	    }

		public static UnitDirections GetOppositeDirection(UnitDirections dir)
        {
            if (dir == UnitDirections.East)
            {
                return UnitDirections.West;
            }
            if (dir == UnitDirections.West)
            {
                return UnitDirections.East;
            }
		
            if (dir == UnitDirections.North)
            {
                return UnitDirections.South;
            }
            if (dir == UnitDirections.South)
            {
                return UnitDirections.North;
            }
            // None and any other value give None, so Turn180 returns None for them as well.
            return UnitDirections.None;
        }

		public static UnitDirections TurnLeft(UnitDirections dir)
        {
            if (dir == UnitDirections.None)
            {
			    return 	UnitDirections.None;
		    }
		    // The four directions are treated as the integer cycle 0 to 3: TurnLeft steps up and
		    // wraps 3 to 0, and TurnRight steps down and wraps 0 to 3.
		    int d = (int)dir;
		    d++;
		    if(d > 3) {
			    d = 0;
		    }
            return (UnitDirections)d;
        }

		public static UnitDirections TurnRight(UnitDirections dir) {
            if (dir == UnitDirections.None)
            {
			    return 	UnitDirections.None;
		    }
		    int d = (int)dir;
		    d--;
		    if(d < 0) {
			    d = 3;
		    }
            return (UnitDirections)d;
		    
	    }

		public static UnitDirections Turn180(UnitDirections dir)
        {
            return GetOppositeDirection(dir);
	    }
	}
}
