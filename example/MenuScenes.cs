// The host's builders of the menu scenes (Settings, Loading, Success, Options).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Index 0 is North and 1 is South. The same order is used by the map's gold popup and by the
	/// settings arrays.
	/// </summary>
	static readonly string[] s_SideNames = { "North", "South" };
	/// <summary>
	/// The position in this array is the index of each environment's button and sprite in the
	/// settings arrays.
	/// </summary>
	static readonly string[] s_EnvNames = { "Attack", "Weather", "Renfort", "MiniGames" };

	/// <summary>
	/// Unlike the other area registrations, this is an ordinary method, and Register calls it
	/// directly.
	/// </summary>
	static void RegisterMenus()
	{
		StandIn.RegisterScene("Settings", BuildSettings);
		StandIn.RegisterScene("Loading", BuildLoading);
		StandIn.RegisterScene("Success", BuildSuccess);
		StandIn.RegisterScene("Options", BuildOptions);
	}

	static void BuildSettings()
	{
		MainCamera();
		MNU_Settings settings = Make<MNU_Settings>("MNU_Settings", null);
		// The audio source is added on the controller's own object. The clips are named
		// SettingsSfx0 to SettingsSfx2.
		settings.m_audioSrc = settings.gameObject.AddComponent<AudioSource>();
		settings.m_audioArray = Clips("SettingsSfx", 3);

		settings.m_CtrlBtnArray = new UIActionBtn[2];
		settings.m_CtrlPsArray = new PackedSprite[2];
		settings.m_DiffBtnArray = new UIActionBtn[2];
		settings.m_DiffPsArray = new PackedSprite[2];
		// Each side gets a control button and sprite and a difficulty button and sprite, for
		// example "m_CtrlBtnNorth" and "m_DiffPsSouth".
		for (int i = 0; i < 2; i++)
		{
			settings.m_CtrlBtnArray[i] = Btn<UIActionBtn>("m_CtrlBtn" + s_SideNames[i], settings, null, null);
			settings.m_CtrlPsArray[i] = Make<PackedSprite>("m_CtrlPs" + s_SideNames[i], settings);
			settings.m_DiffBtnArray[i] = Btn<UIActionBtn>("m_DiffBtn" + s_SideNames[i], settings, null, null);
			settings.m_DiffPsArray[i] = Make<PackedSprite>("m_DiffPs" + s_SideNames[i], settings);
		}
		settings.m_EnvBtnArray = new UIActionBtn[4];
		settings.m_EnvPsArray = new PackedSprite[4];
		for (int i = 0; i < 4; i++)
		{
			// Index 2, for example, makes "m_EnvBtnRenfort" and "m_EnvPsRenfort".
			settings.m_EnvBtnArray[i] = Btn<UIActionBtn>("m_EnvBtn" + s_EnvNames[i], settings, null, null);
			settings.m_EnvPsArray[i] = Make<PackedSprite>("m_EnvPs" + s_EnvNames[i], settings);
		}
		// These four buttons are kept in no field. Each is wired to the named method on the
		// settings controller.
		Btn<UIActionBtn>("m_HelpBtn", settings, settings, "OnHelpButton");
		settings.m_HelpPs = Make<PackedSprite>("m_HelpPs", settings);
		Btn<UIActionBtn>("m_TransitionBtn", settings, settings, "OnTransitionButton");
		settings.m_TransitionPs = Make<PackedSprite>("m_TransitionPs", settings);
		Btn<UIActionBtn>("m_StartBtn", settings, settings, "OnStartButton");
		Btn<UIActionBtn>("m_BackBtn", settings, settings, "OnBackButton");
	}

	static void BuildLoading()
	{
		MainCamera();
		Make<MNU_Loading>("MNU_Loading", null);
	}

	static void BuildSuccess()
	{
		MainCamera();
		SuccesPopup popup = Make<SuccesPopup>("SuccesPopup", null);
		popup.m_audioSrc = popup.gameObject.AddComponent<AudioSource>();
		popup.m_audioArray = Clips("SuccessSfx", 1);
		popup.m_SuccesList = Make<UIScrollList>("m_SuccesList", popup);
		// The list shows a 900x600 area, and each item prefab below declares a height of 100, so
		// six rows fit in view.
		popup.m_SuccesList.viewableArea = new Vector2(900, 600);

		// The item prefab carries its own UIListItem. The title and description texts get a
		// TranslationScript, and the field stores the prefab's GameObject rather than the
		// component.
		SuccesItem item = Prefab<SuccesItem>("SuccesItem");
		item.gameObject.AddComponent<UIListItem>().height = 100;
		item.m_Ps = Make<PackedSprite>("m_Ps", item);
		item.m_StTitle = Make<SpriteText>("m_StTitle", item);
		item.m_StTitle.gameObject.AddComponent<TranslationScript>();
		item.m_StDesc = Make<SpriteText>("m_StDesc", item);
		item.m_StDesc.gameObject.AddComponent<TranslationScript>();
		popup.m_SuccesItemPrefab = Asset(item, true).gameObject;

		Btn<UIActionBtn>("m_BackBtn", popup, popup, "OnBackButton");
	}

	static void BuildOptions()
	{
		MainCamera();
		MNU_Options options = Make<MNU_Options>("MNU_Options", null);
		options.m_audioSrc = options.gameObject.AddComponent<AudioSource>();
		options.m_audioArray = Clips("OptionsSfx", 3);
		options.gameObject.AddComponent<NetworkView>();
		// The options controller and its NetworkOptInterface point at each other. Both live on the
		// same object, which also has a NetworkView.
		options.m_NetOpt = options.gameObject.AddComponent<NetworkOptInterface>();
		options.m_NetOpt.m_MnuOpt = options;

		Btn<UIActionBtn>("m_MusicBtn", options, options, "OnMusicButton");
		options.m_MusicPs = Make<PackedSprite>("m_MusicPs", options);
		Btn<UIActionBtn>("m_SfxBtn", options, options, "OnSfxButton");
		options.m_SfxPs = Make<PackedSprite>("m_SfxPs", options);
		Btn<UIActionBtn>("m_FullScreenBtn", options, options, "OnFullScreenButton");
		options.m_FullScreenPs = Make<PackedSprite>("m_FullScreenPs", options);
		Btn<UIActionBtn>("m_LangBtn", options, options, "OnLangButton");
		options.m_LangLabel = Make<SpriteText>("m_LangLabel", options);
		options.m_HelpBtn = Btn<UIActionBtn>("m_HelpBtn", options, options, "OnHelpButton");
		options.m_HelpPs = Make<PackedSprite>("m_HelpPs", options);
		Btn<UIActionBtn>("m_CreditsBtn", options, options, "OnCreditsButton");
		options.m_BackBtn = Btn<UIActionBtn>("m_BackBtn", options, options, "OnBackButton");
		options.m_MultiClickInfo = MultiClick(options);

		// The credits panel is built in full and then dismissed. This parks it off screen, so Look
		// and Press ignore it until it is shown.
		options.m_CreditsPanel = Make<UIPanel>("m_CreditsPanel", options);
		options.m_Credits = Make<CreditsScript>("m_Credits", options.m_CreditsPanel);
		options.m_Credits.creditsText = Make<SpriteText>("creditsText", options.m_Credits);
		options.m_CreditsPanel.Dismiss();
	}
}
