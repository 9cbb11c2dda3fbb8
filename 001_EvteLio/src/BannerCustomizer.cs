/*
 * Lets the user pick one tile out of a shared atlas texture for each of three lower banner slots,
 * and applies fixed textures to the main and frame renderers. Awake assigns the textures and shows
 * tile 0 in each lower slot. OnGUI draws three buttons, and each one advances its slot's index,
 * wrapping after the last of the nine tiles. SetLowerImage turns an index into a texture offset.
 * Each renderer is read through Renderer.material, which gives that renderer its own material
 * instance, so an offset on one slot leaves the others untouched.
 */
using UnityEngine;

public class BannerCustomizer : MonoBehaviour {

	public Renderer lowerLeftRenderer;
	public Renderer lowerCenterRenderer;
	public Renderer lowerRightRenderer;
	
	public Renderer mainRenderer;
	public Renderer frameRenderer;
	
	public Texture lowerTexture;
	public Texture mainTexture;
	public Texture frameTexture;

	/// <summary>
	/// Tile indices for the three lower slots; they start at 0 and OnGUI keeps them in 0..8 for the
	/// 3×3 grid.
	/// </summary>
	private int lowerLeftIdx;
	private int lowerCenterIdx;
	private int lowerRightIdx;
	private int lowerNumColumns = 3;
	private int lowerNumRows = 3;
	
	private int mainNumColumns = 3;
	private int mainNumRows = 2;
	
	// Use this for initialization
	void Awake () 
	{
		lowerLeftRenderer.material.mainTexture = lowerTexture;
		lowerCenterRenderer.material.mainTexture = lowerTexture;
		lowerRightRenderer.material.mainTexture = lowerTexture;
		// Textures are set first so the offsets below apply to the atlas.
		SetLowerImage(lowerLeftRenderer, lowerLeftIdx);
		SetLowerImage(lowerCenterRenderer, lowerCenterIdx);
		SetLowerImage(lowerRightRenderer, lowerRightIdx);
		
		mainRenderer.material.mainTexture = mainTexture;
		frameRenderer.material.mainTexture = frameTexture;
	}
	
	void OnGUI () 
	{
		
		GUILayout.BeginArea( new Rect( 0,0,300,400 ) );
		if ( GUILayout.Button ( "Lower Left" ) )
    	{
			lowerLeftIdx++;
			if(lowerLeftIdx >= (lowerNumColumns * lowerNumRows))
			{
				lowerLeftIdx = 0;
			}
			SetLowerImage(lowerLeftRenderer, lowerLeftIdx);
    	}
		
		if ( GUILayout.Button ( "Lower Center" ) )
    	{
			lowerCenterIdx++;
			if(lowerCenterIdx >= (lowerNumColumns * lowerNumRows))
			{
				lowerCenterIdx = 0;
			}
			SetLowerImage(lowerCenterRenderer, lowerCenterIdx);
    	}
		
		if ( GUILayout.Button ( "Lower Right" ) )
    	{
			lowerRightIdx++;
			if(lowerRightIdx >= (lowerNumColumns * lowerNumRows))
			{
				lowerRightIdx = 0;
			}
			SetLowerImage(lowerRightRenderer, lowerRightIdx);
    	}
		GUILayout.EndArea();

	}
	
	void SetLowerImage(Renderer rend, int idx)
	{
		// Maps an index to a grid cell with rows varying fastest: idx 5 gives row 5%3 = 2 and col
		// (5-2)/3 = 1, so the offset is (0.333, 0.667), one third of the texture per cell.
		float row = idx%lowerNumRows;
		float col = (idx - (row%lowerNumRows))/lowerNumColumns;
		Debug.Log(row + "," + col);
		rend.material.mainTextureOffset = new Vector2(col * 0.33333f, row * 0.33333f);
	}
	
	void SetMainImage(int idx)
	{
		float row = idx%mainNumRows;
		float col = (idx - (row%mainNumRows))/mainNumColumns;
		Debug.Log(row + "," + col);
		// Each step moves a third of the texture horizontally and half of it vertically, matching
		// the 3×2 grid sizes.
		mainRenderer.material.mainTextureOffset = new Vector2(col * 0.33333f, row * 0.50f);
	}
	
	void SetFrameImage(int idx)
	{
		// Frame tiles use the lower 3×3 grid sizes.
		float row = idx%lowerNumRows;
		float col = (idx - (row%lowerNumRows))/lowerNumColumns;
		Debug.Log(row + "," + col);
		frameRenderer.material.mainTextureOffset = new Vector2(col * 0.33333f, row * 0.33333f);
	}
	
}
