/*
 * Holds one randomly built endless mode level: its pieces, the map size they span, the seeds, the
 * scores for the current mission, and the totals of earlier missions. Pieces join at the origin
 * facing West and are then moved and connected by other code. RecalculateGrid must run after
 * placement so that indices, M, N and zero-based positions agree. For scoring, call SetMaxTurns
 * and AddObjectivePoints during the mission, then CalculateMissionScore. The pieces list is
 * serialized apart from the other fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
/// <summary>
/// Contains data for endless random generated level
/// </summary>
[Serializable]
public class EndlessModeModel : ISerializable
{
	/// <summary>
	/// Written in GetObjectData and read in the deserializing constructor through the list helpers
	/// under the key "pieces"; both sides must keep that key.
	/// </summary>
	[CustomSerialized]
	private List<PieceModel> pieces = new List<PieceModel>() ;
	/// <summary>
	/// One total per mission, appended by CalculateMissionScore and carried over by
	/// CopyPreviousMissionScores.
	/// </summary>
	private List<int> missionScores = new List<int>();
	
	private string profileName = string.Empty ;
	
	private int firstSeed ;
	private int nextSeed ;
	
	/// <summary>
	/// Row and column extent of the whole map, set only by RecalculateGrid.
	/// </summary>
	private int m ;
	private int n ;
		
	// scoring data
	private int turnsScore ;
	private int killsScore ;
	private int objectivesScore ;
	private int terminatorsScore ;
	private int maxTurns ;
	private int totalScore ;
	private bool complete ;
		
	protected EndlessModeModel(SerializationInfo info, StreamingContext context)
	{
		SerializationHelper.Deserialize(this, info, context) ;
		pieces = SerializationHelper.DeserializeList<PieceModel>(info, "pieces") ;
	}
	
	public EndlessModeModel(string profile, int seed)
	{
		this.firstSeed = seed ;
		this.profileName = profile ;
	}
	
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		SerializationHelper.Serialize(this, info, context) ;
		SerializationHelper.SerializeList<PieceModel>(info, "pieces", pieces) ;
	}
	
	public string ProfileName 
	{
		get
		{
			return profileName ;
		}
	}
	
	public List<PieceModel> Pieces
	{
		get
		{
			return pieces ;
		}
	}
	
	public int M
	{
		get
		{
			return m ;
		}
	}
	
	public int N
	{
		get
		{
			return n ;
		}
	}
	
	public int FirstSeed
	{
		get
		{
			return firstSeed ;
		}
	}
	
	public int NextSeed
	{
		get
		{
			return nextSeed ;
		}
	}
	
	public int TurnsScore
	{
		get
		{
			return turnsScore ;	
		}
	}
	
	public int KillsScore
	{
		get
		{
			return killsScore ;
		}
	}
	
	public int ObjectivesScore
	{
		get
		{
			return objectivesScore ;	
		}
	}
	
	public int TerminatorsScore
	{
		get
		{
			return terminatorsScore ;
		}
	}
	
	public int TotalScore
	{
		get
		{
			return totalScore ;
		}
	}
	
	public bool Complete
	{
		get
		{
			return complete ;
		}
		set
		{
			complete = value ;
		}
	}
	
	public int AllMissionsTotalScore
	{
		get
		{
			int res = 0 ;
			foreach(int score in missionScores)
			{
				res += score ;
			}
			return res ;
		}
	}
	
	public List<int> MissionScores
	{
		get
		{
			return missionScores ;
		}
	}
		
	public PieceModel AddPiece(string pieceName, string id)
	{
		PieceDefinition pieceDefinition = EndlessModeManager.Instance.LoadPieceDefinition(pieceName) ;
		return AddPiece(pieceDefinition, id) ;
	}
	
	public PieceModel AddPiece(PieceDefinition pieceDefinition, string id)
	{	
		PieceModel model = new PieceModel(pieceDefinition, id) ;
		AddPiece(model) ;
		return model ;
	}
	
	/// <summary>
	/// Any earlier placement is dropped: the piece is put at (0,0) facing West, and its Index stays
	/// unset until RecalculateGrid runs.
	/// </summary>
	public void AddPiece(PieceModel model)
	{
		model.Place(0, 0) ;
		model.Rotate(UnitDirections.West) ;
		pieces.Add(model) ;
	}
	
	/// <summary>
	/// Connections are detached before removal; the other pieces keep their old Index values until
	/// RecalculateGrid runs again.
	/// </summary>
	public void RemovePiece(PieceModel piece)
	{
		piece.DetachAllConnections() ;
		pieces.Remove(piece) ;
	}
	
	public bool CheckPieceIntersection(PieceModel piece)
	{
		foreach(PieceModel p in pieces)
		{
			if (piece.Intersects(p))
			{
				return true ;
			}
		}	
		return false ;
	}
	
	public PieceModel GetPieceByWorldTile(GridPoint tile)
	{
		foreach(PieceModel p in Pieces)
		{
			if (p.Intersects(tile))
			{
				return p ;
			}
		}
		return null ;
	}
		
	/// <summary>
	/// Sets each piece index and zero normalizes map
	/// </summary>
	public void RecalculateGrid()
	{
		// The max values start at -1 and the min values at int.MaxValue, so the first piece sets
		// all four; with no pieces, m and n come out as 1 - int.MaxValue.
		int maxI = -1 ;
		int maxJ = -1;
		
		int minI = int.MaxValue ;
		int minJ = int.MaxValue ;
		
		for(int i = 0; i < pieces.Count; i ++)
		{
			PieceModel piece = pieces[i] ;
			piece.Index = i ;
			
			int ip1 = piece.IPos ;
			int jp1 = piece.JPos ;
			
			// Last covered row and column, inclusive. Example: a piece at (2,3) spanning 4 by 2
			// and a piece at (6,1) spanning 3 by 3 give min (2,1) and max (8,4), so m = 7, n = 4,
			// and ZeroNormalize moves them to (0,2) and (4,0).
			int ip2 = piece.IPos + piece.WorldM - 1 ;
			int jp2 = piece.JPos + piece.WorldN - 1 ;
							
			if (minI > ip1)
				minI = ip1 ;
			
			if (minJ > jp1)
				minJ = jp1 ;
				
			if (maxI < ip2)
				maxI = ip2 ;
			
			if (maxJ < jp2)
				maxJ = jp2 ;
		}
		
		m = maxI - minI + 1 ;
		n = maxJ - minJ + 1 ;
		
		ZeroNormalize(minI, minJ) ;
	}
	
	public void GenerateNextSeed()
	{
		nextSeed = EndlessModeBuilder.Instance.Rnd.Next(0, int.MaxValue) ;
	}
	
	public void CalculateMissionScore()
	{
		// Objective points are not reset here, each call appends one more entry, and maxTurns is 0
		// unless SetMaxTurns ran first.
		int missionTurns = Math.Max(0, SHTurnController.Instance.CurrentTurn - 1) ;
		this.turnsScore = EndlessModeScore.GetTurnsScore(missionTurns, maxTurns) ;
		
		int killsPoint = SHModel.Instance.KilledCount(SHModel.Instance.PlayerManagerInstance.GetPlayerByFaction(UnitFaction.Faction1).Id) ;
		this.killsScore = EndlessModeScore.GetKillsScore(killsPoint) ;
		
		this.terminatorsScore = EndlessModeScore.GetTerminatorsScore(SHModel.Instance.DeployedSMCount, SHModel.Instance.KilledSMCount) ;
	
		this.totalScore = turnsScore + killsScore + objectivesScore + terminatorsScore ;
		
		missionScores.Add(totalScore) ;
	}
	
	public void SetMaxTurns(int distance)
	{
		maxTurns = EndlessModeScore.GetMaxTurns(distance) ;
	}

	public void CopyPreviousMissionScores(EndlessModeModel previousModel)
	{
		// A new list is made so that later appends leave the previous model's list unchanged.
		missionScores = new List<int>(previousModel.missionScores) ;
	}
	
	public void AddObjectivePoints(int points)
	{
		objectivesScore += points ;
	}
	
	private void ZeroNormalize(int minI, int minJ)
	{
		GridPoint minPoint = new GridPoint(minI, minJ) ;
		
		foreach(PieceModel p in pieces)
		{
			p.Place(p.Position - minPoint) ;
		}
	}
}
