// The hub's banner configurator, as the MainMenu scene file holds it.
using System.Collections.Generic;
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>The banner configurator (part buttons, shape arrows, colour samples, its preview banner) and the personal banner
	/// model, which the configurator updates when it saves; the model stands in the menu's 3D scene (a root, as the terminator
	/// models), not in a screen: the account panels' cloud load finds it by name (GameObject.Find) while the lobby shows. In the hub the screen is left by the hub's main buttons,
	/// and hiding saves; its SaveButton/BackButton (GotoPreviousState) would leave the hub for the main menu.</summary>
	static void BannerScreen(GameScreen hub)
	{
		BannerConfiguratorScreen screen = Child(hub, "BannerConfiguratorScreen", typeof(BannerConfiguratorScreen)).GetComponent<BannerConfiguratorScreen>();
		Set(hub, "bannerCustomizationScreen", screen);
		Label(screen, "Title", "MENU_TEXT_BANNER_TITLE");
		GameObject left = Child(screen, "LeftPanel");
		foreach (string[] b in new[] { new[] { "GuidonsButton", "GUIDONS" }, new[] { "BackgroundsButton", "BACKGROUNDS" }, new[] { "TopImagesButton", "TOP" },
			new[] { "MainPatternImagesButton", "MAINPATTERN" }, new[] { "MainImagesButton", "MAIN" }, new[] { "BorderButton", "BORDER" },
			new[] { "LowerLeftImagesButton", "LOWERLEFT" }, new[] { "LowerMiddleImagesButton", "LOWERMIDDLE" }, new[] { "LowerRightImagesButton", "LOWERRIGHT" } })
			AddButton(left.transform, b[0], "MENU_BUTTON_BANNER_" + b[1], screen, "OnButtonClicked");
		GameObject shapes = Child(screen, "ShapePanel");
		Set(screen, "shapePanel", shapes);
		Set(screen, "prevShapeButton", AddButton(shapes.transform, "PrevShapeButton", "MENU_BUTTON_BANNER_PREV", screen, "OnButtonClicked").gameObject);
		Set(screen, "nextShapeButton", AddButton(shapes.transform, "NextShapeButton", "MENU_BUTTON_BANNER_NEXT", screen, "OnButtonClicked").gameObject);
		GameObject colours = Child(screen, "ColorPanel");
		Set(screen, "colorPanel", colours);
		PersonalBannerConfigurator preview = BannerModel(screen.gameObject, "Banner");
		Set(screen, "banner", preview);
		// one sample per colour; the button's name carries the colour's index after "Color"
		Set(screen, "colorButtons", preview.colors.Select((c, i) =>
		{
			MenuButton button = AddButton(colours.transform, "Color" + i, null, screen, "OnColorSelected");
			Child(button, "colorSample", typeof(UISprite));
			return button.gameObject;
		}).ToList());
		Set(screen, "slaveBanners", new List<PersonalBannerConfigurator> { BannerModel(null, "Banner_Personal") });
		screen.gameObject.SetActive(false);
	}

	/// <summary>A personal banner model: its part renderers (the main one with pattern and emblem materials), its guidons,
	/// colours and atlas textures as many as the unlocks reach; the art is blank placeholders.</summary>
	static PersonalBannerConfigurator BannerModel(GameObject parent, string name)
	{
		PersonalBannerConfigurator banner = Child(parent, name, typeof(PersonalBannerConfigurator)).GetComponent<PersonalBannerConfigurator>();
		foreach (string part in new[] { "base", "top", "main", "border", "lowerLeft", "lowerCenter", "lowerRight" })
		{
			MeshRenderer renderer = Child(banner, part, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			renderer.sharedMaterials = Enumerable.Range(0, part == "main" ? 2 : 1).Select(i => new Material((Shader)null) { name = part + i }).ToArray();
			Set(banner, part + "Renderer", renderer);
		}
		banner.poles = Enumerable.Range(0, 7).Select(i => Child(banner, "Guidon" + i)).ToList();
		banner.colors = Enumerable.Range(0, 13).Select(i => new Color(i / 12f, 0.5f, 1f - i / 12f)).ToList();
		System.Func<string, int, List<Texture>> atlases = (art, count) => Enumerable.Range(0, count).Select(i => (Texture)new Texture2D(1, 1) { name = art + i }).ToList();
		banner.backgroundTextures = atlases("background", 4);
		banner.mainPatternTextures = atlases("mainPattern", 3);
		banner.mainTextures = atlases("main", 16);
		banner.lowerTextures = atlases("lower", 2);
		return banner;
	}
}
