// The host's builders of the campaign map (Map) and of the map editor's board (board NAME).
using UnityEngine;

public static partial class Scenes
{
	// The railways' splines, as placed on the map: one node per country of the line, at its pivot.
	static readonly Vector2[][] s_RailNodes = {
		new[] { new Vector2(-300, 180), new Vector2(-100, 180), new Vector2(100, 180) },
		new[] { new Vector2(100, 180), new Vector2(300, 180), new Vector2(300, 0) },
		new[] { new Vector2(300, 0), new Vector2(300, -180) },
		new[] { new Vector2(300, -180), new Vector2(100, -180), new Vector2(-100, -180) }
	};

	static partial void RegisterMap()
	{
		StandIn.RegisterScene("Map", BuildMap);
		StandIn.RegisterScene("MapBoard", BuildBoard);
	}

	// A map sprite prefab (a NetworkView for the online game's Network.Instantiate).
	static PackedSprite MapSprite(string sName, float fSize)
	{
		PackedSprite ps = Prefab<PackedSprite>(sName);
		ps.SetSize(fSize, fSize);
		ps.gameObject.AddComponent<NetworkView>();
		return ps;
	}

	static PackedSprite ArmyPrefab(string sName)
	{
		PackedSprite ps = MapSprite(sName, 60);
		Make<PackedSprite>("PlayedArmy", ps);
		return Asset(ps, true);
	}

