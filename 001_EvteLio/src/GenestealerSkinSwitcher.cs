/*
 * Gives every genestealer the same skin, chosen by id. Awake takes the id from the current
 * campaign, or from system settings when the override is on, and calls SetSkin. SetSkin finds the
 * option with that key and pushes its textures to body, biomorph, lower-body and eye renderers
 * through MaterialPropertyBlocks, then recolours both eye lights. Textures load through Resources
 * into static caches shared by all options.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenestealerSkinSwitcher : MonoBehaviour
{
	[System.Serializable]
	public class GenestealerConfigOption 
	{
		public string configKey;

		public string skinTexturePath = "Models/Genestealer/diffuse_";
		public string skinTexture2Path = "Models/Genestealer/diffuse_ noUpperBody";
		public string biomorphTexturePath = "Models/Genestealer/biomorph_diffuse_ noUpperBody";

		public Color eyeColor;

		/// <summary>
		/// Static, so one cached texture of each kind is shared by every option and every switcher
		/// instance.
		/// </summary>
		private static Texture _skinTexture;
		private static Texture _skinTexture2;
		private static Texture _biomorphTexture;

		/// <summary>
		/// Reloads when the requested configKey differs from the last one loaded or the cache is
		/// empty. For example, asking for A, then B, then A loads three times, while repeated
		/// requests for A load once.
		/// </summary>
		public Texture skinTexture { get { if (cachedConfigKey != configKey || _skinTexture == null) { cachedConfigKey = configKey; _skinTexture = Resources.Load(skinTexturePath) as Texture; } return _skinTexture; } }

        public Texture skinTexture2 { get { if (cached2ConfigKey != configKey || _skinTexture2 == null) { cached2ConfigKey = configKey; _skinTexture2 = Resources.Load(skinTexture2Path) as Texture; } return _skinTexture2; } }

        public Texture biomorphTexture { get { if (cached3ConfigKey != configKey || _biomorphTexture == null) { cached3ConfigKey = configKey; _biomorphTexture = Resources.Load(biomorphTexturePath) as Texture; } return _biomorphTexture; } }

		private static string cachedConfigKey;
        private static string cached2ConfigKey;
        private static string cached3ConfigKey;
	}

	[SerializeField] List<GenestealerConfigOption> options;
	[SerializeField] Material genestealerMat;
	[SerializeField] List<Renderer> bodyRenderers;

	[SerializeField] Material noUpperBodyMat;
	[SerializeField] Renderer noUpperBodyRenderer;

	[SerializeField] List<Material> biomorphMats;
	[SerializeField] List<Renderer> eyesRenderers;
	[SerializeField] List<Renderer> biomorphRenderers;
	[SerializeField] Light EyeLight1;
	[SerializeField] Light EyeLight2;


	void Awake()
	{
		string skinId = GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.CurrentCampaign.Data.GenestealerSkinId;

		if (SystemSettings.Instance.OverrideSkinId)
		{
			skinId = SystemSettings.Instance.GenestealerSkinId;
		}

		SetSkin(skinId);
	}

	GenestealerConfigOption GetConfigForKey(string key)
	{
		// An empty id falls back to "spacehulk". An unknown key is logged and returns null, and
		// SetSkin then changes nothing.
		if (key == string.Empty)
		{
			key = "spacehulk";
		}

		foreach(GenestealerConfigOption option in options)
		{
			if (option.configKey == key)
			{
				return option;
			}
		}
		Debug.LW("Genestealer config trying to access unknown config: " + key);
		return null;
	}

	public Material GenestealerMaterial {
		get { return genestealerMat; }
	}


	public void SetSkin(string skinID)
	{
		GenestealerConfigOption config = GetConfigForKey(skinID);

		if (config != null)
		{
			// A property block overrides _MainTex per renderer while keeping the shared material,
			// so skins differ without creating new material instances.
			MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock ();
			propertyBlock.AddTexture ("_MainTex", config.skinTexture);

			foreach (Renderer r in bodyRenderers)
			{
				r.SetPropertyBlock (propertyBlock);
			}

			MaterialPropertyBlock bioPropertyBlock = new MaterialPropertyBlock ();
			bioPropertyBlock.AddTexture ("_MainTex", config.biomorphTexture);

			foreach (Renderer r in biomorphRenderers)
			{
				r.SetPropertyBlock (bioPropertyBlock);
			}

			if (noUpperBodyRenderer != null)
			{
				MaterialPropertyBlock noUpperBodyPropertyBlock = new MaterialPropertyBlock ();
				noUpperBodyPropertyBlock.AddTexture ("_MainTex", config.skinTexture2);
				noUpperBodyRenderer.SetPropertyBlock (noUpperBodyPropertyBlock);
			}

			MaterialPropertyBlock eyesPropertyBlock = new MaterialPropertyBlock ();
			// The highlight colour is read from EyeLight1 before the lights are recoloured below,
			// so the eyes get the light's earlier colour.
			if (EyeLight1 != null) eyesPropertyBlock.AddColor ("_HighlightColor", EyeLight1.color);
			eyesPropertyBlock.AddTexture ("_MainTex", config.skinTexture);
			eyesPropertyBlock.AddTexture ("_EmissionTex", config.skinTexture);

			foreach (Renderer r in eyesRenderers)
			{
				r.SetPropertyBlock (eyesPropertyBlock);
			}

			// Both lights must be assigned; when only one is, neither takes the skin's eye colour.
			if (EyeLight1 != null && EyeLight2 != null)
			{
				EyeLight1.color = config.eyeColor;
				EyeLight2.color = config.eyeColor;
			}

		}
	}
}
