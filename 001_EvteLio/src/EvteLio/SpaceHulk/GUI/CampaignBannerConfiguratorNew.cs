/*
 * Dresses a 3D campaign banner from two inputs: the player's chapter and a banner configuration
 * string. On Start it reads the chapter from WorldModel and the string from PlayerProfile.
 * SetChapter picks the base color, textures and visible pole. SetConfiguration parses the string
 * into shape and headpiece indices, which ApplyConfiguration turns into texture-atlas offsets and
 * head visibility. SetConfiguration can also be called later to restyle the banner without
 * touching the chapter.
 */
namespace EvteLio.SpaceHulk.GUI
{
	using System;

	using UnityEngine;

	using GarroTix.NetworkedCombatSystem.Model;

	public class CampaignBannerConfiguratorNew : MonoBehaviour
	{
		public Renderer baseRenderer;
		public Renderer mainRenderer;
		public Renderer lowerLeftRenderer;
		public Renderer lowerCenterRenderer;
		public Renderer lowerRightRenderer;

		public Renderer bloodAngelsPole;
		public Renderer spaceWolvesPole;

		public GameObject genestealerHead;
		public GameObject broodlordHead;

		public Texture2D bloodAngelsMainTexture;
		public Texture2D bloodAngelsSquareTexture;
		public Texture2D spaceWolvesMainTexture;
		public Texture2D spaceWolvesSquareTexture;
		public Color bloodAngelsColor;
		public Color spaceWolvesColor;

		/// <summary>
		/// SetConfiguration fills these from the configuration string and only ApplyConfiguration
		/// reads them. Each shape index selects one cell of a texture atlas.
		/// </summary>
		private int mainShapeIdx;
		private int lowerLeftShapeIdx;
		private int lowerCenterShapeIdx;
		private int lowerRightShapeIdx;
		private int headpieceIdx;

		/// <summary>
		/// Atlas grid sizes: the lower squares use a 6 by 6 atlas and the main shape a 3 by 2
		/// atlas.
		/// </summary>
		private int lowerNumColumns = 6;
		private int lowerNumRows = 6;
		
		private int mainNumColumns = 3;
		private int mainNumRows = 2;

		/// <summary>
		/// Added to every computed offset, so each atlas lookup is shifted by half a texture
		/// vertically.
		/// </summary>
		private Vector2 mainOffset = new Vector2(0, 0.5f);
		private Vector2 lowerOffset = new Vector2(0, 0.5f);

		/// <summary>
		/// Fields are separated by underscores. SetConfiguration reads fields 1 to 5 in order: main
		/// shape, lower-left, lower-center, lower-right, headpiece.
		/// </summary>
		private string campaignBannerConfig = "0_0_0_0_0_0_0";
		
		private void Start()
		{
			// This check only logs, and execution still goes on to read WorldModel.Instance below.
			if (!WorldModel.IsInitialized) 
			{ 
				Debug.LogError("WorldModel should be initialized at this point!"); 
			}
			SetChapter(WorldModel.Instance.Chapter);
			campaignBannerConfig = PlayerProfile.Instance.CampaignBannerConfig;
			SetConfiguration(campaignBannerConfig);
		}

		public void SetConfiguration(string config)
		{
			campaignBannerConfig = config;
			// A string with fewer than six fields makes data[5] throw IndexOutOfRangeException,
			// and in that case ApplyConfiguration is never reached. A field that fails to parse
			// sets its index to 0 instead of keeping the old value.
			string[] data = campaignBannerConfig.Split('_');

			int.TryParse (data[1], out mainShapeIdx);
			int.TryParse (data[2], out lowerLeftShapeIdx);
			int.TryParse (data[3], out lowerCenterShapeIdx);
			int.TryParse (data[4], out lowerRightShapeIdx);
			int.TryParse (data[5], out headpieceIdx);
			
			ApplyConfiguration();
		}

