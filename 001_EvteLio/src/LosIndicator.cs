using UnityEngine;

/// <summary>
/// The line-of-sight field drawn in front of a unit on overwatch. Its detail follows the quality
/// setting: UpdateQuality reads it again after the video options change.
/// </summary>
public class LosIndicator : MonoBehaviour
{
	/// <summary>
	/// Segments of the field's outline at the lowest and at the highest quality level.
	/// </summary>
	public int minSegments = 8;
	public int maxSegments = 64;

	public int Segments { get; private set; }

	private void Start()
	{
		UpdateQuality();
	}

	public void UpdateQuality()
	{
		int levels = Mathf.Max(QualitySettings.names.Length - 1, 1);
		float t = Mathf.Clamp01(QualitySettings.GetQualityLevel() / (float)levels);
		Segments = Mathf.RoundToInt(Mathf.Lerp(minSegments, maxSegments, t));
	}
}
