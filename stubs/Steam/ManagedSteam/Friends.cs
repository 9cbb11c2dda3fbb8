// Stands in for the managed store client's overlay calls: the store overlay is not drawn, so they do nothing.
namespace ManagedSteam
{
	public class Friends
	{
		public void ActivateGameOverlayToStore(uint appId)
		{
		}

		public void ActivateGameOverlayToWebPage(string url)
		{
		}
	}
}
