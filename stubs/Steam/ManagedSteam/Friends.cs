// Stands in for the managed store client's overlay calls: the store overlay is not drawn; each request is recorded and logged.
using System.Collections.Generic;

namespace ManagedSteam
{
	public class Friends
	{
		/// <summary>The overlay pages asked for in this run, oldest first ("store page of app 0", "web page ...").</summary>
		public static readonly List<string> OverlayRequests = new List<string>();

		public void ActivateGameOverlayToStore(uint appId)
		{
			Record("store page of app " + appId);
		}

		public void ActivateGameOverlayToWebPage(string url)
		{
			Record("web page " + url);
		}

		private static void Record(string page)
		{
			OverlayRequests.Add(page);
			UnityEngine.Debug.Log("Store overlay: " + page);
		}
	}
}