	static void BuildMap()
	{
		Camera camera = MainCamera();
		MapSpec map = Make<MapSpec>("MapSpec", null);
		map.MainCamera = camera;
		map.BackGroundMap = Make<Transform>("BackGroundMap", null).gameObject;
		map.NorthArmyPrefab = ArmyPrefab("NorthArmyPrefab");
		map.SouthArmyPrefab = ArmyPrefab("SouthArmyPrefab");
		map.ArmyflagPrefab = Asset(Prefab<PackedSprite>("ArmyflagPrefab"), true);
		map.TrainPrefab = Asset(MapSprite("TrainPrefab", 60), true);
		map.GoldPrefab = Asset(MapSprite("GoldPrefab", 20), true);
		map.WeatherPrefab = Asset(MapSprite("WeatherPrefab", 100), true);
		map.SelectionPrefab = Asset(MapSprite("SelectionPrefab", 80), true);
		map.m_RWSplineArray = new SplineController[s_RailNodes.Length];
		map.HighLightRailArray = new PackedSprite[s_RailNodes.Length];
		for (int i = 0; i < s_RailNodes.Length; i++)
		{
			map.m_RWSplineArray[i] = Make<SplineController>("m_RWSpline" + i, map.BackGroundMap.transform);
			for (int j = 0; j < s_RailNodes[i].Length; j++)
			{
				Make<Transform>("Node" + j, map.m_RWSplineArray[i]).localPosition = s_RailNodes[i][j];
			}
			map.HighLightRailArray[i] = Make<PackedSprite>("HighLightRail" + i, map.BackGroundMap.transform);
		}

		ArmyInfoPopup info = Prefab<ArmyInfoPopup>("InfoPopupPrefab");
		info.m_NameText = Make<SpriteText>("m_NameText", info);
		info.m_ArtText = Make<SpriteText>("m_ArtText", info);
		info.m_CavText = Make<SpriteText>("m_CavText", info);
		info.m_InfText = Make<SpriteText>("m_InfText", info);
		info.m_GeneralPs = Make<PackedSprite>("m_GeneralPs", info);
		info.m_ResultPs = Make<PackedSprite>("m_ResultPs", info);
		map.InfoPopupPrefab = Asset(info, true);

		ArmyGoldPopup gold = Prefab<ArmyGoldPopup>("GoldPopupPrefab");
		for (int i = 0; i < 2; i++)
		{
			gold.m_GoldTextArray[i] = Make<SpriteText>("m_Gold" + s_SideNames[i], gold);
			gold.m_BonusPsArray[i * 2] = Make<PackedSprite>("m_IndianProtect" + s_SideNames[i], gold);
			gold.m_BonusPsArray[i * 2 + 1] = Make<PackedSprite>("m_Umbrella" + s_SideNames[i], gold);
			gold.m_BonusPsArray[i * 2].renderer.enabled = gold.m_BonusPsArray[i * 2 + 1].renderer.enabled = false;
		}
		gold.transform.localPosition = new Vector3(-400, 340, 0);
		map.GoldPopupPrefab = Asset(gold, true);

		DatePopup date = Prefab<DatePopup>("DatePopupPrefab");
		date.m_DateText = Make<SpriteText>("m_DateText", date);
		date.m_TurnPs = Make<PackedSprite>("m_TurnPs", date);
		date.m_DatePs = Make<PackedSprite>("m_DatePs", date);
		date.transform.localPosition = new Vector3(0, 340, 0);
		map.DatePopupPrefab = Asset(date, true);

		ShopPopup shop = Prefab<ShopPopup>("ShopPopupPrefab");
		shop.gameObject.AddComponent<BoxCollider>().size = new Vector3(400, 500, 1);
		shop.m_ShopButton = Btn<UIActionBtn>("m_ShopButton", shop, shop, "OnShopButton");
		shop.m_ShopButton.SetSize(80, 80);
		shop.m_ShopButton.transform.localPosition = new Vector3(-450, -330, 0);
		shop.m_ItemPanel = Make<Transform>("m_ItemPanel", shop).gameObject;
		for (int i = 0; i < (int)ShopItemList.SI_Count; i++)
		{
			string sItem = ((ShopItemList)i).ToString().Substring(3);
			shop.m_ItemBtnArray[i] = Btn<UIActionBtn>("m_Item" + sItem, shop.m_ItemPanel.transform, null, null);
			shop.m_ItemBtnArray[i].transform.localPosition = new Vector3(0, 200 - i * 80, 0);
			shop.m_InfoBtnArray[i] = Btn<UIActionBtn>("m_Info" + sItem, shop.m_ItemBtnArray[i], null, null);
			shop.m_PriceTextArray[i] = Make<SpriteText>("m_Price" + sItem, shop.m_ItemBtnArray[i]);
		}
		map.ShopPopupPrefab = Asset(shop, true);

		TransitionPopup transition = Prefab<TransitionPopup>("TransitionPopupPrefab");
		transition.m_InfoText = Make<SpriteText>("m_InfoText", transition);
		transition.m_BoxCollider = transition.gameObject.AddComponent<BoxCollider>();
		transition.m_PanelSkin = transition.gameObject.AddComponent<PanelSkin>();
		transition.gameObject.AddComponent<NetworkView>();
		map.TransitionPopupPrefab = Asset(transition, true);

		MenuPopup menu = Prefab<MenuPopup>("MenuPopupPrefab");
		menu.m_ResumeBtn = Btn<UIActionBtn>("m_ResumeBtn", menu, menu, "OnResumeButton");
		menu.m_OptionsBtn = Btn<UIActionBtn>("m_OptionsBtn", menu, menu, "OnOptionsButton");
		menu.m_QuitBtn = Btn<UIActionBtn>("m_QuitBtn", menu, menu, "OnQuitButton");
		map.MenuPopupPrefab = Asset(menu, true);

		map.AttackPopupPrefab = AttackPopupPrefab();
		MapClientListener listener = Prefab<MapClientListener>("MapListenerPrefab");
		listener.gameObject.AddComponent<NetworkView>();
		map.MapListenerPrefab = Asset(listener, true);

		map.m_ScenePlayer = Make<ScenePlayer>("m_ScenePlayer", null);
		map.m_ScenePlayer.m_SceneSprite = Make<PackedSprite>("m_SceneSprite", map.m_ScenePlayer);
		map.m_ScenePlayer.m_MoneyText = Make<SpriteText>("m_MoneyText", map.m_ScenePlayer);
		map.m_ScenePlayer.transform.localPosition = new Vector3(300, -330, 0);
		map.m_SkipButton = Btn<UIActionBtn>("m_SkipButton", null, null, null);
		map.m_SkipButton.transform.localPosition = new Vector3(450, -330, 0);
		map.m_MenuButton = Btn<UIActionBtn>("m_MenuButton", null, null, null);
		map.m_MenuButton.transform.localPosition = new Vector3(450, 330, 0);
	}

	// The map editor's board, as its scene holds it.
	static void BuildBoard()
	{
		MainCamera();
		MapBoard board = Make<MapBoard>("MapBoard", null);
		board.BackGroundMap = Make<Transform>("BackGroundMap", null).gameObject;
		board.ArmyflagPrefab = Asset(Prefab<PackedSprite>("ArmyflagPrefab"), true);
	}

	// "board NAME": the board loads the map file, saves its countries to MapEditor/NAME.xml and is
	// shown.
	public static void Board(string sName)
	{
		StandIn.LoadScene("MapBoard");
		MapBoard board = (MapBoard)Object.FindObjectOfType(typeof(MapBoard));
		board.Init("Map/MapSpec");
		board.SaveFile(sName);
		board.ShowHideAllCountry(true, true);
	}
}
