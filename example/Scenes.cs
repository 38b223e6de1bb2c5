// The host's scene builders: each creates a scene's controller and the objects its fields name,
// blank placeholders named after the field and wired as the editor would wire them.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers every scene builder, then builds the AssetHolder and GameConfig prefabs right
	/// away. The registrations of the other areas come from their own partial files.
	/// </summary>
	public static void Register()
	{
		StandIn.RegisterScene("Title", BuildTitle);
		RegisterMenus();
		RegisterMap();
		RegisterEnding();
		RegisterBattle();
		RegisterTrainAttack();
		RegisterFortCapture();
		RegisterFacebook();
		StandIn.RegisterResource("AssetHolder", AssetHolderPrefab());
		StandIn.RegisterResource("GameConfig", Asset(Prefab<GameConfig>("GameConfig"), true));
	}

	// Each scene area's builders, in the file of its area.
	static partial void RegisterMap();
	static partial void RegisterEnding();
	static partial void RegisterBattle();
	static partial void RegisterTrainAttack();
	static partial void RegisterFortCapture();
	static partial void RegisterFacebook();

	// A prefab's root, built outside a scene: inactive until Asset, so it gets no Awake.
	static T Prefab<T>(string sName) where T : Component
	{
		GameObject go = new GameObject(sName);
		go.active = false;
		return go.AddComponent<T>();
	}

	// Takes the finished prefab out of the scene; its instances are active unless bActive is false.
	static T Asset<T>(T comp, bool bActive) where T : Component
	{
		// The object is made a prefab first, and then its whole hierarchy, including children
		// added with Make, is set to bActive. HelpPopup is the one holder popup finished inactive.
		StandIn.MakePrefab(comp.gameObject);
		comp.gameObject.SetActiveRecursively(bActive);
		return comp;
	}

	/// <summary>
	/// Created on the first SpriteText that Make builds, and then shared by every later one.
	/// </summary>
	static TextAsset s_Font;

	// A placeholder object; a text gets the blank font every text of the scenes has.
	public static T Make<T>(string sName, Component parent) where T : Component
	{
		GameObject go = new GameObject(sName);
		// A null parent leaves the new object at the scene root.
		if (parent != null) go.transform.parent = parent.transform;
		T comp = go.AddComponent<T>();
		// For any T that is not a SpriteText, the cast yields null and the font step is skipped.
		SpriteText st = comp as SpriteText;
		if (st != null)
		{
			if (s_Font == null)
			{
				s_Font = new TextAsset();
				s_Font.name = "Edmunds_32";
			}
			st.font = s_Font;
		}
		return comp;
	}

	/// <summary>
	/// Both the script and the method name may be null, and many buttons here are wired that way.
	/// </summary>
	public static T Btn<T>(string sName, Component parent, MonoBehaviour script, string sMethod) where T : UIButton
	{
		T btn = Make<T>(sName, parent);
		btn.scriptWithMethodToInvoke = script;
		btn.methodToInvoke = sMethod;
		return btn;
	}

	/// <summary>
	/// The clips are named sName followed by the index, for example "Amb0" to "Amb4". A count of 0
	/// gives an empty array.
	/// </summary>
	public static AudioClip[] Clips(string sName, int nCount)
	{
		AudioClip[] clips = new AudioClip[nCount];
		for (int i = 0; i < nCount; i++)
		{
			clips[i] = new AudioClip();
			clips[i].name = sName + i;
		}
		return clips;
	}

	/// <summary>
	/// The toggle sprite is made a child of the parent, and BoxGroup is that same sprite's object.
	/// </summary>
	static MultiClickInfo MultiClick(Component parent)
	{
		MultiClickInfo info = new MultiClickInfo();
		info.TooglePs = Make<PackedSprite>("TooglePs", parent);
		info.BoxGroup = info.TooglePs.gameObject;
		return info;
	}

	static AssetHolder AssetHolderPrefab()
	{
		AssetHolder holder = Prefab<AssetHolder>("AssetHolder");
		holder.GameAmbArray = Clips("Amb", 5);
		// The map effect clip count comes from MapAudio.Aud_Count.
		holder.MapSfxArray = Clips("MapSfx", (int)MapAudio.Aud_Count);

		InfoPopup info = Prefab<InfoPopup>("InfoPopup");
		info.m_InfoText = Make<SpriteText>("m_InfoText", info);
		info.m_BoxCollider = info.gameObject.AddComponent<BoxCollider>();
		info.m_PanelSkin = info.gameObject.AddComponent<PanelSkin>();
		// The popup button gets a TranslationScript and a child SpriteText named "Text".
		info.m_PopupButton = Btn<UIActionBtn>("m_PopupButton", info, null, null);
		info.m_PopupButton.gameObject.AddComponent<TranslationScript>();
		Make<SpriteText>("Text", info.m_PopupButton);
		info.m_CancelButton = Btn<UIActionBtn>("m_CancelButton", info, null, null);
		info.m_MultiClickInfo = MultiClick(info);
		holder.InfoPopupPrefab = Asset(info, true);

		HelpPopup help = Prefab<HelpPopup>("HelpPopup");
		help.m_OkButton = Btn<UIButton>("m_OkButton", help, null, null);
		help.m_QuitButton = Btn<UIButton>("m_QuitButton", help, null, null);
		help.m_MultiClickInfo = MultiClick(help);
		holder.HelpPopupPrefab = Asset(help, false);
		return Asset(holder, true);
	}

	public static Camera MainCamera()
	{
		// Each call makes a new root "Main Camera" object. Every scene builder calls it exactly
		// once.
		return Make<Camera>("Main Camera", null);
	}

	static void BuildTitle()
	{
		MainCamera();
		MNU_Title title = Make<MNU_Title>("MNU_Title", null);
		title.m_audioSrc = title.gameObject.AddComponent<AudioSource>();
		title.m_audioArray = Clips("TitleSfx", 4);
		title.m_titleSprite = Make<PackedSprite>("m_titleSprite", title);
		title.m_playBtn = Btn<UIActionBtn>("m_playBtn", title, null, null);
		title.m_successBtn = Btn<UIActionBtn>("m_successBtn", title, title, "OnSuccessButton");
		title.m_optionsBtn = Btn<UIActionBtn>("m_optionsBtn", title, title, "OnOptionsButton");
		title.m_quitBtn = Btn<UIActionBtn>("m_quitBtn", title, title, "OnQuitButton");
		title.m_FreemiumBtn = Btn<UIActionBtn>("m_FreemiumBtn", title, null, null);
		title.m_OnlineBtn = Btn<UIActionBtn>("m_OnlineBtn", title, null, null);
		title.m_OnlineJoinBtn = Btn<UIActionBtn>("m_OnlineJoinBtn", title, null, null);

		// The online popup is a scene child of the title controller. Only its list item and that
		// item's shop button are prefabs.
		OnlineGamesPopup online = Make<OnlineGamesPopup>("m_OnlinePopup", title);
		online.OnlineList = Make<UIScrollList>("OnlineList", online);
		online.RefreshBtn = Btn<UIActionBtn>("RefreshBtn", online, null, null);
		online.CancelBtn = Btn<UIActionBtn>("CancelBtn", online, null, null);
		online.slider = Make<UISlider>("slider", online);
		online.MenuTitle = title;
		ServerItemList item = Prefab<ServerItemList>("OnlineItemListPrefab");
		item.gameObject.AddComponent<ShopUIListItem>();
		GameInfo(item);
		item.ShopBtnPrefab = Prefab<UIActionBtn>("ShopBtnPrefab");
		item.ShopBtnPrefab.gameObject.AddComponent<TranslationScript>();
		// The shop button prefab is finished before the item that holds it. The return value is
		// dropped because the field already holds the same component.
		Asset(item.ShopBtnPrefab, true);
		online.OnlineItemListPrefab = Asset(item, true).gameObject;
		title.m_OnlinePopup = online;

		title.m_popupPanel = Make<UIPanel>("m_popupPanel", title);
		title.m_profile1Btn = Btn<UIButton>("m_profile1Btn", title.m_popupPanel, title, "OnProfile1Button");
		title.m_profile2Btn = Btn<UIButton>("m_profile2Btn", title.m_popupPanel, title, "OnProfile2Button");
		title.m_profile3Btn = Btn<UIButton>("m_profile3Btn", title.m_popupPanel, title, "OnProfile3Button");
		title.m_continueBtn = Btn<UIButton>("m_continueBtn", title.m_popupPanel, title, "OnPopupYesButton");
		title.m_newBtn = Btn<UIButton>("m_newBtn", title.m_popupPanel, title, "OnPopupNewButton");
		title.m_cancelBtn = Btn<UIButton>("m_cancelBtn", title.m_popupPanel, title, "OnPopupCrossButton");
		title.m_statusLabel = Make<SpriteText>("m_statusLabel", title.m_popupPanel);
		title.m_savedateLabel = Make<SpriteText>("m_savedateLabel", title.m_popupPanel);
		// This is a scene object under the profile panel, filled by the same GameInfo helper as
		// the online list item prefab.
		title.m_GameInfo = Make<ServerItemList>("m_GameInfo", title.m_popupPanel);
		GameInfo(title.m_GameInfo);
		title.m_MultiSpritesArray = new PackedSprite[3];
		for (int i = 0; i < 3; i++)
		{
			// The names are 1-based, so index i is named m_MultiSprite(i + 1), running from
			// m_MultiSprite1 to m_MultiSprite3.
			title.m_MultiSpritesArray[i] = Make<PackedSprite>("m_MultiSprite" + (i + 1), title.m_popupPanel);
		}

		title.m_confirmPanel = Make<UIPanel>("m_confirmPanel", title);
		Btn<UIButton>("m_confirmValidateBtn", title.m_confirmPanel, title, "OnConfirmValidateButton");
		Btn<UIButton>("m_confirmCancelBtn", title.m_confirmPanel, title, "OnConfirmCancelButton");

		title.m_MultiPanel = Make<UIPanel>("m_MultiPanel", title);
		title.m_MultiHotseatBtn = Btn<UIButton>("m_MultiHotseatBtn", title.m_MultiPanel, null, null);
		title.m_MultiLocalBtn = Btn<UIButton>("m_MultiLocalBtn", title.m_MultiPanel, null, null);
		title.m_MulticancelBtn = Btn<UIButton>("m_MulticancelBtn", title.m_MultiPanel, null, null);

		// The panels are dismissed only after all their children exist. They start off screen, so
		// Look and Press skip them until they are shown.
		title.m_popupPanel.Dismiss();
		title.m_confirmPanel.Dismiss();
		title.m_MultiPanel.Dismiss();
	}

	// The game info of a slot or a listed game: date, options and the two sides.
	static void GameInfo(ServerItemList info)
	{
		info.DateLabel = Make<SpriteText>("DateLabel", info);
		info.TacticPs = Make<PackedSprite>("TacticPs", info);
		info.WeatherPs = Make<PackedSprite>("WeatherPs", info);
		info.RenfortPs = Make<PackedSprite>("RenfortPs", info);
		info.AttackPs = Make<PackedSprite>("AttackPs", info);
		info.SideInfoArray = new ServerItemList.NetSideInfo[2];
		for (int i = 0; i < 2; i++)
		{
			// Both sides' children are named "flag", "Army" and "Diff" under the same parent. The
			// sides are told apart only through SideInfoArray[0] and SideInfoArray[1].
			ServerItemList.NetSideInfo side = info.SideInfoArray[i] = new ServerItemList.NetSideInfo();
			side.flag = Make<PackedSprite>("flag", info);
			side.Army = Make<PackedSprite>("Army", info);
			side.Diff = Make<SpriteText>("Diff", info);
		}
	}
}