		public void ApplyConfiguration()
		{
			// Turns a flat index into a cell: idxX is the index mod the column count, and idxY is
			// the column count minus the number of whole rows before the index. Example: index 8
			// gives idxX 2 and idxY 6 - 6/6 = 5, so the offset is (2/6, 5/6 + 0.5).
			float idxModulo = lowerCenterShapeIdx % lowerNumColumns;
			float idxX = idxModulo;
			float idxY = lowerNumColumns - (lowerCenterShapeIdx - idxModulo) / lowerNumColumns;
			lowerCenterRenderer.materials [0].mainTextureOffset = new Vector2((idxX) * (1.0f / lowerNumColumns) + lowerOffset.x, (idxY) * (1.0f / lowerNumRows) + lowerOffset.y);

			idxModulo = lowerLeftShapeIdx % lowerNumColumns;
			idxX = idxModulo;
			idxY = lowerNumColumns - (lowerLeftShapeIdx - idxModulo) / lowerNumColumns;
			lowerLeftRenderer.materials [0].mainTextureOffset = new Vector2((idxX) * (1.0f / lowerNumColumns) + lowerOffset.x, (idxY) * (1.0f / lowerNumRows) + lowerOffset.y);
			
			idxModulo = lowerRightShapeIdx % lowerNumColumns;
			idxX = idxModulo;
			idxY = lowerNumColumns - (lowerRightShapeIdx - idxModulo) / lowerNumColumns;
			lowerRightRenderer.materials [0].mainTextureOffset = new Vector2((idxX) * (1.0f / lowerNumColumns) + lowerOffset.x, (idxY) * (1.0f / lowerNumRows) + lowerOffset.y);

			// Same mapping for the main atlas. Index 4 gives idxX 1 and idxY 3 - 3/3 = 2, so the
			// offset is (1/3, 2/2 + 0.5) = (0.33, 1.5).
			idxModulo = mainShapeIdx % mainNumColumns;
			idxX = idxModulo;
			idxY = mainNumColumns - (mainShapeIdx - idxModulo) / mainNumColumns;
			mainRenderer.materials [0].mainTextureOffset = new Vector2((idxX) * (1.0f / mainNumColumns) + mainOffset.x, (idxY) * (1.0f / mainNumRows) + mainOffset.y);

			// Headpiece 0 hides both heads, 1 shows the genestealer and 2 shows the broodlord. Any
			// other value leaves their current visibility unchanged.
			if (headpieceIdx == 0) 
			{
				genestealerHead.SetActive (false);
				broodlordHead.SetActive (false);
			} 
			else if (headpieceIdx == 1) 
			{
				genestealerHead.SetActive (true);
				broodlordHead.SetActive (false);
			} 
			else if (headpieceIdx == 2) 
			{
				genestealerHead.SetActive (false);
				broodlordHead.SetActive (true);
			}
		}

		public void SetChapter(UnitChapter chapter)
		{
			// Ultramarines reuse the Space Wolves color, textures and pole. Any other chapter only
			// logs and leaves the banner as it was.
			if (chapter == UnitChapter.BloodAngels) 
			{
				// Renderer.material gives this renderer its own material instance, so the color
				// change does not reach other objects that share the asset.
				baseRenderer.material.color = bloodAngelsColor;
				mainRenderer.material.mainTexture = bloodAngelsMainTexture;
				lowerLeftRenderer.material.mainTexture = bloodAngelsSquareTexture;
				lowerRightRenderer.material.mainTexture = bloodAngelsSquareTexture;
				lowerCenterRenderer.material.mainTexture = bloodAngelsSquareTexture;
				bloodAngelsPole.enabled = true;
				spaceWolvesPole.enabled = false;
			} 
			else if (chapter == UnitChapter.SpaceWolves) 
			{
				baseRenderer.material.color = spaceWolvesColor;
				mainRenderer.material.mainTexture = spaceWolvesMainTexture;
				lowerLeftRenderer.material.mainTexture = spaceWolvesSquareTexture;
				lowerRightRenderer.material.mainTexture = spaceWolvesSquareTexture;
				lowerCenterRenderer.material.mainTexture = spaceWolvesSquareTexture;
				bloodAngelsPole.enabled = false;
				spaceWolvesPole.enabled = true;
			}
			else if (chapter == UnitChapter.Ultramarines) 
			{
				baseRenderer.material.color = spaceWolvesColor;
				mainRenderer.material.mainTexture = spaceWolvesMainTexture;
				lowerLeftRenderer.material.mainTexture = spaceWolvesSquareTexture;
				lowerRightRenderer.material.mainTexture = spaceWolvesSquareTexture;
				lowerCenterRenderer.material.mainTexture = spaceWolvesSquareTexture;
				bloodAngelsPole.enabled = false;
				spaceWolvesPole.enabled = true;
			}
			else
			{
				Debug.LogError("CampaignBanner: unhandled chapter " + chapter);
			}
		}
	}
}
