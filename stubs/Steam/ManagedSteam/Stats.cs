// Stands in for the managed store client's stats part: stats and leaderboards in memory, results as callbacks. The store
// keeps the user's stored stats on its side: here in a file (SteamStats.txt) under the engine's persistent data path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ManagedSteam.CallbackStructures;
using static ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public class Stats
	{
		private class Leaderboard
		{
			public LeaderboardHandle Handle;
			public string Name;
			public LeaderboardSortMethod SortMethod;
			public LeaderboardDisplayType DisplayType;
			// Only the local user uploads, so a board holds at most one entry.
			public bool HasEntry;
			public int Score;
			public int[] Details;
		}

		private readonly Steam steam;
		private readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
		private readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
		private Dictionary<string, int> storedIntStats = new Dictionary<string, int>();
		private Dictionary<string, float> storedFloatStats = new Dictionary<string, float>();
		private readonly Dictionary<string, Leaderboard> leaderboardsByName = new Dictionary<string, Leaderboard>();
		private readonly Dictionary<ulong, Leaderboard> leaderboardsByHandle = new Dictionary<ulong, Leaderboard>();
		private ulong nextHandle = 1;

		internal Stats(Steam steam)
		{
			this.steam = steam;
			if (File.Exists(StatsFile))
			{
				foreach (string[] line in File.ReadAllLines(StatsFile).Select(l => l.Split('=')).Where(p => p.Length == 2))
				{
					int value;
					if (int.TryParse(line[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
					{
						intStats[line[0]] = value;
					}
				}
				storedIntStats = new Dictionary<string, int>(intStats);
			}
		}

		private static string StatsFile
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "SteamStats.txt"); }
		}

		public event ResultCallback<LeaderboardFindResult> LeaderboardFindResult;
		public event ResultCallback<LeaderboardScoreUploaded> LeaderboardScoreUploaded;

		// ------------------------------------------------------------------ stats

		public bool SetStat(string name, int value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			intStats[name] = value;
			return true;
		}

		public bool SetStat(string name, float value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			floatStats[name] = value;
			return true;
		}

		/// <summary>False for a stat never set.</summary>
		public bool GetStat(string name, out int value)
		{
			return intStats.TryGetValue(name, out value);
		}

		public bool GetStat(string name, out float value)
		{
			return floatStats.TryGetValue(name, out value);
		}

		/// <summary>Commits the values set so far as the stored ones.</summary>
		public bool StoreStats()
		{
			storedIntStats = new Dictionary<string, int>(intStats);
			storedFloatStats = new Dictionary<string, float>(floatStats);
			File.WriteAllLines(StatsFile, storedIntStats.Select(kv => kv.Key + "=" + kv.Value.ToString(CultureInfo.InvariantCulture)));
			return true;
		}

		/// <summary>The value last committed by StoreStats; false when none was.</summary>
		public bool GetStoredStat(string name, out int value)
		{
			return storedIntStats.TryGetValue(name, out value);
		}

		/// <summary>The stored stats by name: what the store holds of the user's progress (its achievements are reached on them).</summary>
		public IEnumerable<KeyValuePair<string, int>> StoredStats
		{
			get { return storedIntStats; }
		}

		// ------------------------------------------------------------------ leaderboards

		public void FindOrCreateLeaderboard(string name, LeaderboardSortMethod sortMethod, LeaderboardDisplayType displayType)
		{
			Leaderboard board;
			if (!leaderboardsByName.TryGetValue(name, out board))
			{
				board = new Leaderboard();
				board.Handle = new LeaderboardHandle(nextHandle++);
				board.Name = name;
				board.SortMethod = sortMethod;
				board.DisplayType = displayType;
				leaderboardsByName[name] = board;
				leaderboardsByHandle[board.Handle.Value] = board;
			}
			PostFindResult(board);
		}

		public void FindLeaderboard(string name)
		{
			Leaderboard board;
			leaderboardsByName.TryGetValue(name, out board);
			PostFindResult(board);
		}

		public string GetLeaderboardName(LeaderboardHandle leaderboard)
		{
			Leaderboard board;
			return leaderboardsByHandle.TryGetValue(leaderboard.Value, out board) ? board.Name : string.Empty;
		}

		public int GetLeaderboardEntryCount(LeaderboardHandle leaderboard)
		{
			Leaderboard board;
			return leaderboardsByHandle.TryGetValue(leaderboard.Value, out board) && board.HasEntry ? 1 : 0;
		}

		/// <summary>
		/// KeepBest replaces the stored entry only with a better score (higher on a descending board, lower
		/// on an ascending one); ForceUpdate always replaces it.
		/// </summary>
		public void UploadLeaderboardScore(LeaderboardHandle leaderboard, LeaderboardUploadScoreMethod method, int score, int[] details)
		{
			LeaderboardScoreUploaded result = new LeaderboardScoreUploaded();
			result.Leaderboard = leaderboard;
			result.Score = score;
			Leaderboard board;
			if (leaderboardsByHandle.TryGetValue(leaderboard.Value, out board))
			{
				bool better = board.SortMethod == LeaderboardSortMethod.Ascending ? score < board.Score : score > board.Score;
				bool replace = !board.HasEntry || method == LeaderboardUploadScoreMethod.ForceUpdate || better;
				result.Success = true;
				result.GlobalRankPrevious = board.HasEntry ? 1 : 0;
				if (replace)
				{
					board.HasEntry = true;
					board.Score = score;
					board.Details = details == null ? new int[0] : (int[])details.Clone();
					result.ScoreChanged = 1;
				}
				result.GlobalRankNew = 1;
			}
			steam.PostCallback(() =>
			{
				ResultCallback<LeaderboardScoreUploaded> handler = LeaderboardScoreUploaded;
				if (handler != null)
				{
					handler(result, false);
				}
			});
		}

		private void PostFindResult(Leaderboard board)
		{
			LeaderboardFindResult result = new LeaderboardFindResult();
			if (board != null)
			{
				result.Leaderboard = board.Handle;
				result.LeaderboardFound = true;
			}
			steam.PostCallback(() =>
			{
				ResultCallback<LeaderboardFindResult> handler = LeaderboardFindResult;
				if (handler != null)
				{
					handler(result, false);
				}
			});
		}
	}
}
