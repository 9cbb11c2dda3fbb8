/*
 * Accepts a PropertyChanged message and does nothing with it.
 */
using UnityEngine;

public class SfxVolumeBar : MonoBehaviour
{
	
	private void PropertyChanged(string propName)
	{
	}
}
