/*
 * Plays SpawnSound on start and destroys its own GameObject two seconds later.
 */
using UnityEngine;
using System.Collections;

public class TeleportFX : MonoBehaviour {

	public AudioClip SpawnSound;

	// Use this for initialization
	IEnumerator Start ()
	{
		float time = 2;
		AudioHandler.Instance.PlayAudio(SpawnSound);
		yield return new WaitForSeconds(time);
		Destroy(gameObject);
	}
}
