using GarroTix.NetworkedCombatSystem;
using UnityEngine;

/// <summary>
/// Instantiates effect and widget prefabs at a spawn point or on a tile.
/// </summary>
public static class InstantiateHelper
{
	/// <summary>
	/// Instantiates prefab as a child of spawnPoint, placed at the spawn point with its rotation.
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject prefab, Transform spawnPoint)
	{
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		PutUnder(obj.transform, spawnPoint);
		return obj;
	}

	/// <summary>
	/// Instantiates a prefab given by one of its components and returns the clone's component.
	/// </summary>
	public static T InstantiatePrefab<T>(T prefab, Transform spawnPoint) where T : Component
	{
		T obj = Object.Instantiate(prefab) as T;
		PutUnder(obj.transform, spawnPoint);
		return obj;
	}

	/// <summary>
	/// Instantiates prefab at a world position and rotation, under parent when one is given.
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
	{
		GameObject obj = Object.Instantiate(prefab, position, rotation) as GameObject;
		if (parent != null)
		{
			obj.transform.parent = parent;
		}
		return obj;
	}

	/// <summary>
	/// Instantiates prefab on the tile's object position and destroys it after lifeTime seconds.
	/// </summary>
	public static GameObject InstantiatePrefabLimited(GameObject prefab, float lifeTime, SHTileModel tile)
	{
		GameObject obj = InstantiatePrefab(prefab, null, tile.View.GetObjectPosition(), prefab.transform.rotation);
		Object.Destroy(obj, lifeTime);
		return obj;
	}

	private static void PutUnder(Transform obj, Transform spawnPoint)
	{
		obj.parent = spawnPoint;
		obj.localPosition = Vector3.zero;
		obj.localRotation = Quaternion.identity;
	}
}
