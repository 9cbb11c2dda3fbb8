// Stands in for the managed store client's overlay calls: the store overlay is not drawn; each request is recorded in the log.
namespace ManagedSteam
{
	public class Friends
	{
		public void ActivateGameOverlayToStore(uint appId)
		{
			UnityEngine.Debug.Log("Store overlay: store page of app " + appId);
		}

		public void ActivateGameOverlayToWebPage(string url)
		{
			UnityEngine.Debug.Log("Store overlay: web page " + url);
		}
	}
}
