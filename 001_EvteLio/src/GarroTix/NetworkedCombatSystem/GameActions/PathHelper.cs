/*
 * Computes, for one unit on a tile, which tiles it can move to and each move's cost, facing and
 * action points. SearchForTiles first marks a candidate mask of game tiles within box distance of
 * the action points, following ladders up and down. It then relaxes moves outward from the start
 * tile breadth-first, keeping the lowest cost-plus-estimate score per tile. Depending on the
 * unit's faction, one extra pass adds single-step moves to side or back tiles. All working state
 * lives in fields of one shared instance and is replaced at the start of every SearchForTiles
 * call.
 */
using System;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    public class PathHelper
    {
		/// <summary>
		/// Created on first read of Instance, so every caller shares one object and its search
		/// fields.
		/// </summary>
		private static PathHelper instance;
		private SHUnit unit;

		/// <summary>
		/// Candidate mask indexed by tile Id, sized M*N of the grid; only marked tiles are expanded
		/// by the breadth-first and recursive searches.
		/// </summary>
		private bool[] availableCandidates;

		/// <summary>
		/// Passed unchanged to every EstimateMove call.
		/// </summary>
		private Dictionary<Int32, SHTileModel> losTiles = new Dictionary<Int32, SHTileModel>();
		private GamePathNode startNode;
		/// <summary>
		/// Best node found so far per tile Id; the final output is filtered from it.
		/// </summary>
		private Dictionary<Int32, GamePathNode> nodesList;
		/// <summary>
		/// Holds the score, accumulated cost plus estimate, per tile Id, not the bare cost kept in
		/// the nodes.
		/// </summary>
		private Dictionary<Int32, Double> costs;

		/// <summary>
		/// Called on each node as it is stored by SearchWhile or Search; returning true ends that
		/// search.
		/// </summary>
		public EndConditionDelegate StopCondition;
        public delegate Boolean EndConditionDelegate(GamePathNode node);

		private PathHelper()
		{
		}

		public static PathHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PathHelper();
				}

				return instance;
			}
		}

		/// <summary>
		/// Fills nodes with every reached tile other than startTile whose node AP is at most ap.
		/// The phases must run in this order: the mask gates neighbours in SearchWhile, and costs
		/// must hold the start score of 0 before any relaxation compares against it. The faction
		/// passes reuse costs, so they replace a tile's node only when their score beats the
		/// breadth-first one.
		/// </summary>
		public void SearchForTiles(SHTileModel startTile, SHUnit unit, Int32 ap, UnitDirections unitDir, Boolean freeTurn, 
			Dictionary<Int32, SHTileModel> losTiles, out Dictionary<Int32, GamePathNode> nodes)
		{
			this.losTiles = losTiles;
			this.unit = unit;

			SHModel model = SHModel.Instance;

			availableCandidates = new Boolean[model.Grid.M * model.Grid.N];

			for (Int32 i = 0; i < availableCandidates.Length; i++)
			{
				availableCandidates[i] = false;
			}

			GetPathCandidates(startTile, ap);

			costs = new Dictionary<Int32, Double>(availableCandidates.Length);

			SetTileCost(startTile, 0);

			nodesList = new Dictionary<Int32, GamePathNode>();
			nodes = new Dictionary<Int32, GamePathNode>();

			startNode = new GamePathNode(startTile, null, null, 0, 0, 0, TurnType.None, unitDir, freeTurn, false);

			SearchWhile(startNode);
			// Faction2 units other than Blip get the side-and-back pass, Faction1 units the
			// back-only pass; other units and a null unit get neither.
			if (unit != null && unit.Faction == UnitFaction.Faction2 && unit.ClassID != UnitClassID.Blip)
			{
				SearchGS(startNode);
			}

			if (unit != null && unit.Faction == UnitFaction.Faction1)
			{
			    SearchSM(startNode);
			}

			// If StopCondition ended the search early, only the nodes reached so far are filtered.
			foreach (GamePathNode node in nodesList.Values)
			{
				if (node.AP <= ap && node.Tile != startTile)
				{
					nodes[node.Tile.Id] = node;
				}
			}
		}
        
		private void SetTileCost(SHTileModel tile, Double cost)
		{
			costs[tile.Id] = cost;
		}

		/// <summary>
		/// Unscored tiles count as Double.MaxValue, so any smaller score beats them.
		/// </summary>
		private Double GetTileCost(SHTileModel tile)
		{
			Double result;
			if (!costs.TryGetValue(tile.Id, out result))
			{
				return Double.MaxValue;
			}

			return result;
		}

		/// <summary>
		/// Marks tiles using only IsGame and GetBoxDistance, not move costs; whether a move is
		/// really possible is left to EstimateMove. Example: with ap 3, a tile at box distance 2 is
		/// marked, and a ladder on it costs one more point, so the tile above or below is explored
		/// with 0 points left, which marks only that tile.
		/// </summary>
		private void GetPathCandidates(SHTileModel startTile, Int32 ap)
		{
			SHModel model = SHModel.Instance;

			availableCandidates[startTile.Id] = true;

			// With no points left only the tile itself is marked, which also ends the ladder
			// recursion.
			if (ap == 0)
			{
				return;
			}

			CheckLadders(startTile, 0, ap);

			foreach (SHTileModel tmpTile in model.Grid.Tiles)
			{
				if (tmpTile == startTile)
				{
					continue;
				}

				if (!tmpTile.IsGame)
				{
					continue;
				}

				Int32 distance = tmpTile.GetBoxDistance(startTile);
				if (distance <= ap)
				{
					availableCandidates[tmpTile.Id] = true;
					CheckLadders(tmpTile, distance, ap);
				}
			}
		}

		/// <summary>
		/// A ladder step costs one point on top of the distance d already spent, and ap - d - 1
		/// becomes the budget on the other level. Skipping tiles already marked bounds the
		/// recursion.
		/// </summary>
		private void CheckLadders(SHTileModel tile, Int32 d, Int32 ap)
		{
			if (tile.UpTile != null && (d + 1) <= ap)
			{
				if (!availableCandidates[tile.UpTile.Id])
				{
					GetPathCandidates(tile.UpTile, ap - d - 1);
				}
			}

			if (tile.DownTile != null && (d + 1) <= ap)
			{
				if (!availableCandidates[tile.DownTile.Id])
				{
					GetPathCandidates(tile.DownTile, ap - d - 1);
				}
			}
		}

		//Cria a região de busca do deslocamento.
		private void SearchWhile(GamePathNode startNode)
		{
			// Label-correcting breadth-first search: a tile is enqueued again whenever a lower
			// score reaches it, so it may be expanded more than once. Each enqueue for a tile
			// lowers its score and the queue is first-in first-out, so the node written last into
			// nodesList for a tile is its lowest-scored one.
			Boolean isObject = unit != null ? unit.ObjectUnit : false;

			SHModel model = SHModel.Instance;
			GridModel grid = model.Grid;
			Double cost;
			Int32 ap;
			Double estimate;
			TurnType turn;
			UnitDirections direction;
			Boolean goingUp;
			Boolean goingDown;

			List<SHTileModel> nextCandidates = new List<SHTileModel>(9);

			Boolean estimativeIsPossivel;
			Queue<GamePathNode> queue = new Queue<GamePathNode>(availableCandidates.Length);
			queue.Enqueue(startNode);
            while (queue.Count != 0)
            {
				GamePathNode candidate = queue.Dequeue();

				// Overwrites any earlier, higher-scored node for the same tile.
				nodesList[candidate.Tile.Id] = candidate;

				if (StopCondition != null)
				{
					if (StopCondition(candidate))
					{
						// Leaves queued nodes unexpanded; SearchForTiles still runs the faction
						// pass and the filter.
						return;
					}
				}
                
                nextCandidates.Clear();
				SHTileModel tile = candidate.Tile;
				// Gathers the up to eight neighbours that exist, are game tiles and are marked in
				// the mask.
				for (Int32 i = -1; i <= 1; ++i)
				for (Int32 j = -1; j <= 1; ++j)
				{
					if ((i == 0) && (j == 0))
						continue;
					SHTileModel nextTile = grid.GetTile(tile.IPos + i, tile.JPos + j) as SHTileModel;
					if (nextTile == null)
						continue;

					if (!nextTile.IsGame)
						continue;

					if (availableCandidates[nextTile.Id] == false)
						continue;

					nextCandidates.Add(nextTile);
				}

				for (Int32 l = 0; l < nextCandidates.Count; l++)
				{
					SHTileModel nextTile = nextCandidates[l];
					estimativeIsPossivel = GamePathNode.EstimateMove(this.unit, isObject, candidate, nextTile, false, this.losTiles, out cost, out ap, out estimate, out turn, out direction, out goingUp, out goingDown);

					if (!estimativeIsPossivel)
					{
						continue;
					}
					// Example: step cost 1 from a node with Cost 2 and estimate 0.5 gives
					// totalCost 3 and score 3.5, queued only if the tile's stored score is above
					// 3.5.
					Double totalCost = cost + candidate.Cost;
					Double totalScore = totalCost + estimate;
					Double totalScoreHere;
					if (!costs.TryGetValue(nextTile.Id, out totalScoreHere))
					{
						totalScoreHere = Double.MaxValue;
					}

					if (totalScore < totalScoreHere)
					{
						costs[nextTile.Id] = totalScore;
						GamePathNode node = new GamePathNode(nextTile, null, null, totalCost, ap, 
							estimate, turn, direction, goingUp, goingDown);
						queue.Enqueue(node);
					}
				}
			}
		}

		//Cria a região de busca do deslocamento.
		private void Search(GamePathNode startNode)
		{
			// Recursive depth-first form of the same relaxation, with neighbours from
			// GetNextCandidates; each improved tile is explored at once, before its siblings, and
			// StopCondition returning true ends only the current call.
			nodesList[startNode.Tile.Id] = startNode;

			if (StopCondition != null)
			{
				if (StopCondition(startNode))
				{
					return;
				}
			}

			Boolean isObject = unit != null ? unit.ObjectUnit : false;

			List<SHTileModel> nextCandidates = GetNextCandidates(startNode);

			foreach (SHTileModel nextTile in nextCandidates)
			{
				Boolean estimativeIsPossivel = GamePathNode.EstimateMove(this.unit, isObject, startNode, nextTile, false, 
					this.losTiles, out Double cost, out Int32 ap, out Double estimate, 
						out TurnType turn, out UnitDirections direction, out Boolean goingUp, out Boolean goingDown);
				
				if (!estimativeIsPossivel)
				{
					continue;
				}

				Double totalCost = cost + startNode.Cost;

				Double totalScore = totalCost + estimate;

				if (totalScore < GetTileCost(nextTile))
				{
					SetTileCost(nextTile, totalScore);

					GamePathNode node = new GamePathNode(nextTile, 
						null, null, totalCost, ap, estimate, turn, direction, goingUp, goingDown);
					
					Search(node);
				}
			}
		}

		//Cria a região de busca do deslocamento do Grão Senhor simplificado.
		private void SearchGS(GamePathNode startNode)
		{
			// Looks one step from the start with the flag true and ignores the candidate mask, so
			// these tiles need only be game tiles. Nodes go straight into nodesList without
			// further expansion or a StopCondition check.
			List<SHTileModel> grandSeigniorTiles = GetGSSideAndBackTiles(startNode);
			
			Boolean isObject = unit != null ? unit.ObjectUnit : false;

			foreach (SHTileModel nextTile in grandSeigniorTiles)
			{
				Boolean estimativeIsPossivel = GamePathNode.EstimateMove(this.unit, isObject, startNode, nextTile, true, 
					this.losTiles, out Double cost, out Int32 ap, out Double estimate, 
					out TurnType turn, out UnitDirections direction, out Boolean goingUp, out Boolean goingDown);
				
				if (!estimativeIsPossivel)
				{
					continue;
				}

				Double totalCost = cost + startNode.Cost;

				Double totalScore = totalCost + estimate;

				if (totalScore < GetTileCost(nextTile))
				{
					SetTileCost(nextTile, totalScore);

                    GamePathNode node = new GamePathNode(nextTile, null, null, totalCost, ap, estimate, turn, direction, goingUp, goingDown);

					nodesList[nextTile.Id] = node;
				}
			}
		}

		private void SearchSM(GamePathNode startNode)
		{
			// Same single-step pass as SearchGS, limited to tiles behind the start node's facing.
			List<SHTileModel> soldierTiles = GetBackTiles(startNode);

			Boolean isObject = unit != null ? unit.ObjectUnit : false;

			foreach (SHTileModel nextTile in soldierTiles)
			{
				Boolean estimativeIsPossivel = GamePathNode.EstimateMove(this.unit, isObject, startNode, nextTile, true, 
					this.losTiles, out Double cost, out Int32 ap, out Double estimate, 
					out TurnType turn, out UnitDirections direction, out Boolean goingUp, out Boolean goingDown);

				if (!estimativeIsPossivel)
				{
					continue;
				}

				Double totalCost = cost + startNode.Cost;

				Double totalScore = totalCost + estimate;

				if (totalScore < GetTileCost(nextTile))
				{
					SetTileCost(nextTile, totalScore);

					GamePathNode node = new GamePathNode(nextTile, null, null, totalCost, ap, estimate, turn, direction, goingUp, goingDown);

					nodesList[nextTile.Id] = node;
				}
			}
		}

		/// <summary>
		/// Same neighbour filter as the loop in SearchWhile, but tiles come from SHModel.GetTile
		/// instead of the grid.
		/// </summary>
		private List<SHTileModel> GetNextCandidates(GamePathNode candidate)
		{
			SHModel model = SHModel.Instance;
			SHTileModel tile = candidate.Tile;
			List<SHTileModel> candidates = new List<SHTileModel>();
			
			for (Int32 i = -1; i <= 1; ++i)
			for (Int32 j = -1; j <= 1; ++j)
			{
				if ((i == 0) && (j == 0))
					continue;
				SHTileModel nextTile = model.GetTile(tile.IPos + i, tile.JPos + j);
				if (nextTile == null)
					continue;

				if (nextTile.IsGame == false)
					continue;

				if (availableCandidates[nextTile.Id] == false)
					continue;

				candidates.Add(nextTile);
			}

			return candidates;
		}

		private List<SHTileModel> GetGSSideAndBackTiles(GamePathNode candidate)
		{
			SHModel model = SHModel.Instance;
			SHTileModel tile = candidate.Tile;
			List<SHTileModel> candidates = new List<SHTileModel>();

			for (Int32 i = -1; i < 2; ++i)
			{
				for (Int32 j = -1; j < 2; ++j)
				{
					if ((i == 0) && (j == 0))
						continue;
					SHTileModel nextTile = model.GetTile(tile.IPos + i, tile.JPos + j) as SHTileModel;
					if (nextTile == null)
						continue;

					if (nextTile.IsGame == false)
						continue;

					// Classifies the neighbour against the node's facing; kept are back tiles, and
					// straight or diagonal tiles that are not lateral.
					tile.CheckRelation(nextTile, candidate.Direction, out var straight, out var diagonal, out var lateral, out var back);

					if (back || (!lateral && (straight || diagonal)))
					{
						candidates.Add(nextTile);
					}
				}
			}
			
			return candidates;
		}

		/// <summary>
		/// Like GetGSSideAndBackTiles, but keeps only neighbours that CheckRelation reports as
		/// back, and does not consult the candidate mask.
		/// </summary>
		private List<SHTileModel> GetBackTiles(GamePathNode candidate)
		{
			SHModel model = SHModel.Instance;
			SHTileModel tile = candidate.Tile;
			List<SHTileModel> candidates = new List<SHTileModel>();

			for (Int32 i = -1; i < 2; ++i)
			{
				for (Int32 j = -1; j < 2; ++j)
				{
					if ((i == 0) && (j == 0))
						continue;
					SHTileModel nextTile = model.GetTile(tile.IPos + i, tile.JPos + j) as SHTileModel;
					if (nextTile == null)
						continue;

					if (nextTile.IsGame == false)
						continue;

					tile.CheckRelation(nextTile, candidate.Direction, out var straight, out var diagonal, out var lateral, out var back);

					if (back)
					{
						candidates.Add(nextTile);
					}
				}
			}
			
			return candidates;
		}
	}
}
