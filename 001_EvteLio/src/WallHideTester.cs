/*
 * Test control that sets the renderer-hiding facing from an on-screen list of eight directions or
 * with the Q and E keys.
 */
using UnityEngine;

public class WallHideTester : MonoBehaviour {
	public int cdir = 0;
	
	string[] directions = new string[]{"North", "NortEast", "East", "SouthEast", "South", "SouthWest", "West", "NorthWest"};
	private void OnGUI()
	{
		GUILayout.BeginArea(new Rect(10, 10, 150, 250));
		int newdir = GUILayout.SelectionGrid(cdir, directions, 1);
		if (newdir != cdir) {
			cdir = newdir;
			HideRendererManager.Instance.SetFacingImmediately(newdir);
		}
		GUILayout.EndArea();
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Q)) {
			++cdir;
			// Wraps forward: 7 + 1 = 8 becomes 0.
			cdir %= 8;
			HideRendererManager.Instance.SetFacingImmediately(cdir);
		}
		if (Input.GetKeyUp(KeyCode.E)) {
			--cdir;
			if (cdir < 0) {
				// Wraps backward: 0 - 1 = -1 becomes 7.
				cdir += 8;
			}
			HideRendererManager.Instance.SetFacingImmediately(cdir);			
		}
	}
}
