/*
 * Turns one endless mode mission into whole-number points: a turn limit from a distance, plus
 * points for turns, kills and terminators.
 */
using System;
using UnityEngine;

public static class EndlessModeScore
{
	public const int MaxTurnsDivider = 4 ;
	
	public static int GetMaxTurns(int distance)
	{
		return Mathf.RoundToInt(distance / (float)MaxTurnsDivider) ;
	}
	
	/// <summary>
	/// Example: distance 28 gives maxTurns 7; 10 turns score (14 - 10) * 1000 = 4000, and any count
	/// above 14 scores 0.
	/// </summary>
	public static int GetTurnsScore(int missionTurns, int maxTurns)
	{
		if (missionTurns <= maxTurns * 2)
		{
			return (maxTurns * 2 - missionTurns) * 1000 ;
		}
		
		return 0 ;
	}
	
	public static int GetKillsScore(int killsPoint)
	{
		return Mathf.RoundToInt(killsPoint * 100f) ;
	}

	public static int GetTerminatorsScore(int deployedTerminators, int killedTerminators)
	{
		int score = 0 ;
		score += deployedTerminators ;
		score -= killedTerminators ;
		score = Math.Max(0, score) ;
	
		return Mathf.RoundToInt(score * 1000f) ;
		
	}
}
