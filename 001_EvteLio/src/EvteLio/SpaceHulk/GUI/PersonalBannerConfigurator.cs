/*
 * Drives a banner model from a compact config string. SetConfiguration splits the string into
 * per-slot index fields. ApplyConfiguration then turns those fields into one active pole, a color
 * on each renderer's first material, and a texture plus UV offset picked from a grid atlas. When
 * resetSelfOnStart is set, Start loads the player's saved string, so the banner shows the profile
 * banner without any outside call. The index fields are the only state the two steps share, so
 * calling ApplyConfiguration alone redraws whatever was last parsed. The Get...Count methods
 * report how many entries a picker may offer, capped by PersonalBannerUnlocks unless unlockAll is
 * passed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace EvteLio.SpaceHulk.GUI
{
    public class PersonalBannerConfigurator : MonoBehaviour
    {
        /// <summary>
        /// Palette indexed by every ...ColorIdx field, so each color index must be below Count.
        /// </summary>
        public List<Color> colors;
        public Renderer baseRenderer;
        public Renderer topRenderer;
        public Renderer mainRenderer;
        public Renderer borderRenderer;
        public Renderer lowerLeftRenderer;
        public Renderer lowerCenterRenderer;
        public Renderer lowerRightRenderer;
        /// <summary>
        /// Pole variants; after ApplyConfiguration exactly one is left active, chosen by
        /// poleShapeIdx.
        /// </summary>
        public List<GameObject> poles;

        /// <summary>
        /// Background atlases; backgroundAtlasIdx selects one, and each atlas holds
        /// backgroundNumColumns × backgroundNumRows cells.
        /// </summary>
        public List<Texture> backgroundTextures;
        public Texture topTexture;
        /// <summary>
        /// Pattern atlases go on mainRenderer material 0 and mainTextures on material 1, so
        /// mainRenderer needs at least two materials.
        /// </summary>
        public List<Texture> mainPatternTextures;
        public List<Texture> mainTextures;
        public Texture borderTexture;
        /// <summary>
        /// Shared by all three lower slots; each slot picks its own atlas from this list.
        /// </summary>
        public List<Texture> lowerTextures;

        /// <summary>
        /// When true, Start replaces the current config with the one stored in PlayerProfile and
        /// applies it.
        /// </summary>
        public bool resetSelfOnStart = true;
        /// <summary>
        /// Cell grid of each atlas, used to turn a shape index into a column, a row and a UV
        /// offset. Shape indices run across all atlases of a slot, so the grid size also sets how
        /// many shapes each atlas covers, for example 6 × 6 = 36 per lower atlas.
        /// </summary>
        private int backgroundNumColumns = 2;
        private int backgroundNumRows = 1;

        private int lowerNumColumns = 6;
        private int lowerNumRows = 6;

        private int mainPatternNumColumns = 3;
        private int mainPatternNumRows = 2;

        private int mainNumColumns = 3;
        private int mainNumRows = 2;

        private int topNumColumns = 2;
        private int topNumRows = 4;

        /// <summary>
        /// Border and top have no atlas list; they use a single texture, and this constant shift is
        /// added after the grid offset.
        /// </summary>
        private Vector2 borderOffset = new Vector2(0f, 0.75f);
        private int borderNumColumns = 2;
        private int borderNumRows = 8;

        /// <summary>
        /// Added to the computed grid offset of the matching slot; the background gets no such
        /// shift.
        /// </summary>
        private Vector2 topOffset = new Vector2(0f, 0.5f);
        private Vector2 mainPatternOffset = new Vector2(0f, 0.5f);
        private Vector2 mainOffset = new Vector2(0f, 0.5f);
        private Vector2 lowerOffset = new Vector2(0f, 0.5f);

        /// <summary>
        /// Filled by SetConfiguration and read by ApplyConfiguration; a field becomes 0 when its
        /// text does not parse.
        /// </summary>
        private int poleShapeIdx;

        private int backgroundAtlasIdx;
        private int backgroundShapeIdx;
        private int backgroundColorIdx;

        private int topShapeIdx;
        private int topColorIdx;

        private int mainPatternAtlasIdx;
        private int mainPatternShapeIdx;
        private int mainPatternColorIdx;

        private int mainAtlasIdx;
        private int mainShapeIdx;

        private int borderShapeIdx;
        private int borderColorIdx;

        private int lowerLeftAtlasIdx;
        private int lowerLeftShapeIdx;
        private int lowerLeftColorIdx;

        private int lowerCenterAtlasIdx;
        private int lowerCenterShapeIdx;
        private int lowerCenterColorIdx;

        private int lowerRightAtlasIdx;
        private int lowerRightShapeIdx;
        private int lowerRightColorIdx;

        /// <summary>
        /// Last config received; every SetConfiguration call overwrites it.
        /// </summary>
        private string personalBannerConfig = "0_0-0-0_0-0_0-0-0_0-0_0_0-0_0-0-0_0-0-0_0-0-0";

		private void Start()
		{
			if (resetSelfOnStart) {
                personalBannerConfig = PlayerProfile.Instance.PersonalBannerConfig;
                SetConfiguration(personalBannerConfig, false);
            }
		}

        /// <summary>
        /// Layout is nine '_' groups in this order: pole; background (atlas-shape-color); top
        /// (shape-color); main pattern (atlas-shape-color); main (atlas-shape); border
        /// (shape-color); then lower left, lower center and lower right (atlas-shape-color each).
        /// Fewer groups, or fewer '-' parts in a group, throw IndexOutOfRangeException, and groups
        /// past the ninth are ignored. An unparsable number becomes 0, because int.TryParse writes
        /// 0 on failure. For example, "2_1-3-4_..." gives poleShapeIdx 2 and background atlas 1,
        /// shape 3, color 4.
        /// </summary>
        public void SetConfiguration(string config, bool onTopOfAll)
        {
            personalBannerConfig = config;
            string[] configParts = personalBannerConfig.Split('_');
            int.TryParse(configParts[0], out poleShapeIdx);

            string[] backgroundConfigParts = configParts[1].Split('-');
            int.TryParse(backgroundConfigParts[0], out backgroundAtlasIdx);
            int.TryParse(backgroundConfigParts[1], out backgroundShapeIdx);
            int.TryParse(backgroundConfigParts[2], out backgroundColorIdx);

            string[] topConfigParts = configParts[2].Split('-');
            int.TryParse(topConfigParts[0], out topShapeIdx);
            int.TryParse(topConfigParts[1], out topColorIdx);

            string[] patternConfigParts = configParts[3].Split('-');
            int.TryParse(patternConfigParts[0], out mainPatternAtlasIdx);
            int.TryParse(patternConfigParts[1], out mainPatternShapeIdx);
            int.TryParse(patternConfigParts[2], out mainPatternColorIdx);

            string[] mainConfigParts = configParts[4].Split('-');
            int.TryParse(mainConfigParts[0], out mainAtlasIdx);
            int.TryParse(mainConfigParts[1], out mainShapeIdx);

            string[] borderConfigParts = configParts[5].Split('-');
            int.TryParse(borderConfigParts[0], out borderShapeIdx);
            int.TryParse(borderConfigParts[1], out borderColorIdx);

            string[] lowerLeftConfigParts = configParts[6].Split('-');
            int.TryParse(lowerLeftConfigParts[0], out lowerLeftAtlasIdx);
            int.TryParse(lowerLeftConfigParts[1], out lowerLeftShapeIdx);
            int.TryParse(lowerLeftConfigParts[2], out lowerLeftColorIdx);

            string[] lowerCenterConfigParts = configParts[7].Split('-');
            int.TryParse(lowerCenterConfigParts[0], out lowerCenterAtlasIdx);
            int.TryParse(lowerCenterConfigParts[1], out lowerCenterShapeIdx);
            int.TryParse(lowerCenterConfigParts[2], out lowerCenterColorIdx);

            string[] lowerRightConfigParts = configParts[8].Split('-');
            int.TryParse(lowerRightConfigParts[0], out lowerRightAtlasIdx);
            int.TryParse(lowerRightConfigParts[1], out lowerRightShapeIdx);
            int.TryParse(lowerRightConfigParts[2], out lowerRightColorIdx);

            // All parsing finishes before any renderer is touched, so a string that throws
            // mid-parse leaves some fields updated but the banner on screen unchanged.
            ApplyConfiguration(onTopOfAll);
        }

        /// <summary>
        /// Any index beyond its List throws ArgumentOutOfRangeException, which leaves the slots
        /// after it undrawn.
        /// </summary>
        public void ApplyConfiguration(bool onTopOfAll)
        {

            // Every pole is hidden first, so switching poles never leaves two visible.
            foreach (var pole in poles)
            {
                pole.SetActive(false);
            }

            poles[poleShapeIdx].SetActive(true);

            // Only material 0 is tinted. mainRenderer takes its color from mainPatternColorIdx,
            // and its second material is not recolored here.
            baseRenderer.materials[0].SetColor("_Color", colors[backgroundColorIdx]);
            borderRenderer.materials[0].SetColor("_Color", colors[borderColorIdx]);
            lowerCenterRenderer.materials[0].SetColor("_Color", colors[lowerCenterColorIdx]);
            lowerLeftRenderer.materials[0].SetColor("_Color", colors[lowerLeftColorIdx]);
            lowerRightRenderer.materials[0].SetColor("_Color", colors[lowerRightColorIdx]);
            topRenderer.materials[0].SetColor("_Color", colors[topColorIdx]);
            mainRenderer.materials[0].SetColor("_Color", colors[mainPatternColorIdx]);



            // Shape indices are global across atlases: subtracting cells-per-atlas × atlas index
            // gives the cell inside the chosen atlas. Example with the 2 × 1 grid, atlas 1, shape
            // 3: relative 3 − 2 = 1, column 1 % 2 = 1, row 2 − 1 / 2 = 2 (integer division), so
            // the offset is (0.5, 2).
            int backgroundRelativeIdx = backgroundShapeIdx - (backgroundNumRows * backgroundNumColumns * backgroundAtlasIdx);
            float backgroundColumnPosition = backgroundRelativeIdx % backgroundNumColumns;
            float backgroundRowPosition = backgroundNumColumns - (backgroundRelativeIdx / backgroundNumColumns);
            baseRenderer.materials[0].mainTexture = backgroundTextures[backgroundAtlasIdx];
            baseRenderer.materials[0].mainTextureOffset = new Vector2(backgroundColumnPosition * 1f / backgroundNumColumns, backgroundRowPosition * 1f / backgroundNumRows);


            // With a single texture, the shape index is used directly as the cell. Example, shape
            // 5: column 5 % 2 = 1, row 2 − 5 / 2 = 0, so the offset is (0.5, 0 / 8 + 0.75) = (0.5,
            // 0.75).
            float stripColumnPosition = borderShapeIdx % borderNumColumns;
            float stripRowPosition = borderNumColumns - (borderShapeIdx / borderNumColumns);
            borderRenderer.materials[0].mainTexture = borderTexture;
            borderRenderer.materials[0].mainTextureOffset = new Vector2(stripColumnPosition * 1f / borderNumColumns + borderOffset.x, stripRowPosition * 1f / borderNumRows + borderOffset.y);


            // Example with the 6 × 6 grid, atlas 0, shape 8: relative 8, column 8 % 6 = 2, row 6 −
            // 8 / 6 = 5, so the offset is (2/6, 5/6 + 0.5) ≈ (0.333, 1.333).
            int lowerCenterRelativeIdx = lowerCenterShapeIdx - (lowerNumRows * lowerNumColumns * lowerCenterAtlasIdx);
            float lowerCenterColumnPosition = lowerCenterRelativeIdx % lowerNumColumns;
            float lowerCenterRowPosition = lowerNumColumns - (lowerCenterRelativeIdx / lowerNumColumns);
            lowerCenterRenderer.materials[0].mainTexture = lowerTextures[lowerCenterAtlasIdx];
            lowerCenterRenderer.materials[0].mainTextureOffset = new Vector2(lowerCenterColumnPosition * 1f / lowerNumColumns + lowerOffset.x, lowerCenterRowPosition * 1f / lowerNumRows + lowerOffset.y);

            int lowerLeftRelativeIdx = lowerLeftShapeIdx - (lowerNumRows * lowerNumColumns * lowerLeftAtlasIdx);
            float lowerLeftColumnPosition = lowerLeftRelativeIdx % lowerNumColumns;
            float lowerLeftRowPosition = lowerNumColumns - (lowerLeftRelativeIdx / lowerNumColumns);
            lowerLeftRenderer.materials[0].mainTexture = lowerTextures[lowerLeftAtlasIdx];
            lowerLeftRenderer.materials[0].mainTextureOffset = new Vector2(lowerLeftColumnPosition * 1f / lowerNumColumns + lowerOffset.x, lowerLeftRowPosition * 1f / lowerNumRows + lowerOffset.y);

            int lowerRightRelativeIdx = lowerRightShapeIdx - (lowerNumRows * lowerNumColumns * lowerRightAtlasIdx);
            float lowerRightColumnPosition = lowerRightRelativeIdx % lowerNumColumns;
            float lowerRightRowPosition = lowerNumColumns - (lowerRightRelativeIdx / lowerNumColumns);
            lowerRightRenderer.materials[0].mainTexture = lowerTextures[lowerRightAtlasIdx];
            lowerRightRenderer.materials[0].mainTextureOffset = new Vector2(lowerRightColumnPosition * 1f / lowerNumColumns + lowerOffset.x, lowerRightRowPosition * 1f / lowerNumRows + lowerOffset.y);


            // Example with the 3 × 2 grid, atlas 1, shape 7: relative 7 − 6 = 1, column 1, row 3 −
            // 0 = 3, so the offset is (1/3, 3/2 + 0.5) = (0.333, 2).
            int mainPatternRelativeIdx = mainPatternShapeIdx - (mainPatternNumRows * mainPatternNumColumns * mainPatternAtlasIdx);
            float mainPatternColumnPosition = mainPatternRelativeIdx % mainPatternNumColumns;
            float mainPatternRowPosition = (mainPatternNumColumns - (mainPatternRelativeIdx / mainPatternNumColumns));
            mainRenderer.materials[0].mainTexture = mainPatternTextures[mainPatternAtlasIdx];
            mainRenderer.materials[0].mainTextureOffset = new Vector2(mainPatternColumnPosition * 1f / mainPatternNumColumns + mainPatternOffset.x, mainPatternRowPosition * 1f / mainPatternNumRows + mainPatternOffset.y);


            // Same formula as the pattern, but written to material 1, so the pattern and the main
            // graphic are layered on one renderer.
            int mainRelativeIdx = mainShapeIdx - (mainNumRows * mainNumColumns * mainAtlasIdx);
            float mainColumnPosition = mainRelativeIdx % mainNumColumns;
            float mainRowPosition = (mainNumColumns - (mainRelativeIdx / mainNumColumns));
            mainRenderer.materials[1].mainTexture = mainTextures[mainAtlasIdx];
            mainRenderer.materials[1].mainTextureOffset = new Vector2(mainColumnPosition * 1f / mainNumColumns + mainOffset.x, mainRowPosition * 1f / mainNumRows + mainOffset.y);

            // Top uses one texture, like the border. Example, shape 3: column 1, row 2 − 1 = 1, so
            // the offset is (0.5, 1/4 + 0.5) = (0.5, 0.75).
            float topColumnPosition = topShapeIdx % topNumColumns;
			float topRowPosition = topNumColumns - (topShapeIdx / topNumColumns);
			topRenderer.materials[0].mainTexture = topTexture;
			topRenderer.materials[0].mainTextureOffset = new Vector2(topColumnPosition * 1f / topNumColumns + topOffset.x, topRowPosition * 1f / topNumRows + topOffset.y);

        }

        /// <summary>
        /// A locked category stores a negative count in PersonalBannerUnlocks, so without unlockAll
        /// these getters can return a negative number, for example −1.
        /// </summary>
        public int GetPoleCount(bool unlockAll)
        {
            if (unlockAll)
            {
                return poles.Count;
            }

            return Mathf.Min(poles.Count, PersonalBannerUnlocks.Instance.UnlockItemCount(PersonalBannerUnlocks.BannerUnlockCategory.POLE));
        }

        public int GetColorCount(bool unlockAll)
        {
            if (unlockAll)
            {
                return colors.Count;
            }

            return Mathf.Min(colors.Count, PersonalBannerUnlocks.Instance.UnlockItemCount(PersonalBannerUnlocks.BannerUnlockCategory.COLOR));
        }

        public int GetMainPatternTexturesCount(bool unlockAll)
        {
            if (unlockAll)
            {
                return mainPatternTextures.Count;
            }

            return Mathf.Min(mainPatternTextures.Count, PersonalBannerUnlocks.Instance.UnlockItemCount(PersonalBannerUnlocks.BannerUnlockCategory.MAIN_PATTERN));
        }

		public int GetMainTexturesCount(bool unlockAll)
        {
            if (unlockAll)
            {
                return mainTextures.Count;
            }

			return Mathf.Min(mainTextures.Count, PersonalBannerUnlocks.Instance.UnlockItemCount(PersonalBannerUnlocks.BannerUnlockCategory.MAIN));
        }

		/// <summary>
		/// The three lower getters share lowerTextures but each is capped by its own category, so
		/// each slot can have a different number of atlases unlocked.
		/// </summary>
		public int GetLowerLeftTexturesCount(bool unlockAll)
        {
            if (unlockAll)
            {
                return lowerTextures.Count;
            }

			return Mathf.Min(lowerTextures.Count, PersonalBannerUnlocks.Instance.UnlockItemCount(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_LEFT));
        }

        public int GetLowerCenterTexturesCount(bool unlockAll)
        {
            if (unlockAll)
            {
                return lowerTextures.Count;
            }

            return Mathf.Min(lowerTextures.Count, PersonalBannerUnlocks.Instance.UnlockItemCount(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_CENTER));
        }

        public int GetLowerRightTexturesCount(bool unlockAll)
        {
            if (unlockAll)
            {
                return lowerTextures.Count;
            }

            return Mathf.Min(lowerTextures.Count, PersonalBannerUnlocks.Instance.UnlockItemCount(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_RIGHT));
        }

        public int GetBackgroundTexturesCount(bool unlockAll)
        {
            if (unlockAll)
            {
                return backgroundTextures.Count;
            }

            return Mathf.Min(backgroundTextures.Count, PersonalBannerUnlocks.Instance.UnlockItemCount(PersonalBannerUnlocks.BannerUnlockCategory.BACKGROUND));
        }


    }
}
