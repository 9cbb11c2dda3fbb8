/*
 * On Start, samples the FrontMeleeDeath-01 clip at time 1.
 */
using UnityEngine;

public class SampleDeadSM : MonoBehaviour {

	void Start () {
        this.animation.Sample("FrontMeleeDeath-01", 1);
	}	
}
