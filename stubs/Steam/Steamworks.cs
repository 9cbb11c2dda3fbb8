// Stands in for the engine-side host of the store client: holds SteamInterface and runs its callbacks each frame.
using ManagedSteam;
using UnityEngine;

public class Steamworks : MonoBehaviour
{
	private static Steam steamInterface;

	/// <summary>
	/// The store client. The stand-in's store is always running: the first read starts it, together with
	/// the object whose Update delivers its callbacks.
	/// </summary>
	public static Steam SteamInterface
	{
		get
		{
			if (steamInterface == null)
			{
				steamInterface = new Steam();
				GameObject host = new GameObject("Steamworks");
				host.AddComponent<Steamworks>();
				DontDestroyOnLoad(host);
			}
			return steamInterface;
		}
	}

	private void Update()
	{
		if (steamInterface != null)
		{
			steamInterface.Update();
		}
	}
}
