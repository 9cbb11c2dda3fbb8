/*
 * Holds the blip settings and running state for a mission. That state is a stack of blip values
 * consumed from the front, plus lurk places keyed by tile id, one for each tile carrying
 * AISpawnMetadata. Init must run once the grid exists, because it rebuilds the stack and
 * repopulates the lurk places from the model's spawn tiles. The settings choose between the usual
 * generated stack and a fixed one, and decide whether an emptied stack counts as an unlimited
 * supply. The two collections are serialized by name, separately from the other fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.Model
{
	[System.Serializable]
	public class GenestealerData : ISerializable
	{
		private bool enabledLurking = false;
		

		[CustomSerialized] 
		private List<int> blipStack = new List<int>();
		[CustomSerialized] 
		private Dictionary<int, LurkPlace> lurkPlaces = new Dictionary<int, LurkPlace>(); 


		private int blipsStart = 2;
		private int blipsGame = 2;

		private bool enabledBlip1 = true;
		private bool enabledBlip2 = true;
		private bool enabledBlip3 = true;

		private bool oneBlipInAreaPerTurn = false;

		private int fixedBlipsCount = 0;
		private int fixedGSCount = 0;

		/// <summary>
		/// Counts how many times a pop has emptied the stack.
		/// </summary>
		private int emptyCount = 0;

		private bool refillStack = true;
		private bool gameOverByGSDead = true;

		private bool hasBroodlord;
		private bool broodlordRevealed;


		protected GenestealerData(SerializationInfo info, StreamingContext context)
		{
			// The helper restores the other fields. The marked collections are read back under the
			// same keys GetObjectData writes, so renaming a key on one side breaks loading.
			SerializationHelper.Deserialize(this, info, context);

			blipStack = SerializationHelper.DeserializeList<int>(info, "blipStack");
			lurkPlaces = SerializationHelper.DeserializeDictionary<int, LurkPlace>(info, "lurkPlaces");
		}

		public GenestealerData()
		{ }

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Serialize(this, info, context);

			SerializationHelper.SerializeList(info, "blipStack", blipStack);
			SerializationHelper.SerializeDictionary(info, "lurkPlaces", lurkPlaces);
		}

		//********************************** Public properties

		public bool HasBroodlord { get { return hasBroodlord; } set { hasBroodlord = value; } }

		public bool BroodlordRevealed { get { return broodlordRevealed; } set { broodlordRevealed = value; } }

		public int BlipsStart { get { return blipsStart; } set { blipsStart = value; } }

		public int BlipsGame { get { return blipsGame; } set { blipsGame = value; } }

		public bool EnabledBlip1 { get { return enabledBlip1; } set { enabledBlip1 = value; } }

		public bool EnabledBlip2 { get { return enabledBlip2; } set { enabledBlip2 = value; } }

		public bool EnabledBlip3 { get { return enabledBlip3; } set { enabledBlip3 = value; } }

		public int FixedBlipsCount { get { return fixedBlipsCount; } set { fixedBlipsCount = value; } }

		public int FixedGSCount { get { return fixedGSCount; } set { fixedGSCount = value; } }

		public bool EnabledLurking
		{
			get { return enabledLurking; }
			set { enabledLurking = value; }
		}

		public bool RefillStack { get { return refillStack; } set { refillStack = value; } }

		public bool GameOverByGSDead { get { return gameOverByGSDead; } set { gameOverByGSDead = value; } }

		public int EmptyCount
		{
			get { return emptyCount; }
		}

		public bool OneBlipInAreaPerTurn { get { return oneBlipInAreaPerTurn; } set { oneBlipInAreaPerTurn = value; } }

		public List<int> BlipStack
		{
			get { return blipStack; }
		}

		public Dictionary<int, LurkPlace> LurkPlaces
		{
			get { return lurkPlaces; }
		}

		//public methods--------------------------------------
		public void Init()
		{
			RegenerateStack();
			lurkPlaces.Clear();

			// Each spawn tile gets a fresh LurkPlace keyed by its tile id and built from its spawn
			// entity's path.
			List<SHTileModel> spawnTiles = SHModel.Instance.GetTilesWithMetaObject<AISpawnMetadata>();
			foreach (SHTileModel t in spawnTiles)
			{
            AISpawnMetadata spawnMeta = t.Meta.FindMetaObject<AISpawnMetadata>();
				lurkPlaces[t.Id] = new LurkPlace(spawnMeta.SpawnEntity.Path);
			}
		}

		public int GetTopBlipCapacity()
		{
			// Peeks at the front without removing it. On an empty stack the List indexer throws
			// ArgumentOutOfRangeException.
			return BlipStack[0];
		}

		public void RegenerateStack()
		{
			blipStack.Clear();

			// Any non-zero fixed count switches to the fixed generator, and the enabled-blip flags
			// are then not used.
			if (fixedGSCount == 0 && fixedBlipsCount == 0)
			{
				blipStack.AddRange(StackGenerator.GenerateUsualStack(enabledBlip1, enabledBlip2, enabledBlip3));
			}
			else
			{
				blipStack.AddRange(GenerateFixedStack());
			}
		}

		public int GetAvailableBlipsCount()
		{
			if(!refillStack)
			{
				return blipStack.Count;
			}
			else
			{
				// int.MaxValue stands for an unlimited supply when refilling is on, and the actual
				// stack size is not consulted.
				return int.MaxValue;
			}
		}

		public int GetBlipFromStack()
		{
			// An empty stack yields -1 without touching emptyCount.
			if (blipStack.Count == 0)
				return -1;

			int index = blipStack[0];
			blipStack.RemoveAt(0);
			// emptyCount rises only on the pop that takes the last value. With a stack of two it
			// goes up once, on the second pop.
			if (blipStack.Count == 0)
				emptyCount++;

			return index;
		}

		private List<int> GenerateFixedStack()
		{
			// There are three cases: blips only, GS only, or both. The extra out list from the
			// blip-only generator is discarded.
			if (fixedBlipsCount > 0 && fixedGSCount == 0)
			{
				List<int> fixedBGsStack;
				return StackGenerator.GenerateFixedBlipsStack(fixedBlipsCount, out fixedBGsStack);
			}

			if (fixedGSCount > 0 && fixedBlipsCount == 0)
			{
				return StackGenerator.GenerateFixedGSStack(fixedGSCount);
			}

			return StackGenerator.GenerateFixedBlipsAndGSStack(fixedBlipsCount, fixedGSCount);
		}

		public int GetRemainingLurkSpace()
		{
			int result = 0;

			foreach (LurkPlace place in lurkPlaces.Values)
			{
				if (!place.IsAvailableToPlace() || !place.IsAvailableToEnterFrom())
				{
					continue;
				}

				// If MaxBlipCount were 3, places holding 1 and 3 blips would add 2 and 0. Places
				// closed for placing or for entering add nothing.
				result += LurkPlace.MaxBlipCount - place.BlipsCount;
			}

			return result;
		}

		public void ClearMustLurkBlips()
		{
			foreach (LurkPlace place in lurkPlaces.Values)
			{
				foreach (SHUnit unit in place.Units)
				{
					unit.MustLurk = false;
				}
			}
		}

		public LurkPlace GetLurkPlace(SHTileModel tile)
		{
			return GetLurkPlace(tile.Id);
		}

		public LurkPlace GetLurkPlace(int tileId)
		{
			LurkPlace place;

			// Returns null for a tile that has no lurk place.
			if (!lurkPlaces.TryGetValue(tileId, out place))
			{
				return null;
			}

			return place;
		}


		public int GetSpawn()
		{
			// The start count applies before the controller's MissionTurn and the game count
			// afterwards. MissionTurn defaults to int.MaxValue there, so unless it is set the
			// result stays blipsStart.
			if (SHTurnController.Instance.TurnsCount < SHTurnController.Instance.MissionTurn)
				return blipsStart;
			else
				return blipsGame;
		}
	}
}
