// Stands in for the managed store client's apps part: content ownership, never owned unless a test says so.
using System.Collections.Generic;

namespace ManagedSteam
{
	public class Apps
	{
		private static readonly HashSet<uint> ownedForTests = new HashSet<uint>();

		public bool IsDlcInstalled(uint appId)
		{
			lock (ownedForTests)
			{
				return ownedForTests.Contains(appId);
			}
		}

		public bool IsSubscribedApp(uint appId)
		{
			lock (ownedForTests)
			{
				return ownedForTests.Contains(appId);
			}
		}

		/// <summary>For tests only: marks a content pack as owned (or not) for this process.</summary>
		public static void SetOwnedForTest(uint appId, bool owned)
		{
			lock (ownedForTests)
			{
				if (owned)
				{
					ownedForTests.Add(appId);
				}
				else
				{
					ownedForTests.Remove(appId);
				}
			}
		}
	}
}
