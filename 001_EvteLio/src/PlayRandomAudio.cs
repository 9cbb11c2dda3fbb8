/*
 * Each frame, while the attached audio is silent, starts it with probability randomFactor.
 */
using UnityEngine;

public class PlayRandomAudio : MonoBehaviour {

	public float randomFactor = 0.01f;
	
	void Update () {
		
		var r = Random.Range(0.0f,1.0f);
		
		if (!audio.isPlaying && r < randomFactor)
		{
			audio.Play();
		}
	}
}
