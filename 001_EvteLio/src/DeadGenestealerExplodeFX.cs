using UnityEngine;

/// <summary>
/// A genestealer torn apart by the killing blow: the gore effect replaces the body where it
/// stands.
/// </summary>
public class DeadGenestealerExplodeFX : MonoBehaviour
{
	[SerializeField]
	private GameObject explodePrefab;
	[SerializeField]
	private float lifetime = 3.0f;

	public void ExplodeBeforeDeath()
	{
		GameObject fx = explodePrefab != null ? Instantiate(explodePrefab) as GameObject : new GameObject("GenestealerExplode");
		fx.transform.position = transform.position;
		fx.transform.rotation = transform.rotation;
		Destroy(fx, lifetime);
	}
}
