using UnityEngine;

/// <summary>
/// Measures the text a TextMesh shows.
/// </summary>
public class TextSize
{
	private readonly TextMesh textMesh;

	public TextSize(TextMesh textMesh)
	{
		this.textMesh = textMesh;
	}

	/// <summary>
	/// Width of the shown text in world units, taken from the bounds of its renderer.
	/// </summary>
	public float Width
	{
		get { return textMesh.renderer.bounds.size.x; }
	}
}
