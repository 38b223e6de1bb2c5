/*
 * Drives the turn-based strategy map. It loads countries, railways and map events from an XML
 * file, creates army sprites from the shared save data, and steps each side's turn through train
 * income, army selection and movement, weather, map events and end of turn. Update runs an outer
 * state machine (m_MapState) whose tempo, transition and scene states gate the gameplay sub-steps
 * (m_TurnStep). A battle, fort attack or train robbery is queued as a scene, then a transition
 * popup, then either a scene load or an on-map dice resolution whose result is applied through
 * UpdateFromLastScene. Game-wide data lives in GameSingleton's MapInfo and GameContext, which this
 * code changes and reads back after scene changes; a hosting server mirrors most visual changes to
 * clients through m_NetInterface.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Xml;
using System.IO;

public class MapSpec : MonoBehaviour {

	#region public attributes
	public const float BLINKTIME = 0.5f;
	/// <summary>
	/// Movement speeds in map units per second. Each move's duration is its distance divided by the
	/// matching speed, so an army moving 600 units takes 2 seconds.
	/// </summary>
	public const float ARMYSPEED = 300.0f;
	public const float TRAINSPEED = 200.0f;
	public const float GOLDSPEED = 500.0f;
	public const float WEATHERSPEED = 100.0f;
	/// <summary>
	/// Tempo delays in seconds. BACK_TEMPO_TIME is the pause before play resumes. END_TEMPO_TIME is
	/// both how long a transition popup stays up and the wait before the ending scene once the game
	/// is over.
	/// </summary>
	public const float BACK_TEMPO_TIME = 1.0f;
	public const float END_TEMPO_TIME = 3.0f;
	/// <summary>
	/// END_BATTLE_TIME and END_ATTACK_TIME are the lengths of the result animations on the info and
	/// attack popups. Each matching _TEMPO_TIME is the hold that follows, so a battle resolution
	/// lasts 2.5 s and an attack resolution 4.5 s.
	/// </summary>
	public const float END_BATTLE_TIME = 1.0f;
	public const float END_ATTACK_TIME = 3.0f;
	public const float END_BATTLE_TEMPO_TIME = 1.5f;
	public const float END_ATTACK_TEMPO_TIME = 1.5f;

	/// <summary>
	/// Layer depths and pixel offsets applied to country pivot positions when placing the selection
	/// ring, the train and the weather sprite.
	/// </summary>
	public const int MAP_SELECTION_Z = -10;
	public const int MAP_ARMY_Z = -1000;
	public const int MAP_TRAIN_Z = -400;
	public const int MAP_WEATHER_Z = -2000;
	public const int MAP_WEATHER_OFFSET_Y = 10;
	public const int MAP_TRAIN_OFFSET_Y = 60;
	public const int SELECTION_OFFSET_X = -8;
	public const int SELECTION_OFFSET_Y = -43;

	public const float BUTTON_BLINKTIME = 0.5f;
	public const float EVENTATTACK_DESTROYPERCENT = -1;

	/// <summary>
	/// Bit flags combined in the PathPreference argument of Pathfinding, IsValidCountry and
	/// IsDangerousCountry. BIGARMY allows entering a country held by an own army below full size.
	/// AVOIDOPPONENT forbids countries held by an opponent army and weights countries next to one.
	/// REFUSEOPPONENT rejects a start country that borders an opponent army.
	/// </summary>
	public const int PATHPREF_BIGARMY = 1 << 0;
	public const int PATHPREF_AVOIDOPPONENT = 1 << 1;
	public const int PATHPREF_REFUSEOPPONENT = 1 << 2;

	public const int EventMask_Reinforcement = (1 << 0);
	public const int EventMask_Indian = (1 << 1);
	public const int EventMask_Mexican = (1 << 2);

	public const int RailWay_Station = (1 << 0);
	public const int RailWay_Line_00 = (1 << 1);
	public const int RailWay_Line_01 = (1 << 2);
	public const int RailWay_Line_02 = (1 << 3);
	public const int RailWay_Line_03 = (1 << 4);
	public const int RailWay_Line_04 = (1 << 5);
	
	/// <summary>
	/// Bits of m_MoveInfo.nDestinationInfoMask. SetMove fills them and MoveArmy reads them on
	/// arrival to choose between a plain capture, a merge, a battle or a fort attack.
	/// </summary>
	public const int DestOpponentArmyPresent = (1 << 0);
	public const int DestAllyArmyPresent = (1 << 1);
	public const int DestOpponentRailStation = (1 << 2);

	public const int DestRailAttack = (1 << 0);	// mask OpponentArmyPresent

	/// <summary>
	/// One spline per railway, indexed like m_RailWayList. A forward train run goes from parameter
	/// 0 to 1 and a reversed run from 1 to 0; a country's m_fRailWayTime is a point on this
	/// parameter.
	/// </summary>
	public SplineController[] m_RWSplineArray;
	
	public PackedSprite NorthArmyPrefab;
	public PackedSprite SouthArmyPrefab;
	public PackedSprite ArmyflagPrefab;
	public PackedSprite TrainPrefab;
	public PackedSprite GoldPrefab;
	public PackedSprite WeatherPrefab;
	public PackedSprite SelectionPrefab;
	public ArmyInfoPopup InfoPopupPrefab;
	public ArmyGoldPopup GoldPopupPrefab;
	public DatePopup DatePopupPrefab;
	public ShopPopup ShopPopupPrefab;
	public TransitionPopup TransitionPopupPrefab;
	public MenuPopup MenuPopupPrefab;
	public AttackPopup AttackPopupPrefab;
	public Camera MainCamera;
	public GameObject BackGroundMap;
	/// <summary>
	/// One highlight sprite per railway index, recoloured or hidden by CheckRailStationOwner.
	/// </summary>
	public PackedSprite[] HighLightRailArray;
	public MapClientListener MapListenerPrefab;

	public ScenePlayer m_ScenePlayer;
	public UIActionBtn m_SkipButton;
	public UIActionBtn m_MenuButton;	// manage menu popup display

	/// <summary>
	/// Filled by LoadFile in file order. Positions in the railway and event lists are the ids used
	/// by the train code and by PlayEvent.
	/// </summary>
	public List<Country> m_CountryList = new List<Country>();
	private List<RailWay> m_RailWayList = new List<RailWay>();
	private List<MapEvent> m_MapEvent = new List<MapEvent>();
	
	private AttackPopup m_AttackPopup;
	/// <summary>
	/// Army sprites kept index-aligned with MapInfo.ArmyArray. AddArmy appends to both, and
	/// DeleteArmy shifts later entries down after MapInfo has dropped the same index.
	/// </summary>
	private ArmyObject[] m_ArmyArray;
	/// <summary>
	/// Two popups. Index 0 takes the standard or attacker placement and index 1 the defender
	/// placement (see ShowArmyInfo).
	/// </summary>
	private ArmyInfoPopup[] m_ArmyInfoPopupArray;
	private ArmyGoldPopup m_ArmyGoldPopup;
	private DatePopup m_DatePopup;
	private ShopPopup m_ShopPopup;

	/// <summary>
	/// m_MapState is the outer state run by Update. m_TurnStep is the gameplay sub-step, advanced
	/// only while the state is Map_Play.
	/// </summary>
	private MapState m_MapState = MapState.Map_Count;	
	private MapTurnStep m_TurnStep;
	private MapState m_ResumeState = MapState.Map_Count;	// store current state if menu is open
	/// <summary>
	/// Set when an umbrella bought during the turn moves the weather. MoveWeather then returns to
	/// army selection instead of going on to events or end of turn.
	/// </summary>
	private bool m_bIsWeatherInPlayerTurn = false;
	private ARMY_SIDE m_TurnSide;
	/// <summary>
	/// Army under the pointer and army selected to move; an AInfo of null means there is none.
	/// </summary>
	private MapArmyInfo m_OverflyAInfo;
	private MapArmyInfo m_PlayingArmy;
	private PackedSprite m_PsTrain;
	private PackedSprite m_PsGold;
	private PackedSprite m_PsWeather;
	private PackedSprite m_PsIndian;
	private PackedSprite m_PsMexican;
	private PackedSprite m_SelectionSprite;
	/// <summary>
	/// Shared by the train, gold bag, weather and army moves. It holds the start and end points,
	/// start time and duration, and each move step interpolates by elapsed time over duration.
	/// </summary>
	private MoveInfo m_MoveInfo;
	/// <summary>
	/// Countries currently highlighted and blinking as selectable targets.
	/// </summary>
	private HighLightCountry m_HLCountry;
	/// <summary>
	/// True while the player chooses where to place a unit bought in the shop. SelectMove then
	/// places a new army instead of moving one.
	/// </summary>
	private bool m_bIsForNewUnit = false;

	/// <summary>
	/// Scene to load, or resolution to run on the map, once the current transition popup ends.
	/// EventLaunchScene consumes it.
	/// </summary>
	private SceneFrom m_SceneToGoAfterTransition = SceneFrom.From_Map;
	private TransitionPopup m_TransitionPopup;
	public MenuPopup m_MenuPopup;

	private bool m_bIsEventEnded =false;
	private MapController[] m_MapcontrollerArray;

	/// <summary>
	/// Number of rail stations a side must hold to earn the rail achievement in SetCountrySide.
	/// </summary>
	private int m_nRailStationCount = 5;
	/// <summary>
	/// Index into m_MapEvent of the event being played, or -1 before the first one. m_nEventMapId
	/// is the country chosen for that event.
	/// </summary>
	private int m_nActualEvent = -1;
	private int m_nEventMapId = -1;

	/// <summary>
	/// One-shot follow-ups consumed by Update: a scene after the current transition (and whether it
	/// freezes the map in Map_Sce), a transition after the current scene, a second transition after
	/// the current one, and a side to use for the next scene instead of the turn side.
	/// </summary>
	Sce_Type m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
	bool m_SceneToFreeze = true;
	TransitionType m_TransitionToPlayAfterScene = TransitionType.Trans_Count;
	TransitionType m_TransitionToPlayAfterTransition = TransitionType.Trans_Count;
	ARMY_SIDE m_ArmySideForScene = ARMY_SIDE.AS_Neutral;
	bool m_bIsGameEnded = false;
	/// <summary>
	/// Set when a battle was won with a fort attack to follow. The fort attack starts once the
	/// defeated army's death animation ends, or once the retreating army's move completes.
	/// </summary>
	bool m_bIsFortAttack = false;
	bool m_bIsStartGame = false;
	bool m_bIsMapAttackAvoid = false;
	bool m_bPlayEventAfterTransition = false;
	bool m_bResultAnimShown = false;	// flag use to know if animation have been played

	public NetworkMapInterface m_NetInterface;
	public NetworkBehavior m_NetBehavior = NetworkBehavior.None;
	private bool m_bNetInitialized = false;
	private MapClientListener m_mapClientListener;
	// client vars
	public ClientInfo m_ClientInfo;

	// time control
	private float m_TempoTime = -1.0f;
	/// <summary>
	/// Time the menu opened. Resume shifts the current move's start time by the paused duration.
	/// </summary>
	private float m_PauseTime = -1.0f;
	/// <summary>
	/// Army ids whose removal is postponed while the map is in the tempo state. Update deletes them
	/// when play resumes.
	/// </summary>
	private List<int> m_TempoDeleteArmy = new List<int>();

	private BlinkButtonInfo m_BlinkInfo = new BlinkButtonInfo();
	/// <summary>
	/// False when the profile hides transitions. Tempo states then end on the next frame and no
	/// popup text is shown.
	/// </summary>
	private bool m_bShowTransition = true;
	public MapPinchManager m_PinchManager;

	public enum PopupArmyInfoPos {
		std = 0,
		Att = 1,
		Def = 2
	};
	
	public Vector2 m_vInputPos = Vector2.zero; //debug

	/// <summary>
	/// Local positions of the info popups under the camera for the standard, attacker and defender
	/// placements.
	/// </summary>
	private Vector3 InfoPopupStdPos = new Vector3(-398, 14, 3000);
	private Vector3 InfoPopupAttPos = new Vector3(-100, 30, 3000);
	private Vector3 InfoPopupDefPos = new Vector3(150, 30, 3000);

	public static Color COLORNORTHRAIL = new Color(40.0f/255.0f, 160.0f/255.0f, 195.0f/255.0f, 0.5f) ;

	/// <summary>
	/// Tracks one sound that mutes the ambience while it plays. It is static because the static
	/// PlaySfx sets it.
	/// </summary>
	private static SpecialSound m_SpecialSound = new SpecialSound(-1);
	#endregion
	
	#region public methods
	/// <summary>
	/// Loads the map layout, starts the ambience, picks the network role and creates the
	/// camera-parented popups. The role is Server or Client only for an online map or a client
	/// game, and the UDP server decides which.
	/// </summary>
	public void Awake()
	{
		GameSingleton.Instance.ManageResolution(true);
		LoadFile("Map/MapSpec");
		GameSingleton Game = GameSingleton.Instance;
		GameContext Gtx = GameSingleton.Instance.gameContext;
		MapInfo mapInfo = Game.GetMapInfo();
		AssetHolder AH = GameSingleton.Instance.AssetHolder;
		Gtx.PlayAmbiance(AH.GameAmbArray[3]);      //cycle 3'55

		m_PinchManager = new MapPinchManager( BackGroundMap, 2 );
		m_NetBehavior = NetworkBehavior.None;
		if(mapInfo.GetMultiMode() == MultiMode.Online || Game.m_bClientGame == true) {
			m_NetInterface = gameObject.AddComponent<NetworkMapInterface>();
			m_NetInterface.m_mapSpec = this;
			m_NetBehavior = Game.m_UDPServer.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
			m_ClientInfo = new ClientInfo();
			m_ClientInfo.bPlayMapEvent = false;
		}
		if(InfoPopupPrefab != null) {
			m_ArmyInfoPopupArray = new ArmyInfoPopup[2]; // one for each army
			for(int i = 0; i < 2; ++i) {
				m_ArmyInfoPopupArray[i] = Instantiate(InfoPopupPrefab) as ArmyInfoPopup;
				m_ArmyInfoPopupArray[i].ShowHide(false);
				Tools.SetParentCamera(m_ArmyInfoPopupArray[i].gameObject, MainCamera.gameObject);
			}
		}
		if(AttackPopupPrefab != null) {
			m_AttackPopup = Instantiate(AttackPopupPrefab) as AttackPopup;
			m_AttackPopup.ShowHide(false);
			Tools.SetParentCamera(m_AttackPopup.gameObject, MainCamera.gameObject);
		}
		if(GoldPopupPrefab != null) {
			m_ArmyGoldPopup = Instantiate(GoldPopupPrefab) as ArmyGoldPopup;
			Tools.SetParentCamera(m_ArmyGoldPopup.gameObject, MainCamera.gameObject);
		}
		if(ShopPopupPrefab != null) {
			m_ShopPopup = Instantiate(ShopPopupPrefab) as ShopPopup;
			m_ShopPopup.SetShopDoneCbk(UpdateShopping);
			m_ShopPopup.EnableShop(false);
		}
		if(DatePopupPrefab != null) {
			m_DatePopup = Instantiate(DatePopupPrefab) as DatePopup;
			Tools.SetParentCamera(m_DatePopup.gameObject, MainCamera.gameObject);
		}
		if(TransitionPopupPrefab != null) {
			// Locally the popup is a plain instance with its NetworkView removed. A server spawns
			// it through the network so clients get a copy, and a client creates none, picking up
			// the server's copy in SetTransitionText.
			if(m_NetBehavior == NetworkBehavior.None) {
				m_TransitionPopup = Instantiate(TransitionPopupPrefab) as TransitionPopup;
				Tools.SetParentCamera(m_TransitionPopup.gameObject, MainCamera.gameObject);
				// delete network view since we are in local
				NetworkView nw = m_TransitionPopup.gameObject.GetComponent<NetworkView>();
				if(nw != null) {
					Destroy(nw);
				}
			}
			else if(m_NetBehavior == NetworkBehavior.Server) {
				m_TransitionPopup = Network.Instantiate(TransitionPopupPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as TransitionPopup;
				Tools.SetParentCamera(m_TransitionPopup.gameObject, MainCamera.gameObject);
			}
			if(m_TransitionPopup != null) {
				m_TransitionPopup.ShowHide(false);			
			}
		}
		if(m_SkipButton != null) {
			EnableSkipButton(false);
			m_SkipButton.SetValueChangedDelegate(OnSkipButtonPress);
		}
		if(m_ScenePlayer != null) {
			m_ScenePlayer.SetMapSpec(this);
		}
		if(MenuPopupPrefab != null)
		{
			m_MenuPopup = Instantiate(MenuPopupPrefab) as MenuPopup;
			m_MenuPopup.SetMapSpec(this);
			if(m_MenuButton != null) {
				m_MenuButton.SetValueChangedDelegate(OnMenuButtonPress);
			}
			EnableMenuButton(true);
			Tools.SetParentCamera(m_MenuPopup.gameObject, MainCamera.gameObject);
		}
		// Rail highlights start hidden; CheckRailStationOwner shows the owned ones once the map is
		// set up.
		HideRailWay();
		GameSingleton.Instance.OnBackPressed = null;
	}

	/// <summary>
	/// Stores the listener and gives it a back reference. InitController later hands it to any
	/// online controller.
	/// </summary>
	public void SetClientListener(MapClientListener lst) {
		m_mapClientListener = lst;
		m_mapClientListener.m_mapSpec = this;
	}

	/// <summary>
	/// A local game sets up the map now. A client announces it is ready, and Update keeps
	/// announcing until it is initialised. A server does nothing here.
	/// </summary>
	void Start()
	{
		m_ShopPopup.SetMapSpec(this);
		if(m_NetBehavior != NetworkBehavior.None) {
			EnableMenuButton(false);
		}
		switch(m_NetBehavior) {
		case NetworkBehavior.None:
			InitMapScene();
			break;
		case NetworkBehavior.Client:
			m_NetInterface.SendServeurImReady();
			break;
		}
	}

	/// <summary>
	/// Builds the playing map. A server first parents the transition popup on clients. A new game
	/// loads the starting save and sets starting gold. Sprites, weather and rail splines are
	/// created, then armies, owners and controllers. It ends with the help or intro popup for a new
	/// game, or a tempo pause otherwise, and then applies the result of the scene just left.
	/// </summary>
	public void InitMapScene() {
		// m_bNetInitialized makes this run only once. Update also uses it to hold the map until
		// setup is done.
		if(m_bNetInitialized) { return; }
		if(m_NetBehavior == NetworkBehavior.Server) {
			if(m_TransitionPopup != null) {
				NetworkView nw = m_TransitionPopup.GetComponent<NetworkView>();
				if(nw != null) {
					m_NetInterface.SetParentCamera(nw.viewID);
				}
			}
		}
				
		GameSingleton Game = GameSingleton.Instance;
		GameContext Gtx = GameSingleton.Instance.gameContext;
		MapInfo mapInfo = Game.GetMapInfo();
		m_bNetInitialized = true;

		SaveData sd = GameSingleton.Instance.saveData;
		// check if history is ending
		m_bIsStartGame = false;
		m_bShowTransition = sd.m_MapInfoArray[sd.m_OptionsInfo.nSelectedProfile].IsTransitionShow();
		// A saved date of 0 marks a profile that has not started yet; the starting layout file
		// name is built from the chosen start date.
		if(	sd.m_MapInfoArray[sd.m_OptionsInfo.nSelectedProfile].nDate == 0) {
			sd.m_MapInfoArray[sd.m_OptionsInfo.nSelectedProfile].LoadFile("Map/MapSave_"+(Gtx.m_nStartDate+1861));
			m_bIsStartGame = true;
			SetPocketMoney();
			Game.Save(true);
		}

		if(SelectionPrefab != null) {
			m_SelectionSprite = InstantiatePackedSprite(SelectionPrefab,true);
			SetObjectActive(m_SelectionSprite.gameObject, false);
			Tools.SetParentCamera(m_SelectionSprite.gameObject, BackGroundMap.gameObject);
		}
		if(GoldPrefab != null) {
			m_PsGold = InstantiatePackedSprite(GoldPrefab,false);
			SetObjectActive(m_PsGold.gameObject, false);
			Tools.SetParentCamera(m_PsGold.gameObject, MainCamera.gameObject);
		}
		if(TrainPrefab != null) {
			m_PsTrain = InstantiatePackedSprite(TrainPrefab,true);
			SetObjectActive(m_PsTrain.gameObject, false);
			Tools.SetParentCamera(m_PsTrain.gameObject, BackGroundMap.gameObject);
		}

		// environment
		if(WeatherPrefab != null && mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather)) {
			// The weather sprite exists only when weather is enabled for this map.
			m_PsWeather = InstantiatePackedSprite(WeatherPrefab,true);
			InitWeather(m_bIsStartGame);
			Tools.SetParentCamera(m_PsWeather.gameObject, BackGroundMap.gameObject);
		}
		else {
			// -1 means no weather country. InitArmyCountryList compares each army's country
			// against it, so with -1 no army is held back by a storm.
			sd.m_MapInfoArray[sd.m_OptionsInfo.nSelectedProfile].nMeteoMapId = -1;
		}

		// init spline for train
		if(m_RWSplineArray != null) {
			for(int i = 0; i < m_RWSplineArray.Length; i++) {
				m_RWSplineArray[i].Init();
			}
		}

		if(mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack) == false) {
			DisableMapEvent();
		}
		UpdateGoldInfo();
		UpdateItemInfo();

		m_TurnSide = GameSingleton.Instance.GetSideTurn();
		UpdateDate(true);
		m_DatePopup.SetTurn(m_TurnSide);
		if(m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.SetTurnAnimation(m_TurnSide);
		}

		// Highlight and selection are cleared before the army sprites are created, so no stale
		// index points at a sprite.
		m_HLCountry.bIsEnable = false;
		m_OverflyAInfo.AInfo = null;
		m_PlayingArmy.AInfo = null;

		// The order matters. Army sprites need the countries, owners must be set before neutral
		// countries are hidden, and the controllers are needed by SetCountrySide and
		// CheckGameEnded.
		InitTroup();
		InitCountrySide();
		HideAllCountry();
		InitController();

		// launch help popup if start game
		if(m_bIsStartGame) {
			if(sd.m_MapInfoArray[sd.m_OptionsInfo.nSelectedProfile].IsHelpShow(SceneFrom.From_Map)) {
				m_MapState = MapState.Map_help;
				GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Map, OnHelpPress, false);
			}
			else {
				OnHelpPress();
			}
		}
		else {
			// A resumed game waits one tempo before play, and deletions queued in an earlier tempo
			// are dropped.
			m_MapState = MapState.Map_Tempo;
			m_TempoDeleteArmy.Clear();
		}

		// Applies the outcome of the battle, fort or train scene that loaded this map, then
		// refreshes the rail highlights and checks for the end of the game.
		UpdateFromLastScene();
		TransformToIphone();
		CheckRailStationOwner();
		CheckGameEnded();
	}

	/// <summary>
	/// Disables the map events stored at the positions given by the North and South side values in
	/// m_MapEvent. The list must hold at least that many entries.
	/// </summary>
	public void DisableMapEvent() {
		MapEvent[] eventArray = m_MapEvent.ToArray();
		eventArray[(int)ARMY_SIDE.AS_North].DisableMapEvent();
		eventArray[(int)ARMY_SIDE.AS_South].DisableMapEvent();
		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.DisableMapEvent(); 
		}
	}

	// change money amount : what if the pocket money value is changed ?
	private void SetPocketMoney() {
		// Starting gold for each side is looked up by that side's difficulty, and a difficulty
		// beyond the table gives 0. For example, North at difficulty 1 takes StartGoldArray[1].
		GameConfig gameConfig = GameSingleton.Instance.gameConfig;
		MapInfo MapInfo = GameSingleton.Instance.GetMapInfo();
		int nDifficulty = (int)MapInfo.NorthDifficulty;
		MapInfo.nNorthGold = (nDifficulty < gameConfig.StartGoldArray.Length) ? gameConfig.StartGoldArray[nDifficulty] : 0;
		nDifficulty = (int)MapInfo.SouthDifficulty;
		MapInfo.nSouthGold = (nDifficulty < gameConfig.StartGoldArray.Length) ? gameConfig.StartGoldArray[nDifficulty] : 0;
	}
	
	/// <summary>
	/// Clears lists and references and deletes the sprites this map spawned. Only the two info
	/// popups are destroyed explicitly; the other popups are just dropped.
	/// </summary>
	void OnDestroy()
	{
		if(m_ScenePlayer != null) { m_ScenePlayer = null; }
		if(m_CountryList != null) {
			m_CountryList.Clear();
			m_CountryList = null;
		}
		if(m_RailWayList != null) { 
			m_RailWayList.Clear(); 
			m_RailWayList = null;
		}
		if(m_MapEvent != null) {
			m_MapEvent.Clear();
			m_MapEvent = null;
		}
		if(m_TempoDeleteArmy != null) {
			m_TempoDeleteArmy.Clear();
			m_TempoDeleteArmy = null;
		}
		m_ArmyArray = null;
		m_MapcontrollerArray = null;
		if(m_ArmyInfoPopupArray != null) {
			for(int i = 0; i < m_ArmyInfoPopupArray.Length; ++i) {
				m_ArmyInfoPopupArray[i].Destroy();
				m_ArmyInfoPopupArray[i] = null;
			}
			m_ArmyInfoPopupArray = null;
		}
		Tools.DeletePackedSprite(ref m_PsTrain);
		Tools.DeletePackedSprite(ref m_PsGold);
		Tools.DeletePackedSprite(ref m_PsWeather);
		Tools.DeletePackedSprite(ref m_PsIndian);
		Tools.DeletePackedSprite(ref m_PsMexican);
		Tools.DeletePackedSprite(ref m_SelectionSprite);
		m_ArmyGoldPopup = null;
		m_DatePopup = null;
		m_ShopPopup = null;
		m_TransitionPopup = null;
		m_MenuPopup = null;
		if(m_HLCountry.CtryList != null) {
			m_HLCountry.CtryList.Clear();
			m_HLCountry.CtryList = null;
		}
		NorthArmyPrefab = null;
		SouthArmyPrefab = null;
		ArmyflagPrefab = null;
		TrainPrefab = null;
		GoldPrefab = null;
		WeatherPrefab = null;
		SelectionPrefab = null;
		InfoPopupPrefab = null;
		GoldPopupPrefab = null;
		DatePopupPrefab = null;
		ShopPopupPrefab = null;
		TransitionPopupPrefab = null;
		MenuPopupPrefab = null;
		MainCamera = null;
		if(HighLightRailArray != null) {
			for(int i = 0; i < HighLightRailArray.Length; i++){
				HighLightRailArray[i] = null;
			}
			HighLightRailArray = null;
		}
	}

	/// <summary>
	/// Called when the help popup closes, or directly when help is off. A new game shows the intro
	/// text and waits in Map_Intro until OnInfoPopupPress; otherwise play waits one tempo.
	/// </summary>
	public void OnHelpPress()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		if(m_bIsStartGame) {
			GameSingleton.Instance.ShowInfoText(true, OnInfoPopupPress, "str_battle_intro_"+(gameContext.m_nStartDate+1861), true);
			GameSingleton.Instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
			m_MapState = MapState.Map_Intro;
		}
		else {
			m_MapState = MapState.Map_Tempo;
			m_TempoDeleteArmy.Clear();
		}
	}

	/// <summary>
	/// Builds one controller per side, indexed by side value, from the configured controller mode.
	/// Any mode other than AI or online is a local player, and every controller gets this map as
	/// its back reference.
	/// </summary>
	public void InitController() {
		m_MapcontrollerArray = new MapController[2]; // one for each army
		for(int i = 0; i < 2; ++i) {
			ControllerMode nMode = GameSingleton.Instance.GetArmyController((ARMY_SIDE)i);
			switch(nMode)
			{
			case ControllerMode.Ctrl_IA:
				m_MapcontrollerArray[i] = new MapControllerIA();
				((MapControllerIA)m_MapcontrollerArray[i]).SetMapSpec(this, (ARMY_SIDE)i);
				break;
			case ControllerMode.Ctrl_Online:
				m_MapcontrollerArray[i] = new MapControllerOnline();
				((MapControllerOnline)m_MapcontrollerArray[i]).SetListener(m_mapClientListener);
				break;
			default:
				m_MapcontrollerArray[i] = new MapControllerPlayer();
				break;
			}
			m_MapcontrollerArray[i].m_mapSpec = this;
		}
	}

	public MapTurnStep GetTurnStep() 
	{
		return m_TurnStep;
	}

	#region scene 
	/// <summary>
	/// Applies the result that the battle, fort or train scene, or the on-map resolution, stored in
	/// GameContext, and sets the turn step to resume at. Each branch plays the victory or defeat
	/// sound, deletes or moves armies, changes country owners and queues the transition popup.
	/// </summary>
	public void UpdateFromLastScene()
	{
		Debug.Log("### \tUpdateFromLastScene ");
		GameContext gameContext = GameSingleton.Instance.gameContext;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		ARMY_SIDE RetreatArmy = ARMY_SIDE.AS_Neutral;
		// A debug launch is treated as coming from the menu, so no result is applied.
		if(gameContext.m_bIsDebugLaunch) { 
			gameContext.m_bIsDebugLaunch = false;
			gameContext.m_FromScene = SceneFrom.From_Menu;
		}

		switch(gameContext.m_FromScene)
		{
		case SceneFrom.From_Menu:
			m_TurnStep = MapTurnStep.Step_Start;
			break;
		case SceneFrom.From_Options:
			m_TurnStep = MapTurnStep.Step_SelectArmy;
			break;
		case SceneFrom.From_Battle:
			m_TurnStep = MapTurnStep.Step_SelectArmy;
			// RetreatArmy is the side that did not attack, that is, the defender.
			RetreatArmy = gameContext.m_BattleInfo.AttackerSide==ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
			ARMY_SIDE Survivor = ARMY_SIDE.AS_Neutral;
			bool bIsRetreatFail = false;
			switch(gameContext.m_BattleInfo.Br)
			{
			case BattleResult.BR_Att_Defeat:
				PlaySfx(RetreatArmy==ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
				// The defender is checked before the attacker is deleted, because that deletion
				// shifts army indices. If the defender has no soldiers left, its army is then
				// found by country id and removed too.
				if(CheckArmyAlive(gameContext.m_BattleInfo.nArmyIdDef) == false) {
					Survivor = RetreatArmy;				
				}
				mapInfo.DeleteArmy(gameContext.m_BattleInfo.nArmyIdAtt);
				DeleteArmy(gameContext.m_BattleInfo.nArmyIdAtt, true);
				if(Survivor != ARMY_SIDE.AS_Neutral) {
					int nArmyId = mapInfo.GetArmyId(gameContext.m_BattleInfo.nMapId);
					mapInfo.DeleteArmy(nArmyId);
					DeleteArmy(nArmyId, true);
				}
				SetCountrySide(gameContext.m_BattleInfo.nMapId, RetreatArmy);
				SetTransition(TransitionType.Trans_BattleLose);
				break;
			case BattleResult.BR_Def_Defeat:
				PlaySfx(gameContext.m_BattleInfo.AttackerSide==ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
				mapInfo.DeleteArmy(gameContext.m_BattleInfo.nArmyIdDef);
				// True only when reached through the goto from BR_Def_Retreat. When the defender
				// could not retreat and a fort attack follows, its sprite is removed at the next
				// tempo instead of being animated now.
				if(bIsRetreatFail && gameContext.m_BattleInfo.bIsFortAttackNext) {
					m_TempoDeleteArmy.Add(gameContext.m_BattleInfo.nArmyIdDef);
				}
				else {
					DeleteArmy(gameContext.m_BattleInfo.nArmyIdDef, true);
				}
				if(gameContext.m_BattleInfo.bIsFortAttackNext) {
					// Removing the defender shifts later army indices down by one. For example,
					// attacker 4 with defender 2 leaves the attacker at index 3.
					if(gameContext.m_BattleInfo.nArmyIdAtt > gameContext.m_BattleInfo.nArmyIdDef) {
						gameContext.m_BattleInfo.nArmyIdAtt--;
					}
					m_bIsFortAttack = true;
					if(bIsRetreatFail) {
						SetTransition(TransitionType.Trans_RetreatFail);
					}
				}
				else {
					SetTransition(TransitionType.Trans_BattleWin);
					if(bIsRetreatFail) {
						m_TransitionToPlayAfterTransition = TransitionType.Trans_RetreatFail;
					}
					SetCountrySide(gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.AttackerSide);
				}
				break;
			case BattleResult.BR_Att_Retreat:
				PlaySfx(RetreatArmy==ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
				SetPlayingArmy(gameContext.m_BattleInfo.nArmyIdAtt);
				SetMove(GetCountry(gameContext.m_BattleInfo.nMapId), GetCountry(gameContext.m_BattleInfo.nMapIdFrom), false);
				SetCountrySide(gameContext.m_BattleInfo.nMapId, RetreatArmy);
				SetTransition(TransitionType.Trans_BattleLose);
				break;
			case BattleResult.BR_Def_Retreat:
				// The defender retreats to a random neighbour it owns. With none, the retreat
				// fails and it is destroyed as if defeated.
				Country RetreatCountry = GetRetreatCountry(gameContext.m_BattleInfo.nMapId, RetreatArmy);
				if(RetreatCountry == null) {	// no retreat country found so lose battle
					bIsRetreatFail = true;
					goto case BattleResult.BR_Def_Defeat;
				}
				PlaySfx(gameContext.m_BattleInfo.AttackerSide==ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
				SetCountrySide(gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.AttackerSide);
				SetPlayingArmy(gameContext.m_BattleInfo.nArmyIdDef);
				SetMove(GetCountry(gameContext.m_BattleInfo.nMapId), RetreatCountry, false);
				if(gameContext.m_BattleInfo.bIsFortAttackNext) {
					m_bIsFortAttack = true;
				}
				else {
					SetTransition(TransitionType.Trans_BattleWin);
				}
				break;
			case BattleResult.BR_Draw:	// both back to their base
				mapInfo.DeleteArmy(gameContext.m_BattleInfo.nArmyIdAtt);
				DeleteArmy(gameContext.m_BattleInfo.nArmyIdAtt, true);
				// Same index shift as above, after the attacker has been removed.
				if(gameContext.m_BattleInfo.nArmyIdDef > gameContext.m_BattleInfo.nArmyIdAtt) { gameContext.m_BattleInfo.nArmyIdDef--; }
				mapInfo.DeleteArmy(gameContext.m_BattleInfo.nArmyIdDef);
				DeleteArmy(gameContext.m_BattleInfo.nArmyIdDef, true);
				SetCountrySide(gameContext.m_BattleInfo.nMapId, RetreatArmy);
				break;
			// A battle result that asks for a fort attack starts it directly.
			case BattleResult.BR_AttackFort:
				LaunchFortAttack(gameContext.m_BattleInfo.nArmyIdAtt, gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.nMapIdFrom);
				break;
			}
			break;
		case SceneFrom.From_Fort:
			m_TurnStep = MapTurnStep.Step_SelectArmy;
			RetreatArmy = gameContext.m_FortInfo.AttackerSide==ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
			Debug.Log("#### return for fort attack : "+gameContext.m_FortInfo.Fr);
			switch(gameContext.m_FortInfo.Fr)
			{
			// A failed fort attack sends the attacker back to its origin country through an army
			// move; the fort attack scene plays after the transition.
			case FortResult.FR_Att_Defeat:
				PlaySfx(m_TurnSide == ARMY_SIDE.AS_North ? MapAudio.Aud_Defeat : MapAudio.Aud_Victory, false);
				SetCountrySide(gameContext.m_FortInfo.nMapId, RetreatArmy);
				SetPlayingArmy(gameContext.m_FortInfo.nArmyIdAtt);
				SetMove(GetCountry(gameContext.m_FortInfo.nMapId), GetCountry(gameContext.m_FortInfo.nMapIdFrom), false);
				SetTransition(TransitionType.Trans_FortLose);
				m_SceneToPlayAfterTransition = Sce_Type.Sce_FortAttack;
				break;
			case FortResult.FR_Att_Complete:
				PlaySfx(m_TurnSide == ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
				SetCountrySide(gameContext.m_FortInfo.nMapId, m_TurnSide);
				SetTransition(TransitionType.Trans_FortWin);
				m_SceneToPlayAfterTransition = Sce_Type.Sce_FortComplete;
				break;
			}
			break;
		// A train result resumes play directly. A failed robbery lets the train go on from the
		// attack point to its destination. A successful one places the train at the attack point
		// and pays the robbing side, through the bank scene shown for the side opposite the turn
		// side.
		case SceneFrom.From_Train:
			m_MapState = MapState.Map_Play;
			switch(gameContext.m_TrainInfo.Tr)
			{
			case TrainResult.TR_Att_Defeat:
				PlaySfx(gameContext.m_TrainInfo.AttackerSide==ARMY_SIDE.AS_North ? MapAudio.Aud_Defeat : MapAudio.Aud_Victory, false);
				m_TurnStep = MapTurnStep.Step_MoveTrain;
				PlayScene(Sce_Type.Sce_TrainMove, false);
				SetTrainSplineMove(gameContext.m_TrainInfo.fAttackTime, gameContext.m_TrainInfo.fDestTime, gameContext.m_TrainInfo.nRwId);
				break;
			case TrainResult.TR_Att_Complete:
				PlaySfx(gameContext.m_TrainInfo.AttackerSide==ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
				Vector3 vTrainPos = gameContext.m_TrainInfo.vAttackPoint;
				vTrainPos.y += MAP_TRAIN_OFFSET_Y;
				vTrainPos.z = MAP_TRAIN_Z;
				m_PsTrain.transform.localPosition = vTrainPos;
				SetObjectActive(m_PsTrain.gameObject, true);
				SetMoneyGain(gameContext.m_TrainInfo.AttackerSide);
				m_TurnStep = MapTurnStep.Step_MoneyGain;
				m_ArmySideForScene = m_TurnSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
				m_SceneToPlayAfterTransition = Sce_Type.Sce_BankOpen;
				m_SceneToFreeze = true;
				SetTransition(TransitionType.Trans_TrainRobed);
				break;
			}
			break;
		}
	}
	#endregion

	#region update
	void Update()
	{
		if(GameSingleton.Instance.m_bDirtyGame) { return; }
		UpdateSpecialSound();

		// A client never runs the game logic. Until initialised it keeps announcing readiness;
		// after that it only animates the blink, map event and scene the server asked for. A local
		// or server map also waits in this branch until InitMapScene has run.
		float fTime = Time.time;
		// client connection check
		if(m_NetBehavior == NetworkBehavior.Client || !m_bNetInitialized) {
			if(m_NetBehavior == NetworkBehavior.Client) {
				if(m_bNetInitialized == false) {
					m_NetInterface.SendServeurImReady();
				}
				else {
					if(m_HLCountry.bIsEnable == true) { // manage blink from server
						UpdateCountryBlink(Time.time);
					}
					if(m_ClientInfo.bPlayMapEvent) {
						MapEvent[] mapEventArray = m_MapEvent.ToArray();
						mapEventArray[m_nActualEvent].UpdateMapEvent(this, true);
					}
					m_ScenePlayer.ClientPlaying();
				}
			}	
			return;
		}
		switch (m_MapState)
		{
		case MapState.Map_Intro:
			return;
		case MapState.Map_help:
			return;
		// Tempo and transition share one timer, where -1 means not started, so the first frame
		// only records the time.
		case MapState.Map_Tempo:
		case MapState.Map_Transition:
			if(m_TempoTime == -1)
			{
				m_TempoTime = fTime;
			}
			else if(m_bIsGameEnded)
			{
				// Once the game has ended, the tempo becomes a 3 s wait before the ending scene
				// loads. Map_Intro then stops further updates.
				if(fTime - m_TempoTime > END_TEMPO_TIME) {
					EndGame();
					m_MapState = MapState.Map_Intro;
				}
				return;
			}
			else
			{
				// A transition popup stays for END_TEMPO_TIME (3 s) and a plain tempo for
				// BACK_TEMPO_TIME (1 s). With transitions hidden, both end on the next frame.
				float fTimeLimit = m_MapState == MapState.Map_Transition ? END_TEMPO_TIME : BACK_TEMPO_TIME;
				if(fTime - m_TempoTime > fTimeLimit || m_bShowTransition == false)
				{
					if(m_MapState == MapState.Map_Transition && m_TransitionPopup != null)
					{
						if(m_bShowTransition) { m_TransitionPopup.ShowHide(false); }
						// A chained transition restarts the timer and stays in Map_Transition.
						// Otherwise a pending battle, fort or train resolution may take over and
						// return.
						if(m_TransitionToPlayAfterTransition != TransitionType.Trans_Count) {
							m_TempoTime = -1;
							SetTransition(m_TransitionToPlayAfterTransition);
							m_TransitionToPlayAfterTransition = TransitionType.Trans_Count;
							return;
						}
						else if(EventLaunchScene()) {
							return;
						}
					}
					m_TempoTime = -1;
					m_MapState = MapState.Map_Play;
					// Moves measure elapsed time from this start time, so resuming play starts the
					// pending move's timing now.
					m_MoveInfo.fStartTime = fTime;
					// Skip and shop are offered only during army selection and movement, and never
					// while a fort attack is pending. Locally they are off on AI turns, and online
					// they are off on this machine during the client's turn.
					if(m_TurnStep == MapTurnStep.Step_SelectArmy 
						|| m_TurnStep == MapTurnStep.Step_SelectMove
						|| m_TurnStep == MapTurnStep.Step_MoveArmy
						) 
					{
						if(m_NetBehavior == NetworkBehavior.None) {
							bool bIsIA = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
							EnableButtons(!bIsIA && !m_bIsFortAttack, !m_bIsFortAttack, false);
						}
						else {
							bool bIsClient = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
							EnableButtons(!bIsClient && !m_bIsFortAttack, !m_bIsFortAttack, !m_bIsFortAttack);
						}
					}
					// Deletions postponed by DeleteArmy during the tempo happen now, because the
					// state is already Map_Play and DeleteArmy no longer queues them.
					foreach(int deleteIdArmy in m_TempoDeleteArmy) {
						Debug.Log("#### delete army in tempo");
						DeleteArmy(deleteIdArmy, true);
					}
					m_TempoDeleteArmy.Clear();
					// During the money step, the bank scene retargets the gold bag to the money
					// slot that the scene player reports.
					if(m_SceneToPlayAfterTransition != Sce_Type.Sce_Count) {
						PlayScene(m_SceneToPlayAfterTransition, m_SceneToFreeze);
						if(m_TurnStep == MapTurnStep.Step_MoneyGain) {
							m_MoveInfo.vEnd = GetMoneyPosition(m_MoveInfo.nActualMoney);
						}
						m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
					}
					
					// A map event prepared by PlayEvent starts only after its announcement
					// transition.
					if(m_bPlayEventAfterTransition) {
						MapEvent[] mapEventArray = m_MapEvent.ToArray();
						mapEventArray[m_nActualEvent].Play(false);
						if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.PlayMapEvent(false); }
						m_bPlayEventAfterTransition = false;
					}
					if(m_TurnStep == MapTurnStep.Step_MoveArmy) {
						PlaySfx(MapAudio.Aud_SelectNorth, false);
					}	
				}
				else if(m_MapState == MapState.Map_Transition && m_TransitionPopup != null && m_bShowTransition) {
					m_TransitionPopup.UpdateInTime();
				}
			}
			break;
		case MapState.Map_Play:
			UpdateGamePlay();
			break;
		// Waits for the frozen scene to finish. It then shows the attacker or defender popup and
		// the queued transition, or hands over to a pending resolution, or resumes play.
		case MapState.Map_Sce:
			bool bIsPlaying = false;
			if(	m_ScenePlayer == null || m_ScenePlayer.IsPlaying(ref bIsPlaying) == false)
			{
				if(m_NetBehavior == NetworkBehavior.Server && bIsPlaying && GameSingleton.Instance.m_bIsOnlineGame) {
					m_NetInterface.StopScene();
				}
				if(m_TransitionToPlayAfterScene != TransitionType.Trans_Count) {
					GameContext gameCtxt = GameSingleton.Instance.gameContext;
					// A debug launch has no real armies, so no info popup is shown.
					if( !gameCtxt.m_bIsDebugLaunch) {
						switch(m_TransitionToPlayAfterScene) {
						case TransitionType.Trans_Battle:
							MapArmyInfo defArmy = new MapArmyInfo();
							defArmy.AInfo = GameSingleton.Instance.GetMapInfo().ArmyArray[gameCtxt.m_BattleInfo.nArmyIdDef].GetClone();
							defArmy.nId = gameCtxt.m_BattleInfo.nArmyIdDef;
							ShowBattleArmyInfoPopup(true, false, defArmy);
							break;
						case TransitionType.Trans_FortAttack:
							ShowDefenderPopup(true, gameCtxt.m_FortInfo.AttackerSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
							break;
						case TransitionType.Trans_TrainAttack:
							ShowDefenderPopup(false, gameCtxt.m_TrainInfo.AttackerSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
							break;
						}
					}
					// play transition after scene if needed
					SetTransition(m_TransitionToPlayAfterScene);
					m_TransitionToPlayAfterScene = TransitionType.Trans_Count;
				}
				else if(!EventLaunchScene()) {
					m_MoveInfo.fStartTime = fTime;
					m_MapState = MapState.Map_Play;
				}
			}
			break;
		case MapState.Map_Pause:
			return;
		case MapState.Map_BattleResolution:
			UpdateBattleResolution();
			break;
		case MapState.Map_AttackResolution:
			UpdateAttackResolution();
			break;
		}
		// Pinch zoom runs in every state that reaches here, which excludes intro, help, pause and
		// the end-game wait.
		UpdateMapPinch();
	}

	private void EndGame() {
		GameSingleton Game = GameSingleton.Instance;
		if(Game.m_bIsOnlineGame == true) { Game.LoadNetworkScene("Ending"); }
		else { Game.LoadScene("Ending"); }
	}

	/// <summary>
	/// Runs the step queued by the transition that just ended. With mini-games on, it loads the
	/// battle, fort or train scene (through the network when online) and leaves the map. Otherwise
	/// it clears the queue, restores the buttons and resolves the fight on the map. It returns
	/// false when nothing was queued, so the caller resumes play.
	/// </summary>
	private bool EventLaunchScene()
	{
		GameSingleton pGame = GameSingleton.Instance;
		GameContext gameCtxt = pGame.gameContext;
		if(pGame.GetMapInfo().IsMiniGamesPlay()) {
			switch(m_SceneToGoAfterTransition)
			{
			case SceneFrom.From_Battle:
				if(m_NetBehavior == NetworkBehavior.None) pGame.LoadScene("Battle");
				else pGame.LoadNetworkScene("Battle");
				return true;
			case SceneFrom.From_Fort:
				if(m_NetBehavior == NetworkBehavior.None) pGame.LoadScene("FortCapture");
				else pGame.LoadNetworkScene("FortCapture");
				return true;
			case SceneFrom.From_Train:
				if(m_NetBehavior == NetworkBehavior.None) pGame.LoadScene("TrainAttack");
				else pGame.LoadNetworkScene("TrainAttack");
				return true;
			}
		}
		else {
			SceneFrom sceneToLaunch = m_SceneToGoAfterTransition;
			m_SceneToGoAfterTransition = SceneFrom.From_Map;	// default

			if(m_NetBehavior == NetworkBehavior.None) {
				bool bIsIA = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
				bool bIsSelectingArmy = (m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove);
				EnableButtons(!bIsIA && bIsSelectingArmy, true, false); 
			}

			switch(sceneToLaunch)
			{
			case SceneFrom.From_Battle:
				SetArmyPlayed(gameCtxt.m_BattleInfo.nArmyIdAtt, true);
				ResolveBattle();
				return true;
			case SceneFrom.From_Fort:
				SetArmyPlayed(gameCtxt.m_FortInfo.nArmyIdAtt, true);
				ResolveFortAttack();
				return true;
			case SceneFrom.From_Train:
				ResolveTrainAttack();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs one frame of the current turn step. Steps follow the order Start, SelectTrain,
	/// MoveTrain, MoneyGain, SelectArmy/SelectMove/MoveArmy, SelectWeather, MoveWeather, MapEvent
	/// (after South's turn only) and EndTurn. AnimPlaying does nothing until another caller changes
	/// the step.
	/// </summary>
	private void UpdateGamePlay() { // play player turn
		UpdateArmyOverFly();
		BlinkButton();
		switch (m_TurnStep)
		{
		case MapTurnStep.Step_Start:
			m_TurnStep = MapTurnStep.Step_SelectTrain;
			break;
		case MapTurnStep.Step_SelectTrain:
			SelectTrain();
			break;
		case MapTurnStep.Step_MoveTrain:
			MoveTrain();
			break;
		case MapTurnStep.Step_MoneyGain:
			GainMoney();
			break;
		case MapTurnStep.Step_SelectArmy:
			// While the shop is open, an AI still has its action polled, and a human closes the
			// shop by tapping outside it.
			if(!m_ShopPopup.IsOpen())
			{
				if(!m_bIsFortAttack) SelectArmy();
			}
			else if(m_MapcontrollerArray[(int)m_TurnSide].IsIA()) {
				m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
			}
			else {
				CheckIfCloseShop();
			}
			break;
		case MapTurnStep.Step_SelectMove:
			if(!m_ShopPopup.IsOpen()) { SelectMove(); }
			else if(m_MapcontrollerArray[(int)m_TurnSide].IsIA()) {
				m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
			}
			else {
				CheckIfCloseShop();
			}
			break;
		case MapTurnStep.Step_MoveArmy:
			MoveArmy();
			break;
		case MapTurnStep.Step_SelectWeather:
			SelectWeather();
			break;
		case MapTurnStep.Step_MoveWeather:
			MoveWeather();
			break;
		case MapTurnStep.Step_MapEvent:
			PlayEvent();
			break;
		case MapTurnStep.Step_EndTurn:
			EndTurn();
			break;
		case MapTurnStep.Step_AnimPlaying:
			break;
		}
	}

	/// <summary>
	/// Starts the turn's train run. It collects the railways whose two end stations both belong to
	/// the turn side. If any exist and the train has not run this turn, a random direction is
	/// chosen and the train crosses them one after another, stopping at the first opponent army on
	/// a line. Otherwise play goes straight to army selection.
	/// </summary>
	private void SelectTrain() {
		m_MoveInfo.bIsEnable = false;
		m_TurnStep = MapTurnStep.Step_MoveTrain;
		int nRwId = 0;
		bool bComputeTrain = false;
		List<int> RailWayIdList = new List<int>();
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		foreach(RailWay Rw in m_RailWayList)
		{
			Country ct0 = GetCountry(Rw.CountryIdArray[0]);
			Country ctLast = GetCountry(Rw.CountryIdArray[Rw.CountryIdArray.Length-1]);
			if( ct0.m_Infos.m_ArmySide == m_TurnSide && ctLast.m_Infos.m_ArmySide == m_TurnSide)
			{
				bComputeTrain = true;
				RailWayIdList.Add(nRwId);
			}
			nRwId++;
		}
		// bIsTrainMove is set once the run has ended or been skipped, and EndTurn clears it, so
		// the train runs at most once per turn.
		if(bComputeTrain && mapInfo.bIsTrainMove == false) {
			nRwId = -1;
			RailWay[] rwArray = m_RailWayList.ToArray();
			RailWay Rw;
			bool bReverse = UnityEngine.Random.Range(0,2) == 0;
			GameContext gtx = GameSingleton.Instance.gameContext;
			gtx.m_HighRailWayInfo.RwId = RailWayIdList.ToArray();
			gtx.m_HighRailWayInfo.bReverse = bReverse;
			// A forward run starts with the first collected railway and a reversed run with the
			// last. For example, railways {0,2,3} reversed run on 3, then 2, then 0, each from
			// spline parameter 1 to 0.
			gtx.m_HighRailWayInfo.nActual = bReverse ? gtx.m_HighRailWayInfo.RwId.Length - 1 : 0;
			nRwId = gtx.m_HighRailWayInfo.RwId[gtx.m_HighRailWayInfo.nActual];
			Rw = rwArray[nRwId];
			SetTrainSplineMove(bReverse ? 1 : 0, bReverse ? 0 : 1, nRwId);
			ComputeTrainAttack(Rw, bReverse);
			SetTransition(TransitionType.Trans_Train);
			m_SceneToPlayAfterTransition = Sce_Type.Sce_TrainMove;
			m_SceneToFreeze = false;
		}
		else
		{
			SetTransition(TransitionType.Trans_Move);
			SetPlayerStartTurnInfo();
			mapInfo.bIsTrainMove = true;
		}
	}

	/// <summary>
	/// Enters army selection and applies the turn side's pinch view, mirroring it to clients.
	/// </summary>
	private void SetPlayerStartTurnInfo() {
		m_TurnStep = MapTurnStep.Step_SelectArmy;
		if(m_PinchManager != null) {
			m_PinchManager.SetPinchInfo( (int)m_TurnSide );
			SentPinchToClient();
		}
	}

	/// <summary>
	/// True if the side owns both end stations of at least one railway. CheckGameEnded counts this
	/// as the side still being in the game.
	/// </summary>
	private bool HasTrain(ARMY_SIDE As) {
		foreach(RailWay Rw in m_RailWayList)
		{
			Country ct0 = GetCountry(Rw.CountryIdArray[0]);
			Country ctLast = GetCountry(Rw.CountryIdArray[Rw.CountryIdArray.Length-1]);
			if( ct0.m_Infos.m_ArmySide == As && ctLast.m_Infos.m_ArmySide == As)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starts a straight-line train move between two points at TRAINSPEED and shows the train at
	/// the start point.
	/// </summary>
	private void SetTrainMove(Vector2 vStart, Vector2 vEnd) {
		float fTime = Time.time;
		m_MoveInfo.vStart = vStart;
		m_MoveInfo.vEnd = vEnd;
		m_MoveInfo.fStartTime = fTime;
		m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / TRAINSPEED;
		m_MoveInfo.bIsEnable = true;
		
		Vector3 vStartPos = m_MoveInfo.vStart;
		vStartPos.y += MAP_TRAIN_OFFSET_Y;
		vStartPos.z = MAP_TRAIN_Z;
		m_PsTrain.transform.localPosition = vStartPos;
		SetObjectActive(m_PsTrain.gameObject, true);
	}

	/// <summary>
	/// Puts the train on railway nRailId, running from spline parameter fStart to fEnd. Without a
	/// spline, the previous start and end points are kept. The duration is the straight distance
	/// between the end points over TRAINSPEED, so a curved track is paced by its chord length.
	/// </summary>
	private void SetTrainSplineMove(float fStart, float fEnd, int nRailId)
	{
		float fTime = Time.time;
		if(m_RWSplineArray != null && m_RWSplineArray[nRailId] != null) {
			m_MoveInfo.vStart = m_RWSplineArray[nRailId].GetPositionAtTime(fStart);
			m_MoveInfo.vEnd = m_RWSplineArray[nRailId].GetPositionAtTime(fEnd);
			m_MoveInfo.fSplineStart = fStart;
			m_MoveInfo.fSplineEnd = fEnd;
			m_MoveInfo.nRwId = nRailId;
			m_MoveInfo.bIsReverse = fStart > fEnd;
		}
		m_MoveInfo.fStartTime = fTime;
		m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / TRAINSPEED;
		m_MoveInfo.bIsEnable = true;
		
		Vector3 vStartPos = m_MoveInfo.vStart;
		vStartPos.y += MAP_TRAIN_OFFSET_Y;
		vStartPos.z = MAP_TRAIN_Z;
		m_PsTrain.transform.localPosition = vStartPos;
		Vector3 vScale = Vector3.one;
		// The x scale is -1 when exactly one of these holds: the run is reversed, or the railway
		// is number 3.
		vScale.x = (m_MoveInfo.bIsReverse != (nRailId == 3)) ? -1 : 1;
		m_PsTrain.transform.localScale = vScale;
		SetObjectActive(m_PsTrain.gameObject, true);
		PlaySfx(MapAudio.Aud_TrainMove, true);
	}

	/// <summary>
	/// Looks for an opponent army along the railway in travel order, and the first one found
	/// becomes the robbery point. The train then stops at that country's spline time and the mask
	/// becomes DestRailAttack. GameContext.m_TrainInfo keeps the attacker, the attack point and the
	/// remaining destination, so the train can resume after a failed robbery. With no opponent on
	/// the line, the mask stays 0 and the train runs to the end.
	/// </summary>
	private void ComputeTrainAttack(RailWay Rw, bool bReverse) {
		ARMY_SIDE As = m_TurnSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		GameContext gtx = GameSingleton.Instance.gameContext;
		m_MoveInfo.nDestinationInfoMask = 0;
		for(int i = 0; i < Rw.CountryIdArray.Length; i++)
		{
			int nRwCIdArray = bReverse ? Rw.CountryIdArray.Length - 1 - i : i;
			if(mapInfo.GetArmyOnMapId(Rw.CountryIdArray[nRwCIdArray]) == As) {
				Country ct = GetCountry(Rw.CountryIdArray[nRwCIdArray]);
				gtx.m_TrainInfo.AttackerSide = As;
				gtx.m_TrainInfo.vDestPoint = m_MoveInfo.vEnd;
				gtx.m_TrainInfo.nRwId = m_MoveInfo.nRwId;
				gtx.m_TrainInfo.fAttackTime = ct.m_Infos.m_fRailWayTime;
				gtx.m_TrainInfo.fDestTime = m_MoveInfo.fSplineEnd;
				gtx.m_TrainInfo.nArmyIdAtt = mapInfo.GetArmyId(Rw.CountryIdArray[nRwCIdArray]);
				if(m_RWSplineArray != null && m_RWSplineArray[m_MoveInfo.nRwId] != null) {
					m_MoveInfo.vEnd = m_RWSplineArray[m_MoveInfo.nRwId].GetPositionAtTime(ct.m_Infos.m_fRailWayTime);
					m_MoveInfo.fSplineEnd = ct.m_Infos.m_fRailWayTime;
				}
				m_MoveInfo.nDestinationInfoMask = DestRailAttack;
				m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / TRAINSPEED;
				return;
			}
		}
	}

	/// <summary>
	/// True if any country on the railway holds an army of the side opposite the turn side. It also
	/// clears the destination mask.
	/// </summary>
	private bool IsTrainAttack(RailWay Rw) {
		ARMY_SIDE As = m_TurnSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		m_MoveInfo.nDestinationInfoMask = 0;
		for(int i = 0; i < Rw.CountryIdArray.Length; i++)
		{
			if(mapInfo.GetArmyOnMapId(Rw.CountryIdArray[i]) == As) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts the distinct end stations of railways whose two ends the side owns. For example,
	/// fully owned A–B and B–C give A, B and C, so 3, while A–D with only A owned adds nothing.
	/// This is the number of gold bags the train pays.
	/// </summary>
	public int GetRailStationCount(ARMY_SIDE As) {
		int nCount = 0;
		List<int> AlreadyProcessedList = new List<int>();
		foreach(RailWay Rw in m_RailWayList)
		{
			Country ct0 = GetCountry(Rw.CountryIdArray[0]);
			Country ctLast = GetCountry(Rw.CountryIdArray[Rw.CountryIdArray.Length-1]);
			if( ct0.m_Infos.m_ArmySide == As && ctLast.m_Infos.m_ArmySide == As)
			{
				if(AlreadyProcessedList.IndexOf(ct0.m_Infos.m_nId) == -1) {
					AlreadyProcessedList.Add(ct0.m_Infos.m_nId);
					nCount++;
				}
				if(AlreadyProcessedList.IndexOf(ctLast.m_Infos.m_nId) == -1) {
					AlreadyProcessedList.Add(ctLast.m_Infos.m_nId);
					nCount++;
				}
			}
		}
		return nCount;
	}
	
	/// <summary>
	/// Counts the distinct end stations the side owns, whether or not the other end is owned too.
	/// The end-game summary uses it.
	/// </summary>
	public int GetRailStationCountAbs(ARMY_SIDE As) {
		int nCount = 0;
		List<int> AlreadyProcessedList = new List<int>();
		foreach(RailWay Rw in m_RailWayList)
		{
			Country ct0 = GetCountry(Rw.CountryIdArray[0]);
			Country ctLast = GetCountry(Rw.CountryIdArray[Rw.CountryIdArray.Length-1]);
			if( ct0.m_Infos.m_ArmySide == As && AlreadyProcessedList.IndexOf(ct0.m_Infos.m_nId) == -1)
			{
				AlreadyProcessedList.Add(ct0.m_Infos.m_nId);
				nCount++;
			}
			if( ctLast.m_Infos.m_ArmySide == As && AlreadyProcessedList.IndexOf(ctLast.m_Infos.m_nId) == -1)
			{
				AlreadyProcessedList.Add(ctLast.m_Infos.m_nId);
				nCount++;
			}
		}
		return nCount;
	}

	/// <summary>
	/// True if the country is an end station of any railway. With a real side, only stations owned
	/// by the other side count, so walking into such a station starts a fort attack. AS_Neutral
	/// skips the owner test.
	/// </summary>
	private bool IsRailSation(int nMapId, ARMY_SIDE As)
	{
		Country ct = GetCountry(nMapId);
		if(As != ARMY_SIDE.AS_Neutral) {
			if(ct.m_Infos.m_ArmySide == ARMY_SIDE.AS_Neutral || ct.m_Infos.m_ArmySide == As) {
				return false;
			}
		}
		foreach(RailWay Rw in m_RailWayList)
		{
			if(nMapId == Rw.CountryIdArray[0] || nMapId == Rw.CountryIdArray[Rw.CountryIdArray.Length-1] )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Moves the train along its spline by elapsed time. On arrival without a robbery, it pays the
	/// turn side's gold bags through SetMoneyGain. With a robbery pending, it plays the attack
	/// scene and queues the robbery transition. After a paid arrival the next collected railway
	/// starts; after the last one, the bank transition and gold gain follow.
	/// </summary>
	private void MoveTrain() {
		bool bStop = !m_MoveInfo.bIsEnable;
		float fTime = Time.time;
		// move
		if(m_MoveInfo.bIsEnable)
		{
			// Fraction of the trip done, from 0 to 1. The spline parameter is interpolated with
			// the same fraction; for example, a reversed 1→0 run at 0.25 sits at 0.75.
			float fRatio = Mathf.Min(1, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos = m_MoveInfo.vStart + fRatio * (m_MoveInfo.vEnd - m_MoveInfo.vStart);
			if(m_RWSplineArray != null && m_RWSplineArray[m_MoveInfo.nRwId] != null) {
				float fPercent = m_MoveInfo.fSplineStart + (m_MoveInfo.fSplineEnd - m_MoveInfo.fSplineStart) * fRatio;
				vPos = m_RWSplineArray[m_MoveInfo.nRwId].GetPositionAtTime(fPercent);
			}
			vPos.y += MAP_TRAIN_OFFSET_Y;
			vPos.z = MAP_TRAIN_Z;
			m_PsTrain.transform.localPosition = vPos;
			if(fRatio == 1) {
				if(m_MoveInfo.nDestinationInfoMask == 0) {
					StopScene();
					StopSfx();
					PlaySfx(MapAudio.Aud_TrainStop, false);
					SetMoneyGain(m_TurnSide);
					bStop = true;
				}
				else {
					StopScene();
					StopSfx();
					PlayScene(Sce_Type.Sce_TrainAttack, true);
					LaunchTrainAttack();
				}
			}
		}
		// Advances through the collected railways in the chosen direction until the end of the
		// list is reached.
		if(bStop) {
			GameContext gtx = GameSingleton.Instance.gameContext;
			if( (gtx.m_HighRailWayInfo.nActual > 0 && gtx.m_HighRailWayInfo.bReverse)
			|| (gtx.m_HighRailWayInfo.nActual < gtx.m_HighRailWayInfo.RwId.Length - 1 && !gtx.m_HighRailWayInfo.bReverse)
			  ){
				if(gtx.m_HighRailWayInfo.bReverse) { gtx.m_HighRailWayInfo.nActual--; }
				else { gtx.m_HighRailWayInfo.nActual++; }
				RailWay[] rwArray = m_RailWayList.ToArray();
				int nRwId = gtx.m_HighRailWayInfo.RwId[gtx.m_HighRailWayInfo.nActual];
				SetTrainSplineMove(gtx.m_HighRailWayInfo.bReverse ? 1 : 0, gtx.m_HighRailWayInfo.bReverse ? 0 : 1, nRwId);
				ComputeTrainAttack(rwArray[nRwId], gtx.m_HighRailWayInfo.bReverse);
			}
			else {
				m_SceneToPlayAfterTransition = Sce_Type.Sce_BankOpen;
				m_SceneToFreeze = true;
				SetTransition(TransitionType.Trans_TrainGain);
				m_TurnStep = MapTurnStep.Step_MoneyGain;
				MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
				mapInfo.bIsTrainMove = true;	// move history

			}
		}
	}

	/// <summary>
	/// Prepares the gold bag flight from the train to the money slot of side As. The bag count is
	/// the turn side's rail station count, and the bag sprite stays hidden until GainMoney moves
	/// it.
	/// </summary>
	private void SetMoneyGain(ARMY_SIDE As) {
		float fTime = Time.time;
		m_MoveInfo.nActualMoney = GameSingleton.Instance.GetArmyMoney(As);
		m_MoveInfo.nTotalGoldBag = GetRailStationCount(m_TurnSide);
		m_MoveInfo.nActualGoldBag =0;
		m_MoveInfo.vStart = m_PsTrain.transform.localPosition;
		m_MoveInfo.vEnd = GetMoneyPosition(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
		m_MoveInfo.fStartTime = fTime;
		m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / GOLDSPEED;
		m_MoveInfo.GoldSide = As;
		m_MoveInfo.bIsEnable = true;

		Vector3 vPsGoldPos = m_MoveInfo.vStart;
		vPsGoldPos.z = 5;
		m_PsGold.transform.localPosition = vPsGoldPos;
		SetObjectActive(m_PsGold.gameObject, false);
	}

	/// <summary>
	/// Switches side, clears the played markers, advances the date when a new round starts,
	/// refreshes the shop for the new side and saves.
	/// </summary>
	private void EndTurn() {
		GameSingleton Game = GameSingleton.Instance;
		m_TurnSide = m_TurnSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		Game.saveData.SetTurnSide(m_TurnSide);

		for(int i = 0; i < m_ArmyArray.Length; i++) {
			if(m_ArmyArray[i].PsAlreadyPlay != null) {	// reset
				SetArmyPlayed(i, false);
			}
		}
		// The date advances once per full round, when play passes back to North.
		if(m_TurnSide == ARMY_SIDE.AS_North) {
			Game.SetDate(Game.GetDate() + 1);
			UpdateDate(false);
		}
		SetTurn(m_TurnSide);
		m_TurnStep = MapTurnStep.Step_Start;
		int nMoney = Game.GetArmyMoney(m_TurnSide);
		if(m_ShopPopup != null) {
			m_ShopPopup.UpdateItemList( nMoney, m_TurnSide, -1);
		}
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		mapInfo.bIsTrainMove = false;
		GameSingleton.Instance.Save(true);	// force save after each side
	}

	public void SetTurn(ARMY_SIDE side)
	{
		m_DatePopup.SetTurn(side);
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetTurnAnimation(side); }
	}

	/// <summary>
	/// Reads the current date, shows it and sends it to clients. bIsInit skips the change
	/// animation.
	/// </summary>
	private void UpdateDate(bool bIsInit) {
		if(m_DatePopup != null) {
			int nDate = GameSingleton.Instance.GetDate();
			UpdateDate(nDate, bIsInit);
			if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.UpdateDate(nDate, bIsInit); }
		}
	}

	public void UpdateDate(int nDate, bool bIsInit) {
		if(m_DatePopup != null) {
			m_DatePopup.SetDate(nDate);
			if(!bIsInit)
			{
				m_DatePopup.SetDateAnim();
			}
		}
	}

	/// <summary>
	/// Moves the storm from its current country to a random neighbour at WEATHERSPEED. When weather
	/// is off, play goes to map events after South's turn and to end of turn after North's.
	/// </summary>
	private void SelectWeather() {
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		if(mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather)) {
			Country ct = GetCountry(mapInfo.nMeteoMapId);
			int nNeighbourId = UnityEngine.Random.Range(0, ct.m_Infos.m_nNeighbourgArray.Length);
			Country ctTarget = GetCountry(ct.m_Infos.m_nNeighbourgArray[nNeighbourId]);
			m_MoveInfo.vStart = new Vector3(ct.m_Infos.m_vPivot.x, ct.m_Infos.m_vPivot.y, -120);
			m_MoveInfo.vEnd = new Vector3(ctTarget.m_Infos.m_vPivot.x, ctTarget.m_Infos.m_vPivot.y, -120);
			m_MoveInfo.fStartTime = Time.time;
			m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / WEATHERSPEED;
			m_MoveInfo.bIsEnable = true;
			m_MoveInfo.nTargetMapId = ctTarget.m_Infos.m_nId;
			m_TurnStep = MapTurnStep.Step_MoveWeather;
			PlaySfx(MapAudio.Aud_CloudRain, true);
			if( !m_bIsWeatherInPlayerTurn) {
				SetTransition(TransitionType.Trans_Weather);
			}
		}
		else {
			if(m_TurnSide == ARMY_SIDE.AS_South ) {
				m_TurnStep = MapTurnStep.Step_MapEvent;
			}
			else {
				m_TurnStep = MapTurnStep.Step_EndTurn;
			}
		}
	}

	/// <summary>
	/// On arrival the storm's country is stored. If an army there belongs to a side with an
	/// umbrella, one umbrella is used and the storm moves again. Otherwise play returns to army
	/// selection (when the storm was bought this turn), or goes on to events or end of turn.
	/// </summary>
	private void MoveWeather()	{
		bool bStop = !m_MoveInfo.bIsEnable;
		float fTime = Time.time;
		if(m_MoveInfo.bIsEnable)
		{
			// move
			float fRatio = Mathf.Min(1, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos = m_MoveInfo.vStart + fRatio * (m_MoveInfo.vEnd - m_MoveInfo.vStart);
			vPos.y += MAP_WEATHER_OFFSET_Y;
			vPos.z = MAP_WEATHER_Z;
			m_PsWeather.transform.localPosition = vPos;
			if(fRatio == 1) {
				bStop = true;
				m_MoveInfo.bIsEnable = false;
				GameSingleton.Instance.SetWeatherMapId(m_MoveInfo.nTargetMapId);
			}
		}

		if(bStop)
		{
			StopSfx();
			MapArmyInfo defendArmy = GetArmyByCountry(m_MoveInfo.nTargetMapId);
			// A true result from AddBonus with -1 is treated as an umbrella spent for the army's
			// side.
			if(defendArmy.nId != -1 && GameSingleton.Instance.AddBonus(defendArmy.AInfo.nSide, 
					ShopItemList.SI_Umbrella, -1) == true) {
				UseBonusInfo((int)defendArmy.AInfo.nSide, ShopItemList.SI_Umbrella);
				m_TurnStep = MapTurnStep.Step_SelectWeather;
				PlaySfx(MapAudio.Aud_Bonus_04, false);
			}
			else if(m_bIsWeatherInPlayerTurn) {
				m_bIsWeatherInPlayerTurn = false;
				m_TurnStep = MapTurnStep.Step_SelectArmy;
				m_HLCountry.bIsEnable = false;
			}
			else if(m_TurnSide == ARMY_SIDE.AS_South ) {
				m_TurnStep = MapTurnStep.Step_MapEvent;
			}
			else {
				m_TurnStep = MapTurnStep.Step_EndTurn;
			}
		}
	}

	/// <summary>
	/// Slides the selected army to its target. On arrival it commits the move to the save data,
	/// then handles the outcome: capture of an empty country, merge with an ally, battle against an
	/// opponent army, or fort attack on an enemy station.
	/// </summary>
	private void MoveArmy()
	{
		bool bStop = !m_MoveInfo.bIsEnable;
		float fTime = Time.time;
		
		// move
		if(m_MoveInfo.bIsEnable)
		{
			float fRatio = Mathf.Min(1, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos = m_MoveInfo.vStart + fRatio * (m_MoveInfo.vEnd - m_MoveInfo.vStart);
			vPos.z = MAP_ARMY_Z;
			m_ArmyArray[m_PlayingArmy.nId].Ps.transform.localPosition = vPos;
			if(fRatio == 1) {
				bStop = true;
				
				bool bDestinationIsArmy = (m_MoveInfo.nDestinationInfoMask & DestOpponentArmyPresent) != 0;
				bool bDestinationIsStation = (m_MoveInfo.nDestinationInfoMask & DestOpponentRailStation) != 0;
				bool bDestinationHasAlly = (m_MoveInfo.nDestinationInfoMask & DestAllyArmyPresent) != 0;
				
				int nStartMapId = m_PlayingArmy.AInfo.nMapId;
				int nArmyIdDel;
				// UpdateMapArmy may change the moving army's index, which is passed by ref. It
				// returns the index of an army removed by a merge, or -1.
				nArmyIdDel = GameSingleton.Instance.saveData.UpdateMapArmy(ref m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, bDestinationHasAlly);
				int PlayArmyId = m_PlayingArmy.nId;
				ARMY_SIDE ArmySide = m_PlayingArmy.AInfo.nSide;
				bool bIsCurrentTurnSide = (m_PlayingArmy.AInfo.nSide == m_TurnSide);
				// Only a move without a fight takes the country. Battles and fort attacks change
				// owners when their result is applied.
				if(!bDestinationIsArmy && !bDestinationIsStation) {
					SetCountrySide(m_MoveInfo.nTargetMapId, m_PlayingArmy.AInfo.nSide);
					// set already played
					if(!bDestinationHasAlly && bIsCurrentTurnSide && m_ArmyArray[PlayArmyId].PsAlreadyPlay != null) {
						SetArmyPlayed(PlayArmyId, true);
					}
				}
				// A merged army's sprite is removed without animation.
				if(nArmyIdDel != -1) {
					DeleteArmy(nArmyIdDel, false);
				}
				if(bDestinationHasAlly) {
					PlayArmySizeAnim(PlayArmyId);
					// set already played
					if(bIsCurrentTurnSide && m_ArmyArray[PlayArmyId].PsAlreadyPlay != null) {
						SetArmyPlayed(PlayArmyId, true);
					}
					// check for army size
					CheckBigArmy(ArmySide);
				}
				if(bDestinationIsArmy) {
					LaunchBattle(m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, bDestinationIsStation, nStartMapId);
				}
				else if(bDestinationIsStation) {
					if(LaunchFortAttack(m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, nStartMapId))
					{
						return;
					}
				}
				// A fort attack left pending by a won battle starts once the retreating defender
				// has reached its new country.
				if(m_bIsFortAttack) {
					GameContext gameContext = GameSingleton.Instance.gameContext;
					int nDefArmyId = GetArmyOnFortAttack(gameContext.m_BattleInfo.nMapId, 
						gameContext.m_BattleInfo.AttackerSide, gameContext.m_BattleInfo.nArmyIdAtt);
					m_bIsFortAttack = false;
					LaunchFortAttack(nDefArmyId, gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.nMapIdFrom);
				}
			}
		}

		if(bStop)
		{
			m_TurnStep = MapTurnStep.Step_SelectArmy;
		}
	}

	/// <summary>
	/// Removes the army sprite at the index MapInfo has just removed; during the tempo state the id
	/// is queued instead. With the animation, the sprite is moved 100 units along negative z and
	/// plays animation 1, and OnArmyAnimEvent destroys it when that ends. Later entries shift down,
	/// so deleting 2 of 5 moves 3 and 4 to 2 and 3; the selection is cleared because its index may
	/// now be wrong.
	/// </summary>
	private void DeleteArmy(int nDeleteArmy, bool bPlayDeleteAnim) {
		if(m_MapState == MapState.Map_Tempo)
		{
			m_TempoDeleteArmy.Add(nDeleteArmy);
		}
		else
		{
			Debug.Log("#### DeleteArmy : "+nDeleteArmy+" ## "+bPlayDeleteAnim);
			int nArmyCount = m_ArmyArray.Length - 1;
			if(bPlayDeleteAnim) { 
				m_ArmyArray[nDeleteArmy].Ps.transform.Translate(new Vector3(0, 0, -100));
				PlayArmyPsAnim(nDeleteArmy, 1);
				PlaySfx(MapAudio.Aud_DeathUnit, false); 
			}
			else { 
				if(m_NetBehavior == NetworkBehavior.None) {
					Tools.DeletePackedSprite(ref m_ArmyArray[nDeleteArmy].Ps);
				}
				else {
					Tools.DeleteNetworkedPackedSprite(ref m_ArmyArray[nDeleteArmy].Ps);
				}
			}
			for(int i = nDeleteArmy; i < nArmyCount; i++) {
				m_ArmyArray[i] = m_ArmyArray[i + 1];
			}
			Array.Resize(ref m_ArmyArray, nArmyCount);
			m_OverflyAInfo.AInfo = null;
			m_OverflyAInfo.nId = -1;
			m_PlayingArmy.AInfo = null;
			m_PlayingArmy.nId = -1;
		}
	}

	/// <summary>
	/// False when the army's soldier count in MapInfo is zero.
	/// </summary>
	private bool CheckArmyAlive(int nId) {
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		if(mapInfo.ArmyArray[nId].GetSoldiersCount() == 0) { return false; }
		return true;
	}

	/// <summary>
	/// Adds the army to MapInfo first, then grows the sprite array, so the new sprite lands at the
	/// same last index.
	/// </summary>
	private void AddArmy(int nMapId, ARMY_SIDE As) {
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		mapInfo.AddArmy(nMapId, As);
		int nArmyCount = m_ArmyArray.Length + 1;
		Array.Resize(ref m_ArmyArray, nArmyCount);
		InstantiateArmy(nArmyCount - 1, mapInfo);
	}

	/// <summary>
	/// Creates the side's army sprite on the map at its country pivot, hooks animation completion,
	/// sets the played marker and plays the size animation for MapInfo entry nId.
	/// </summary>
	private void InstantiateArmy(int nId, MapInfo map) {
		m_ArmyArray[nId] = new ArmyObject();
		if(map.ArmyArray[nId].nSide == ARMY_SIDE.AS_North) {
			m_ArmyArray[nId].Ps = InstantiatePackedSprite(NorthArmyPrefab,true);
		}
		else {
			m_ArmyArray[nId].Ps = InstantiatePackedSprite(SouthArmyPrefab,true);
		}
		m_ArmyArray[nId].Ps.transform.parent = BackGroundMap.transform;
		m_ArmyArray[nId].Ps.transform.localScale = Vector3.one;
		m_ArmyArray[nId].Ps.SetAnimCompleteDelegate(OnArmyAnimEvent);
		Country ct = GetCountry(map.ArmyArray[nId].nMapId);
		Vector3 vArmyPos = ct.m_Infos.m_vPivot;
		vArmyPos.z = MAP_ARMY_Z - 100;
		m_ArmyArray[nId].Ps.gameObject.transform.localPosition = vArmyPos;
		InitAlreadyPlayPs(nId);
		PlayArmySizeAnim(nId);
	}

	/// <summary>
	/// Flies one gold bag at a time to the money slot. Each arrival adds 1 gold and retargets the
	/// next bag to the following slot. With 3 bags and 10 gold, bags land on slots 10, 11 and 12,
	/// and the side ends with 13. After the last bag, army selection begins and the bank-closing
	/// scene plays, followed by the move transition.
	/// </summary>
	private void GainMoney() {
		bool bStop = !m_MoveInfo.bIsEnable;
		float fTime = Time.time;
		// move
		if(m_MoveInfo.bIsEnable)
		{
			float fRatio = Mathf.Min(1, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos = m_MoveInfo.vStart + fRatio * (m_MoveInfo.vEnd - m_MoveInfo.vStart);
			vPos.z = 5;
			m_PsGold.transform.localPosition = vPos;
			SetObjectActive(m_PsGold.gameObject, true);

			if(fRatio == 1) {
				PlaySfx(MapAudio.Aud_TrainMoney, false);	// money counter
				GameSingleton Game = GameSingleton.Instance;
				Game.GainArmyMoney(m_MoveInfo.GoldSide, 1);
				UpdateGoldInfo();
				if(m_ScenePlayer != null) {
					m_ScenePlayer.AddMoney(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
					if(m_NetBehavior == NetworkBehavior.Server) { 
						m_NetInterface.AddScenePlayerMoney(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag); 
					}
				}
				m_MoveInfo.nActualGoldBag++;
				if(m_MoveInfo.nActualGoldBag >= m_MoveInfo.nTotalGoldBag) {
					bStop = true;
					SetObjectActive(m_PsGold.gameObject, false);
					SetObjectActive(m_PsTrain.gameObject, false);
				}
				else {
					m_MoveInfo.fStartTime = fTime;
					m_MoveInfo.vEnd = GetMoneyPosition(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
				}
			}
		}

		if(bStop)
		{
			SetPlayerStartTurnInfo();
			m_TransitionToPlayAfterScene = TransitionType.Trans_Move;
			PlayScene(Sce_Type.Sce_BankClose, true);
		}
	}

	/// <summary>
	/// On its first frame, highlights the countries of armies that can still move; if there are
	/// none on a human turn, the skip button blinks. On each action it takes the army under the
	/// pointer, or the army of the highlighted country tapped. It selects that army if it belongs
	/// to the turn side and has not played, and otherwise shows its info.
	/// </summary>
	private void SelectArmy()
	{
		float fTime = Time.time;
		if(!m_HLCountry.bIsEnable)
		{
			if(InitArmyCountryList()){
				m_HLCountry.bIsEnable = true;
				m_HLCountry.fStartTime = fTime;
			}
			else if(m_MapcontrollerArray[(int)m_TurnSide].IsIA() == false) {
				if(m_MapcontrollerArray[(int)m_TurnSide].IsClient()) {
					AddClientBlinkButton(m_SkipButton);
				}
				else {
					AddBlinkButton(m_SkipButton);
				}
			}
		}
		UpdateCountryBlink(fTime);
		bool bPlayerFinish = false;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null) {	
			bPlayerFinish = m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
			if(m_MapcontrollerArray[(int)m_TurnSide].IsIA()) { 
				UpdateArmyOverFly();
			}
		}
		if(bPlayerFinish) {
			if(m_OverflyAInfo.AInfo == null) {
				Vector2 vPos = Vector2.zero;
				if(m_MapcontrollerArray[(int)m_TurnSide] != null) {
					vPos = GetMapInputPos(m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition());
				}
				Country ct = GetCountryByPos(vPos);
				if(ct != null && m_HLCountry.CtryList.Contains(ct)) {
					m_OverflyAInfo = GetArmyByCountry(ct.m_Infos.m_nId);
				}
			}
			if(m_OverflyAInfo.AInfo != null) { 
				if(m_OverflyAInfo.AInfo.nSide == m_TurnSide && m_OverflyAInfo.AInfo.bAlreadyPlay == false) {
					SetPlayingArmySelected();
				}
				else {
					ShowArmyInfoPopup(true);
				}
			}
			else {
				ShowArmyInfoPopup(false);
			}
		}
	}

	/// <summary>
	/// Takes the hovered army as the one to move and switches to target selection.
	/// </summary>
	private void SetPlayingArmySelected() {
		PlaySfx(m_TurnSide == ARMY_SIDE.AS_North ? MapAudio.Aud_SelectNorth : MapAudio.Aud_SelectSouth, false);
		m_PlayingArmy.AInfo = m_OverflyAInfo.AInfo;
		m_PlayingArmy.nId = m_OverflyAInfo.nId;
		HideAllCountry();
		m_TurnStep = MapTurnStep.Step_SelectMove;
		SetArmySelected(true, m_PlayingArmy.nId);
	}

	/// <summary>
	/// Places the selection ring at a fixed offset from the army sprite and shows or hides it
	/// together with the info popup; nId is not read when deselecting.
	/// </summary>
	private void SetArmySelected(bool bIsSelect, int nId) {
		if(m_SelectionSprite != null) {
			if(bIsSelect) {
				Vector3 vPos = m_ArmyArray[nId].Ps.transform.localPosition;
				vPos.z = MAP_SELECTION_Z;
				vPos.x += SELECTION_OFFSET_X;
				vPos.y += SELECTION_OFFSET_Y;
				m_SelectionSprite.gameObject.transform.localPosition = vPos;
			}
			SetObjectActive(m_SelectionSprite.gameObject, bIsSelect);
		}
		ShowArmyInfoPopup(bIsSelect);
	}

	/// <summary>
	/// The info popup is never shown on an AI turn.
	/// </summary>
	private void ShowArmyInfoPopup(bool bShow) {
		bShow = bShow && (m_OverflyAInfo.AInfo != null);
		if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA()) ShowArmyInfo(bShow, PopupArmyInfoPos.std, m_OverflyAInfo.AInfo);
	}

	private void ShowBattleArmyInfoPopup(bool bShow, bool bAttacker, MapArmyInfo info) {
		ShowArmyInfo(bShow, bAttacker ? PopupArmyInfoPos.Att : PopupArmyInfoPos.Def, info.AInfo);
	}

	/// <summary>
	/// Defender placement uses popup 1 and starts the looping battle sound when fights are resolved
	/// on the map; the other placements use popup 0. The difficulty passed is side × GDiff_Count +
	/// that side's difficulty, a flat index over both sides.
	/// </summary>
	public void ShowArmyInfo(bool bShow, PopupArmyInfoPos PosType, ArmyInfo info) {
		int nIndex = PosType == PopupArmyInfoPos.Def ? 1 : 0;
		if(m_ArmyInfoPopupArray != null && m_ArmyInfoPopupArray[nIndex] != null) {
			switch(PosType)
			{
			case PopupArmyInfoPos.Def:
				m_ArmyInfoPopupArray[nIndex].transform.localPosition = InfoPopupDefPos;
				if(!GameSingleton.Instance.GetMapInfo().IsMiniGamesPlay()) {
					PlaySfx(MapAudio.Aud_Battle, true);
				}
				break;
			case PopupArmyInfoPos.Att:
				m_ArmyInfoPopupArray[nIndex].transform.localPosition = InfoPopupAttPos;
				break;
			case PopupArmyInfoPos.std:
				m_ArmyInfoPopupArray[nIndex].transform.localPosition = InfoPopupStdPos;
				break;
			}
			m_ArmyInfoPopupArray[nIndex].ShowHide(bShow);
			if(bShow == true) {
				int nDifficulty = (( (int)info.nSide) * (int)GameDifficulty.GDiff_Count) + GetSideDifficulty(info.nSide);
				m_ArmyInfoPopupArray[nIndex].SetInfo(info, GetCountry(info.nMapId), nDifficulty);
			}
		}
		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.ShowArmyInfo(bShow, PosType, info);
		}
	}

	/// <summary>
	/// Shows popup 1 as the defender of a fort, named after the fort's country, or as the defender
	/// of a train robbery.
	/// </summary>
	public void ShowDefenderPopup(bool bFortAttack, ARMY_SIDE As) {
		int nIndex = 1;
		if(m_ArmyInfoPopupArray != null && m_ArmyInfoPopupArray[nIndex] != null) {
			string sCountryName = String.Empty;
			GameContext gameContext = GameSingleton.Instance.gameContext;
			if(bFortAttack) {	// get country name
				sCountryName = GetCountry(gameContext.m_FortInfo.nMapId).m_Infos.m_sName;
			}
			int nDifficulty = (( (int)As) * (int)GameDifficulty.GDiff_Count) + GetSideDifficulty(As);
			m_ArmyInfoPopupArray[nIndex].transform.localPosition = InfoPopupDefPos;
			m_ArmyInfoPopupArray[nIndex].ShowDefender(bFortAttack, sCountryName, nDifficulty);
		}
		if(!GameSingleton.Instance.GetMapInfo().IsMiniGamesPlay()) {
			PlaySfx(MapAudio.Aud_Battle, true);
		}
		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.ShowDefenderPopup(bFortAttack, As);
		}
	}

	#region color blink
	/// <summary>
	/// Alpha follows cos(-1 + 2p), where p is the phase within a 0.5 s cycle. It rises from about
	/// 0.54 to 1 at mid-cycle and falls back, so the highlight pulses twice a second.
	/// </summary>
	private void UpdateCountryBlink(float fTime) {
		float fColorTransp = Mathf.Max(0.1f, Mathf.Cos(-1 + 2*((fTime - m_HLCountry.fStartTime)%0.5f / 0.5f)));
		foreach(Country ct in m_HLCountry.CtryList) {
			Color pastelColor = ct.m_Sprite.color;
			ct.m_Sprite.SetColor(new Color(pastelColor.r, pastelColor.g, pastelColor.b, fColorTransp));
		}
	}
	#endregion

	/// <summary>
	/// Highlights the neighbours of the selected army. For a bought unit it uses the free owned
	/// countries already set up by UpdateShopping. Tapping a highlighted target places the new unit
	/// or starts a move. Otherwise a human tapping the army's own country deselects it, and tapping
	/// another playable army selects that one instead.
	/// </summary>
	private void SelectMove() {
		float fTime = Time.time;
		if(!m_HLCountry.bIsEnable) {
			if(InitMoveCountryList()) {
				m_HLCountry.bIsEnable = true;
				m_HLCountry.fStartTime = fTime;
			}
			else {
				m_TurnStep = MapTurnStep.Step_SelectArmy;
				return;
			}
		}
		UpdateCountryBlink(fTime);

		bool bPlayerFinish = false;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null) {
			bPlayerFinish = m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
		}
		if(bPlayerFinish) {
			Vector2 vPos = Vector2.zero;
			if(m_MapcontrollerArray[(int)m_TurnSide] != null) {
				vPos = GetMapInputPos(m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition());
			}
			Country ct = GetCountryByPos(vPos);
			if(ct != null) {
				if(m_HLCountry.CtryList.Contains(ct) == true) {
					PlaySfx(m_TurnSide == ARMY_SIDE.AS_North ? MapAudio.Aud_SelectNorth : MapAudio.Aud_SelectSouth, false);
					if(m_bIsForNewUnit) {
						m_bIsForNewUnit = false;
						m_HLCountry.bIsEnable = false;
						HideAllCountry();
						m_TurnStep = MapTurnStep.Step_SelectArmy;
						AddArmy(ct.m_Infos.m_nId, m_TurnSide);
						bool bIsClient = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
						bool bIsIA = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
						EnableButtons(!bIsIA && !bIsClient, true, true);
					}
					else {
						Country ctStart = GetCountry(m_PlayingArmy.AInfo.nMapId);
						SetMove(ctStart, ct, true);
					}
				}
				else if(!m_bIsForNewUnit) {	// set back
					if(m_PlayingArmy.AInfo != null && ct.m_Infos.m_nId == m_PlayingArmy.AInfo.nMapId  && !m_MapcontrollerArray[(int)m_TurnSide].IsIA()) {
						SetArmySelected(false, -1);
						m_HLCountry.bIsEnable = false;
						HideAllCountry();
						m_TurnStep = MapTurnStep.Step_SelectArmy;
					}
					else if(IsArmyOnCountry(ct.m_Infos.m_nId)) {
						SetArmySelected(false, -1);
						m_OverflyAInfo = GetArmyByCountry(ct.m_Infos.m_nId);
						SetPlayingArmySelected();
					}
				}
			}
		}
	}

	/// <summary>
	/// Records in the destination mask what is at the target. An opponent target starts attack
	/// animations on both armies, and any fight disables skip and shop. A human moving onto an ally
	/// with bTestAlly set is asked to confirm the merge while the map waits in Map_help; otherwise
	/// the move is confirmed at once. Retreats pass bTestAlly false.
	/// </summary>
	private void SetMove(Country start, Country end, bool bTestAlly) {
		m_MoveInfo.nDestinationInfoMask = 0;
		GameSingleton Game = GameSingleton.Instance;
		int nArmyId = -1;
		ARMY_SIDE As = Game.GetArmyOnMapId(end.m_Infos.m_nId, ref nArmyId);		
		if(As != ARMY_SIDE.AS_Neutral) {
			m_MoveInfo.nDestinationInfoMask |= As != m_PlayingArmy.AInfo.nSide ? DestOpponentArmyPresent : DestAllyArmyPresent;
		}
		if(IsRailSation(end.m_Infos.m_nId, m_PlayingArmy.AInfo.nSide)) {
			m_MoveInfo.nDestinationInfoMask |= DestOpponentRailStation;
		}
		if( (m_MoveInfo.nDestinationInfoMask & DestOpponentArmyPresent) != 0) {
			PlayArmyPsAnim(m_PlayingArmy.nId, 4);	// attack animation
			PlayArmyPsAnim(nArmyId, 4);				// attack animation
		}
		if( (m_MoveInfo.nDestinationInfoMask  & (DestOpponentArmyPresent | DestOpponentRailStation) ) != 0) {
			EnableButtons(false, true, false);
		}
		m_MoveInfo.vStart = new Vector3(start.m_Infos.m_vPivot.x, start.m_Infos.m_vPivot.y, start.m_Infos.m_vPivot.z);
		// Both ends use the start pivot's z, so the move stays on one layer.
		m_MoveInfo.vEnd = new Vector3(end.m_Infos.m_vPivot.x, end.m_Infos.m_vPivot.y, start.m_Infos.m_vPivot.z);
		m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / ARMYSPEED;
		m_MoveInfo.bIsEnable = true;
		m_MoveInfo.nTargetMapId = end.m_Infos.m_nId;
		if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA() && bTestAlly && (m_MoveInfo.nDestinationInfoMask & DestAllyArmyPresent) != 0) {
			// confirm
			m_MapState = MapState.Map_help;
			if(m_NetBehavior == NetworkBehavior.None) {
				GameSingleton.Instance.ShowYesNoPopup(true, LangManager.GetInstance().GetString("str_map_fusion"), OnConfirmMove, OnCancelMove);
			}
			else {
				GameSingleton.Instance.ShowYesNoPopupWithSeparateTextForClient(true, "str_map_fusion", "str_map_fusion_opp", OnConfirmMove, OnCancelMove, true
				                                                               , true, !m_MapcontrollerArray[(int)m_TurnSide].IsClient());
			}
		}
		else {
			SetMoveConfirm();
		}
	}

	/// <summary>
	/// Hides the selection and highlights and starts the move clock; MoveArmy runs from the next
	/// frame.
	/// </summary>
	public void SetMoveConfirm() {
		float fTime = Time.time;
		SetArmySelected(false, -1);
		m_MoveInfo.fStartTime = fTime;
		HideAllCountry();
		m_TurnStep = MapTurnStep.Step_MoveArmy;
	}
		
	public void OnConfirmMove() {
		GameSingleton.Instance.ShowYesNoPopup(false);
		m_MapState = MapState.Map_Play;
		SetMoveConfirm();
	}
	
	/// <summary>
	/// Clearing bIsEnable makes SelectMove rebuild the neighbour highlight on the next frame.
	/// </summary>
	public void OnCancelMove() {
		GameSingleton.Instance.ShowYesNoPopup(false);
		m_HLCountry.bIsEnable = false;
		m_MapState = MapState.Map_Play;
		m_TurnStep = MapTurnStep.Step_SelectMove;
	}

	private void UpdateArmyOverFly() {
		m_OverflyAInfo = GetOverFlyArmy();
	}
		
	/// <summary>
	/// Reads the map XML. Each COUNTRY creates a Country sprite under the map at z -10, and each
	/// RAILWAY and MAPEVENT is appended in file order, which fixes their indices. Returns false
	/// when the loaded text is empty.
	/// </summary>
	public bool LoadFile( string sFileName )
	{
		bool bIsInStreaming = true;
		string file = Tools.LoadTextFile(sFileName, ".xml", ref bIsInStreaming);
		
		if(file != string.Empty)
		{
			StringReader txt = new StringReader (file);
			if(bIsInStreaming) { txt.Read(); } // because <?xml version="1.0" encoding="utf-8"?>
			XmlReader xr = XmlReader.Create(txt);
			
			while (xr.Read ())
			{
                if (xr.NodeType == XmlNodeType.Element)
                {
				switch(xr.Name.ToUpper()) 
				{
				case "COUNTRY":
					CountryInfos coInfo = new CountryInfos();
					coInfo.ReadFromXml(ref xr);
					Country cty = new Country(coInfo, ArmyflagPrefab, BackGroundMap.transform);
					Vector3 vPos = cty.m_Sprite.gameObject.transform.localPosition;
					vPos.z = -10;
					cty.m_Sprite.gameObject.transform.localPosition = vPos;
					m_CountryList.Add(cty);
					break;
				case "RAILWAY":
					m_RailWayList.Add(ReadRailWayFromXml(ref xr));
					break;
				case "MAPEVENT":
					MapEvent mapEvent = new MapEvent();
					mapEvent.m_ParentGameObject = BackGroundMap;
					mapEvent.ReadMapEventFromXml(ref xr);
					m_MapEvent.Add(mapEvent);
					break;
				  }
                }
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reads stepCount STP country ids into the railway's ordered country list, whose first and
	/// last entries are its stations. It then skips to the closing RAILWAY tag so LoadFile resumes
	/// after it. A missing STP logs an error and leaves the remaining ids at 0.
	/// </summary>
	public RailWay ReadRailWayFromXml(ref XmlReader xr)
	{
		RailWay RW;
		RW = new RailWay();
		int nStepCount = int.Parse(xr.GetAttribute("stepCount"));
		if (Tools.FindStartElement("RWSTEP_ARRAY", ref xr))
        {
            RW.CountryIdArray = new int[nStepCount];
			for (int i=0; i<nStepCount; i++)
            {
				if(!Tools.FindStartElement("STP", ref xr)) { 
					Debug.LogError("Error in XML File, can't find expected STP");
					break;
				}
                RW.CountryIdArray[i] = int.Parse(xr.GetAttribute("nId"));
            }
        }
        while (xr.Read() && (xr.Name.ToUpper() != "RAILWAY" || xr.NodeType != XmlNodeType.EndElement)) {}
		return RW;
	}

	/// <summary>
	/// Linear search by country id; returns null if none matches.
	/// </summary>
	public Country GetCountry(int nId)
	{
		foreach(Country ct in m_CountryList)
		{
			if(ct.m_Infos.m_nId == nId) { return ct; }
		}
		return null;
	}

	public void HideAllCountry()
	{
		UpdateCountryHiding();
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.HideAllCountry(); }
	}

	/// <summary>
	/// Hides neutral countries and shows owned ones at alpha 0.8, which also ends any blink.
	/// </summary>
	public void UpdateCountryHiding() {
		foreach(Country ct in m_CountryList)
		{
			if(ct.m_Infos.m_ArmySide == ARMY_SIDE.AS_Neutral)
			{
				ct.ShowHide(false);
			}
			else {
				Color pastelColor = ct.m_Sprite.color;
				ct.m_Sprite.SetColor(new Color(pastelColor.r, pastelColor.g, pastelColor.b, 0.8f));
			}
		}
		m_HLCountry.bIsEnable = false;
	}

	/// <summary>
	/// Creates one sprite per army in MapInfo, in the same order.
	/// </summary>
	public void InitTroup()
	{
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		int nArmyCount = map.ArmyArray.Length;
		m_ArmyArray = new ArmyObject[nArmyCount];
		for(int i = 0; i < map.ArmyArray.Length; i++)
		{
			InstantiateArmy(i, map);
		}
	}

	/// <summary>
	/// The "PlayedArmy" child marks an army that has already moved. It is shown only for the side
	/// whose turn it is.
	/// </summary>
	public void InitAlreadyPlayPs(int i) {
		Transform child = m_ArmyArray[i].Ps.transform.Find("PlayedArmy");
		if(child != null) {
			m_ArmyArray[i].PsAlreadyPlay = child.gameObject.GetComponentInChildren<PackedSprite>();
			if(m_ArmyArray[i].PsAlreadyPlay) {
				MapInfo map = GameSingleton.Instance.GetMapInfo();
				m_ArmyArray[i].PsAlreadyPlay.gameObject.SetActiveRecursively(map.ArmyArray[i].bAlreadyPlay && m_TurnSide == map.ArmyArray[i].nSide);
				if(m_NetBehavior == NetworkBehavior.Server) { 
					m_NetInterface.SetArmyPlayed(m_ArmyArray[i].Ps.gameObject, map.ArmyArray[i].bAlreadyPlay && m_TurnSide == map.ArmyArray[i].nSide);
				}
			}
		}
	}

	public void SetArmyPlayed(int nId, bool bPlayed) {
		if(m_ArmyArray[nId].PsAlreadyPlay) {
			m_ArmyArray[nId].PsAlreadyPlay.gameObject.SetActiveRecursively(bPlayed);
			if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetArmyPlayed(m_ArmyArray[nId].Ps.gameObject, bPlayed); }
		}
	}

	/// <summary>
	/// Maps army size 0, 1 and 2 to animations 0, 2 and 3; any other size plays 0. Animation 1 is
	/// the death animation and 4 the attack animation.
	/// </summary>
	public void PlayArmySizeAnim(int nId) {
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		int nSize = map.ArmyArray[nId].GetArmySize();
		int nAnimId = 0;
		switch(nSize) {
		case 0: nAnimId = 0; break;
		case 1: nAnimId = 2; break;
		case 2: nAnimId = 3; break;
		}
		PlayArmyPsAnim(nId, nAnimId);
	}

	/// <summary>
	/// Applies the saved owners to the country sprites and shows them.
	/// </summary>
	public void InitCountrySide()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		foreach(OccupiedCountry occCtry in mapInfo.OccupiedCountryList)
		{
			Country	country = GetCountry(occCtry.nId);
			country.m_Infos.m_ArmySide = occCtry.nSide;
			country.UpdateCountrySide();
			country.ShowHide(true);
			if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetCountrySide(occCtry.nId, occCtry.nSide, true); }
		}
	}

	/// <summary>
	/// Changes a country's owner on screen and in the save. When the save reports a change, a human
	/// turn earns the capture achievement. A station also refreshes the rail highlights and checks
	/// the rail achievement, earned when a non-AI side holds m_nRailStationCount stations. The end
	/// of game is then checked.
	/// </summary>
	public void SetCountrySide(int nId, ARMY_SIDE As)
	{
		Country	country = GetCountry(nId);
		country.m_Infos.m_ArmySide = As;
		country.UpdateCountrySide();
		country.ShowHide(true);
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetCountrySide(nId, As, true); }
		if(GameSingleton.Instance.SetCountrySide(nId, As)) { 	// set case number

			// for achievement
			if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA()) {
				GameSingleton.Instance.AddAchievement(GameCenterAchievement.GC_CapturedStateCount, 1);
			}
			if(IsRailSation(nId, ARMY_SIDE.AS_Neutral)) {	// just to be sure
				CheckRailStationOwner();
				if(GetRailStationCount(As) == m_nRailStationCount && !m_MapcontrollerArray[(int)As].IsIA()) {	// all rail send to opponent
					if(!m_MapcontrollerArray[(int)As].IsClient()) GameSingleton.Instance.AddAchievement(GameCenterAchievement.GC_RailMaster, 1);
					else GameSingleton.Instance.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_RailMaster, 1);
				}
			}
			CheckGameEnded();
		}
	}

	public MapArmyInfo GetOverFlyArmy()
	{
		Vector2 vPos = Vector2.zero;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null) {
			vPos = GetMapInputPos( m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition() );
		}
		return GetArmyByPos(vPos);
	}

	/// <summary>
	/// Hit-tests each army sprite's rectangle centred on its position. The first hit is returned;
	/// with no hit, nId is -1.
	/// </summary>
	public MapArmyInfo GetArmyByPos(Vector2 vPos) {
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		MapArmyInfo info; info.nId = -1; info.AInfo = null;
		for(int i = 0; i < m_ArmyArray.Length; i++)
		{
			if(m_ArmyArray[i].Ps != null) {
				Rect buttonRect = new Rect(m_ArmyArray[i].Ps.transform.localPosition.x - m_ArmyArray[i].Ps.width / 2, m_ArmyArray[i].Ps.transform.localPosition.y - m_ArmyArray[i].Ps.height / 2, m_ArmyArray[i].Ps.width, m_ArmyArray[i].Ps.height);
				if(buttonRect.Contains(vPos) && map.ArmyArray[i] != null) {
					info.AInfo = map.ArmyArray[i];
					info.nId = i;
					return info;
				}
			}
		}
		return info;
	}

	/// <summary>
	/// Returns the first army in MapInfo standing on the country, or nId -1.
	/// </summary>
	public MapArmyInfo GetArmyByCountry(int nMapId) {
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		MapArmyInfo info; info.nId = -1; info.AInfo = null;
		for(int i = 0; i < m_ArmyArray.Length; i++)
		{
			if(m_ArmyArray[i].Ps != null && map.ArmyArray[i].nMapId == nMapId) {
				info.AInfo = map.ArmyArray[i];
				info.nId = i;
				return info;
			}
		}
		return info;
	}

	public void SetPlayingArmy(int nId) {
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		m_PlayingArmy.nId = nId;
		m_PlayingArmy.AInfo = map.ArmyArray[nId];
	}

	/// <summary>
	/// Taps on the shop button are ignored. Otherwise each country's sprite rectangle is checked,
	/// then the country tests the offset within its texture, so overlapping rectangles resolve to
	/// the country shape under the tap.
	/// </summary>
	public Country GetCountryByPos(Vector2 vPos)
	{
		if(m_ShopPopup.IsOnShopButton( vPos )) { return null;}
		m_vInputPos = vPos; // debug
		foreach(Country ct in m_CountryList)
		{
			Rect buttonRect = new Rect(ct.m_Sprite.transform.localPosition.x-ct.m_Sprite.width/2, ct.m_Sprite.transform.localPosition.y-ct.m_Sprite.height/2, ct.m_Sprite.width, ct.m_Sprite.height);
			if( buttonRect.Contains(vPos) )
			{
				Vector2 vPosInTexture = vPos - new Vector2(buttonRect.x, buttonRect.y);
				if(ct.IsInTexture(vPosInTexture)) 
				{
					return ct;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Highlights the countries of the turn side's armies that have not played. An army under the
	/// storm is marked played instead, so it cannot move this turn. Returns whether any army is
	/// left to move, and sends the id list to clients.
	/// </summary>
	bool InitArmyCountryList()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nArmyCount = mapInfo.ArmyArray.Length;
		int[] CtryArray = new int[nArmyCount];
		int nCtryCount = 0;
		if(m_HLCountry.CtryList == null) { 
			m_HLCountry.CtryList = new List<Country>(); 
		}	
		else { 
			m_HLCountry.CtryList.Clear(); 
		}
		bool bHasArmy = false;
		for(int i = 0; i < nArmyCount; i++) {
			if(mapInfo.ArmyArray[i].nSide == m_TurnSide && mapInfo.ArmyArray[i].bAlreadyPlay == false) {
				if(mapInfo.ArmyArray[i].nMapId == mapInfo.nMeteoMapId) {
					mapInfo.ArmyArray[i].bAlreadyPlay = true;
					SetArmyPlayed(i, true);
				}
				else {
					Country ct = GetCountry(mapInfo.ArmyArray[i].nMapId);
					bHasArmy = true;
					ct.ShowHide(true);
					m_HLCountry.CtryList.Add(ct);
					CtryArray[nCtryCount] = ct.m_Infos.m_nId;
					nCtryCount++;
				}
			}
		}
		Array.Resize<int>(ref CtryArray, nCtryCount);
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetHLCountry(CtryArray); }
		return bHasArmy;
	}

	/// <summary>
	/// Client side: rebuilds the highlight list from the ids sent by the server, and starts
	/// blinking if there are any.
	/// </summary>
	public void SetHLList(int[] array) {		
		if(m_HLCountry.CtryList == null) { 
			m_HLCountry.CtryList = new List<Country>(); 
		}	
		else { 
			m_HLCountry.CtryList.Clear(); 
		}
		for(int i = 0; i < array.Length; i++) {
			Country ct = GetCountry(array[i]);
			ct.ShowHide(true);
			m_HLCountry.CtryList.Add(ct);
		}
		if(array.Length > 0) {
			m_HLCountry.bIsEnable = true;
			m_HLCountry.fStartTime = Time.time;
		}
	}

	/// <summary>
	/// True if an army of the turn side that can still move stands on the country.
	/// </summary>
	private bool IsArmyOnCountry(int nMapId)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nArmyCount = mapInfo.ArmyArray.Length;
		for(int i = 0; i < nArmyCount; i++) {
			if(mapInfo.ArmyArray[i].nSide == m_TurnSide && mapInfo.ArmyArray[i].bAlreadyPlay == false && mapInfo.ArmyArray[i].nMapId == nMapId) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Highlights every neighbour of the selected army's country. CtryList must already exist;
	/// InitArmyCountryList creates it.
	/// </summary>
	bool InitMoveCountryList()
	{
		if(m_PlayingArmy.AInfo != null)
		{
			Country ctStart = GetCountry(m_PlayingArmy.AInfo.nMapId);
			int[] CtryArray = new int[ctStart.m_Infos.m_nNeighbourgArray.Length];
			m_HLCountry.CtryList.Clear();
			for(int i = 0; i < ctStart.m_Infos.m_nNeighbourgArray.Length; i++)
			{
				Country ct = GetCountry(ctStart.m_Infos.m_nNeighbourgArray[i]);
				ct.ShowHide(true);
				m_HLCountry.CtryList.Add(ct);
				CtryArray[i] = ct.m_Infos.m_nId;
			}
			if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetHLCountry(CtryArray); }
			return true;
		}
		return false;
	}

	/// <summary>
	/// Targets for a bought unit are the countries the turn side owns with no army on them.
	/// </summary>
	bool InitNewUnitCountryList()
	{
		HideAllCountry();
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		m_HLCountry.CtryList.Clear();
		m_HLCountry.bIsEnable = false;
		int[] CtryArray = new int[m_CountryList.Count];
		int nCtryCount = 0;
		foreach(Country ct in m_CountryList)
		{
			if(ct.m_Infos.m_ArmySide == m_TurnSide && map.GetArmyOnMapId(ct.m_Infos.m_nId) == ARMY_SIDE.AS_Neutral)
			{
				m_HLCountry.CtryList.Add(ct);
				ct.ShowHide(true);
				m_HLCountry.bIsEnable = true;
				CtryArray[nCtryCount] = ct.m_Infos.m_nId;
				nCtryCount++;
			}
		}
		Array.Resize<int>(ref CtryArray, nCtryCount);
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetHLCountry(CtryArray); }
		return true;
	}

	/// <summary>
	/// Returns a random neighbour owned by As, or null when there is none.
	/// </summary>
	Country GetRetreatCountry(int nCtryId, ARMY_SIDE As)
	{
		Country[] CtryArray = new Country[0];
		Country ct = GetCountry(nCtryId);
		for(int i = 0; i < ct.m_Infos.m_nNeighbourgArray.Length; i++)
		{
			Country ctNeighbour = GetCountry(ct.m_Infos.m_nNeighbourgArray[i]);
			if( ctNeighbour.m_Infos.m_ArmySide == As)
			{
				Array.Resize<Country>(ref CtryArray, CtryArray.Length+1);
				CtryArray[CtryArray.Length-1] = ctNeighbour;
			}
		}
		if(CtryArray.Length == 0) { return null; }
		int nRandId = UnityEngine.Random.Range(0, CtryArray.Length);
		return CtryArray[nRandId];
	}

	/// <summary>
	/// Refreshes both sides' gold display and the shop's item list for the turn side's gold.
	/// </summary>
	public void UpdateGoldInfo()
	{
		GameSingleton Game = GameSingleton.Instance;
		for(int i = 0; i < 2; i++) {
			int nMoney = Game.GetArmyMoney((ARMY_SIDE)i);
			m_ArmyGoldPopup.SetInfos(i, nMoney);
			if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetArmyGoldInfos(i, nMoney); }
		}
		if(m_ShopPopup != null) {
			int nMoney = Game.GetArmyMoney(m_TurnSide);
			m_ShopPopup.UpdateItemList(nMoney, m_TurnSide, -1);
		}
	}

	/// <summary>
	/// Shows the protection and umbrella bonuses each side holds, and packs them into a mask for
	/// clients. Bit 2i is side i's protection and bit 2i+1 its umbrella; for example, side 1
	/// holding only an umbrella gives 8.
	/// </summary>
	public void UpdateItemInfo()
	{
		GameSingleton Game = GameSingleton.Instance;
		MapInfo Mapinfo = Game.GetMapInfo();
		int nMask = 0;
		for(int i = 0; i < 2; i++) {
			if(Mapinfo.GetBonusCount((ARMY_SIDE)i, ShopItemList.SI_IndianProtect) > 0) {
				nMask |= 1 << (i * 2);
				AddBonusInfo(i, ShopItemList.SI_IndianProtect);
			}
			if(Mapinfo.GetBonusCount((ARMY_SIDE)i, ShopItemList.SI_Umbrella) > 0) {
				nMask |= 1 << ((i * 2) + 1);
				AddBonusInfo(i, ShopItemList.SI_Umbrella);
			}
		}
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetItemInfos(nMask); }
	}

	/// <summary>
	/// Client side: unpacks the same mask.
	/// </summary>
	public void UpdateItemInfo(int nMask) {
		for(int i = 0; i < 2; i++) {
			if((nMask & (1 << (i * 2))) != 0) {
				AddBonusInfo(i, ShopItemList.SI_IndianProtect);
			}
			if((nMask & (1 << ((i * 2) + 1))) != 0) {
				AddBonusInfo(i, ShopItemList.SI_Umbrella);
			}
		}
	}

	/// <summary>
	/// Applies a bought item. Online, the shop shows the item blinking and closes after a second;
	/// locally it closes at once. Bonuses are added to the buying side. A human buyer then sees a
	/// message, with a separate text for the other player.
	/// </summary>
	public void UpdateShopping(ShopItemList Si) {
		GameSingleton Game = GameSingleton.Instance;
		Debug.Log("### UpdateShopping : "+m_NetBehavior);
		if(m_NetBehavior != NetworkBehavior.None) {
			m_ShopPopup.SetItemBlinking(Si);
			m_NetInterface.SetItemBlinking(Si);
			StartCoroutine(CloseShopAfterTime(1.0f));
		}
		else {
			m_ShopPopup.ShowHide(false, false, false, Game.GetArmyMoney(m_TurnSide), m_TurnSide);
			CloseShopPopup();
		}
		switch(Si)
		{
		// A bought unit reuses the move-target step to choose its country, with skip and shop
		// disabled until it is placed.
		case ShopItemList.SI_NewUnit:
			InitNewUnitCountryList();
			m_bIsForNewUnit = true;
			m_TurnStep = MapTurnStep.Step_SelectMove;
			RemoveBlinkButton(m_SkipButton);
			EnableButtons(false, false, false, m_NetBehavior != NetworkBehavior.None);
			break;
		case ShopItemList.SI_CannonAmmunition:
		case ShopItemList.SI_ShootSpeed:
		case ShopItemList.SI_LiveUp:
			Game.AddBonus(m_TurnSide, Si, 1);
			break;
		case ShopItemList.SI_IndianProtect:
			AddBonusInfo((int)m_TurnSide, ShopItemList.SI_IndianProtect);
			goto case ShopItemList.SI_CannonAmmunition;
		// If the storm sits over one of the buyer's armies, the umbrella is used at once: that
		// army may play again and the storm moves during the turn. Otherwise the umbrella is kept
		// as a bonus.
		case ShopItemList.SI_Umbrella:
			MapArmyInfo meteoArmyInfo = GetArmyByCountry(Game.GetWeatherMapId());
			if(meteoArmyInfo.nId != -1 && meteoArmyInfo.AInfo.nSide == m_TurnSide) {
				PlaySfx(MapAudio.Aud_Bonus_04, false);
				MapInfo mapInfo = Game.GetMapInfo();
				mapInfo.ResetArmyPlayed(meteoArmyInfo.nId);
				SetArmyPlayed(meteoArmyInfo.nId, false);
				m_bIsWeatherInPlayerTurn = true;
				m_TurnStep = MapTurnStep.Step_SelectWeather;
				UpdateGoldInfo();
				return;
			}
			AddBonusInfo((int)m_TurnSide, ShopItemList.SI_Umbrella);
			goto case ShopItemList.SI_CannonAmmunition;
		}
		// Message keys carry their parameters as "key#%TOKEN%;value".
		UpdateGoldInfo();
		if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
		{
			// show popup
			string strInfo = string.Empty;
			string strInfoClient = string.Empty;
			bool bCountInfo = true;
			int nCount = 0;
			MapInfo map = GameSingleton.Instance.GetMapInfo();
			bool bIsNotMiniGame = !map.IsMiniGamesPlay();
			switch(Si)
			{
			case ShopItemList.SI_NewUnit:
				strInfo = "str_buy_unit"; 
				strInfoClient = "str_buy_unit_opp";
				break;
			case ShopItemList.SI_CannonAmmunition:
				bCountInfo = false;
				nCount = Game.GetBonusCount(m_TurnSide, Si);
				strInfo = "str_buy_cannon#%COUNT%;"+nCount;
				strInfoClient = "str_buy_cannon_opp#%COUNT%;"+nCount;
				break;
			case ShopItemList.SI_ShootSpeed:
				bCountInfo = false;
				nCount = Game.GetBonusCount(m_TurnSide, Si);
				strInfo = (bIsNotMiniGame ? "str_buy_gunspeedTactic" : "str_buy_gunspeed")+"#%TIME%;"+nCount;
				strInfoClient = (bIsNotMiniGame ? "str_buy_gunspeedTactic_opp" : "str_buy_gunspeed_opp")+"#%TIME%;"+nCount;
				break;
			case ShopItemList.SI_LiveUp:
				bCountInfo = false;
				nCount = Game.GetBonusCount(m_TurnSide, Si);
				strInfo = (bIsNotMiniGame ? "str_buy_extraLifeTactic" : "str_buy_extraLife")+"#%HEART%;"+nCount;
				strInfoClient = (bIsNotMiniGame ? "str_buy_extraLifeTactic_opp" : "str_buy_extraLife_opp")+"#%HEART%;"+nCount;
				break;
			case ShopItemList.SI_IndianProtect:
				strInfo = "str_buy_protect";
				strInfoClient = "str_buy_protect_opp";
				break;
			case ShopItemList.SI_Umbrella:
				strInfo = "str_buy_weather";
				strInfoClient = "str_buy_weather_opp";
				break;
			}
			GameSingleton.Instance.ShowInfoTextWithOwnerAndDifferentTextForClient(true, OnShopPopupPress, strInfo, strInfoClient, bCountInfo, true, !m_MapcontrollerArray[(int)m_TurnSide].IsClient());
			GameSingleton.Instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
			// Map_Intro stops updates until OnShopPopupPress closes the message.
			m_MapState = MapState.Map_Intro;
		}
	}

	/// <summary>
	/// Online, the shop stays open for fWaitTime seconds so the bought item can be seen blinking.
	/// </summary>
	private IEnumerator CloseShopAfterTime(float fWaitTime) {
		yield return new WaitForSeconds(fWaitTime);
		GameSingleton pGame = GameSingleton.Instance;
		m_ShopPopup.ShowHide(false, false, false, pGame.GetArmyMoney(m_TurnSide), m_TurnSide);
		CloseShopPopup();
	}

	public void AddBonusInfo(int nSide, ShopItemList Si)
	{
		m_ArmyGoldPopup.AddBonus(nSide, Si);
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.AddBonusInfo( nSide, Si); }
	}
	
	public void UseBonusInfo(int nSide, ShopItemList Si)
	{
		m_ArmyGoldPopup.UseBonus(nSide, Si);
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.UseBonusInfo( nSide, Si); }
	}

	/// <summary>
	/// Closes the message, resets the controller's last input time and resumes play.
	/// </summary>
	public void OnShopPopupPress()
	{
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, true);
		m_MapcontrollerArray[(int)m_TurnSide].ReSetLastInputTime();
		m_MapState = MapState.Map_Play;
	}

	public bool IsNewUnit()
	{
		return m_bIsForNewUnit;
	}

	/// <summary>
	/// A new game, or a save without a storm position, puts the storm on a random country id in
	/// 0..count-1.
	/// </summary>
	public void InitWeather(bool bStart) {
		int nMapId = GameSingleton.Instance.GetWeatherMapId();
		if(bStart || nMapId == -1) {
			nMapId = UnityEngine.Random.Range(0, m_CountryList.Count);
		}
		SetWeather(nMapId);
	}
	/// <summary>
	/// -1 leaves the storm where it is.
	/// </summary>
	public void SetWeather(int nId)
	{
		if(nId != -1) {
			Country ct = GetCountry(nId);
			if(m_PsWeather != null)
			{
				Vector3 vPos = ct.m_Infos.m_vPivot;
				vPos.y += MAP_WEATHER_OFFSET_Y;
				vPos.z = MAP_WEATHER_Z;
				m_PsWeather.transform.localPosition = vPos;
				GameSingleton.Instance.SetWeatherMapId(nId);
			}
		}
	}
	
	/// <summary>
	/// Records the battle in GameContext: attacker, the defender found on the target, origin and
	/// whether a fort attack follows. It then rolls the battlefield and plays the battle scene with
	/// the battle transition queued behind it. Attacker id -1 marks a debug launch. It always
	/// returns false.
	/// </summary>
	public bool LaunchBattle(int nAttId, int nMapId, bool bIsFortAttack, int nMapIdFrom)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		ComputeBattleMapId(nMapId);
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_BattleInfo.nArmyIdAtt = nAttId;
		gameContext.m_BattleInfo.nMapId = nMapId;
		gameContext.m_BattleInfo.nMapIdFrom = nMapIdFrom;
		gameContext.m_BattleInfo.nArmyIdDef = mapInfo.GetOtherArmyOnMapId(nMapId, nAttId);
		gameContext.m_BattleInfo.AttackerSide = m_TurnSide;
		gameContext.m_BattleInfo.bIsFortAttackNext = bIsFortAttack;
		gameContext.m_FromScene = SceneFrom.From_Map;
		gameContext.m_bIsDebugLaunch = nAttId == -1;
		gameContext.m_BattleInfo.bIsIARetreat = true;
		// check for player retreat possibility
		ARMY_SIDE RetreatArmy = m_TurnSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		// An AI defender with nowhere to retreat is flagged so that retreat is not offered to it.
		if(m_MapcontrollerArray[(int)RetreatArmy].IsIA()) {
			Country ct = GetRetreatCountry(gameContext.m_BattleInfo.nMapId, RetreatArmy);
			if(ct == null) {
				gameContext.m_BattleInfo.bIsIARetreat = false;
			}
		}
		
		m_TransitionToPlayAfterScene = TransitionType.Trans_Battle;
		PlayScene(Sce_Type.Sce_Battle, true);
		if(!gameContext.m_bIsDebugLaunch) {
			// The popup shows a copy of the attacker placed at its origin country.
			MapArmyInfo attArmy; attArmy = new MapArmyInfo(); attArmy.AInfo = GameSingleton.Instance.GetMapInfo().ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].GetClone();
			attArmy.AInfo.nMapId = gameContext.m_BattleInfo.nMapIdFrom;
			attArmy.nId = gameContext.m_BattleInfo.nArmyIdAtt;
			ShowBattleArmyInfoPopup(true, true, attArmy);
		}
		return false;
	}

	/// <summary>
	/// Returns the army of side As on the country, or nDefault if there is none.
	/// </summary>
	public int GetArmyOnFortAttack(int nMapId, ARMY_SIDE As, int nDefault) {
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nArmyId = mapInfo.GetArmyId(nMapId);
		if(nArmyId != -1 && mapInfo.ArmyArray[nArmyId].nSide == As)
			return nArmyId;
		return nDefault;
	}
	
	/// <summary>
	/// Records the fort attack in GameContext and plays its scene with the fort transition queued.
	/// Returns false.
	/// </summary>
	public bool LaunchFortAttack(int nAttId, int nMapId, int nMapIdFrom)
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_FromScene = SceneFrom.From_Map;
		gameContext.m_FortInfo.AttackerSide = m_TurnSide;
		gameContext.m_FortInfo.nMapIdFrom = nMapIdFrom;
		
		gameContext.m_FortInfo.nMapId = nMapId;
		gameContext.m_FortInfo.nArmyIdAtt = nAttId;
		gameContext.m_bIsDebugLaunch = (nAttId == -1);

		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.SetFortInfo(gameContext.m_FortInfo.AttackerSide, gameContext.m_bIsDebugLaunch);
		}
		m_TransitionToPlayAfterScene = TransitionType.Trans_FortAttack;
		PlayScene(Sce_Type.Sce_FortAttack, true);
		if(!gameContext.m_bIsDebugLaunch) {
			MapArmyInfo attArmy; attArmy = new MapArmyInfo(); attArmy.AInfo = GameSingleton.Instance.GetMapInfo().ArmyArray[gameContext.m_FortInfo.nArmyIdAtt].GetClone();
			attArmy.AInfo.nMapId = gameContext.m_FortInfo.nMapIdFrom;
			attArmy.nId = gameContext.m_FortInfo.nArmyIdAtt;
			ShowBattleArmyInfoPopup(true, true, attArmy);
		}
		return false;
	}

	/// <summary>
	/// Resolves the fort attack on the map. It succeeds when the chance from
	/// GetChanceToAttackSuccess is above a roll in [0,1]. The popup animates roll against chance,
	/// and UpdateAttackResolution applies the result.
	/// </summary>
	public void ResolveFortAttack() {
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_FromScene = SceneFrom.From_Fort;
		float fChanceSucess = GetChanceToAttackSuccess(true);
		float fChance = UnityEngine.Random.Range(0.0f, 1.0f);
		Debug.Log("#### ResolveFortAttack : "+fChance+" ## "+fChanceSucess);
		gameContext.m_FortInfo.Fr = fChanceSucess > fChance ? FortResult.FR_Att_Complete : FortResult.FR_Att_Defeat;
		
		LaunchAttackPopup(gameContext.m_FortInfo.AttackerSide, fChanceSucess, fChance);
		m_MapState = MapState.Map_AttackResolution;
		m_TempoTime = -1;
	}

	// Attack chance
	public float GetChanceToAttackSuccess (bool bFortAttack) {
		// The chance starts at 0.5. It adds the attacker's difficulty modifier and subtracts the
		// defender's, adds 0.1 per attacker shooting bonus, subtracts 0.1 per defender life bonus,
		// and adds a size modifier, then clamps to [0.1, 0.9]. For a fort the turn side attacks;
		// for a train robbery the other side does, hence the swap.
		float[] fEasyModifier = { -0.1f, 0, 0.1f };
		float[] fLevelModifier = {-0.30f, 0.00f, 0.20f, 0.50f};
		float fAttackBonusCoeff = 0.1f;
		float fDefBonusCoeff = 0.1f;
		GameContext gtx = GameSingleton.Instance.gameContext;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		float fChanceSuccess = 0.5f;
		int nDifficultyAtt = (int)(m_TurnSide == ARMY_SIDE.AS_North ? mapInfo.NorthDifficulty : mapInfo.SouthDifficulty);
		int nDifficultyDef = (int)(m_TurnSide == ARMY_SIDE.AS_North ? mapInfo.SouthDifficulty : mapInfo.NorthDifficulty);
		if(!bFortAttack) {
			int nDifficultyTmp = nDifficultyDef;
			nDifficultyDef = nDifficultyAtt;
			nDifficultyAtt = nDifficultyTmp;
		}		
		fChanceSuccess += fEasyModifier[nDifficultyAtt];
		fChanceSuccess -= fEasyModifier[nDifficultyDef];
		
		// shop purchased boost
		ARMY_SIDE As = bFortAttack ? m_TurnSide : (m_TurnSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
		int nAttackBonus = mapInfo.GetBonusCount(As, ShopItemList.SI_ShootSpeed);
		int nDefBonus = mapInfo.GetBonusCount(As == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp);
		Debug.Log ("### nAttackBonus : "+nAttackBonus+" Def bonus : "+nDefBonus);
		fChanceSuccess += (nAttackBonus * fAttackBonusCoeff) - (nDefBonus * fDefBonusCoeff);
		
		// big army
		int nArmyId = bFortAttack ? gtx.m_FortInfo.nArmyIdAtt : gtx.m_TrainInfo.nArmyIdAtt;
		int nStrength = mapInfo.ArmyArray[nArmyId].GetArmyStrength();
		int nStdStrength = mapInfo.ArmyArray[nArmyId].GetStandardArmyStrength();
		// The size modifier interpolates between -0.30 at ratio 0, 0 at 1, 0.20 at 2 and 0.50 at
		// 3, and keeps rising past 3. Example: ratio 1.5 gives 0.10; with difficulties 2 against
		// 0, one shooting bonus and no life bonus, the total is 0.5 + 0.1 + 0.1 + 0.1 + 0.1 = 0.9.
		float fRatio = (float)nStrength / (float)nStdStrength;
		float fBigArmyModifier = 0;
		if(fRatio < 1) {
			fBigArmyModifier = fLevelModifier[0] + fRatio *  (fLevelModifier[1] - fLevelModifier[0]);
		}
		else if(fRatio < 2) {
			fRatio -= 1;
			fBigArmyModifier = fLevelModifier[1] + fRatio *  (fLevelModifier[2] - fLevelModifier[1]);
		}
		else {
			fRatio -= 2;
			fBigArmyModifier = fLevelModifier[2] + fRatio *  (fLevelModifier[3] - fLevelModifier[2]);
		}
		fChanceSuccess += fBigArmyModifier;

		fChanceSuccess = Mathf.Clamp(fChanceSuccess, 0.1f, 0.9f);
		return fChanceSuccess;
	}

	/// <summary>
	/// Resolves a train robbery on the map: the train scene and sounds stop, the dice roll decides
	/// the result, and the attack popup animates it.
	/// </summary>
	public void ResolveTrainAttack() {
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_FromScene = SceneFrom.From_Train;
		StopScene();
		StopSfx();
		m_MoveInfo.nDestinationInfoMask = 0;
		float fChanceSucess = GetChanceToAttackSuccess(false);
		float fChance = UnityEngine.Random.Range(0.0f, 1.0f);
		Debug.Log("#### ResolveTrainAttack : "+fChance+" ## "+fChanceSucess);
		gameContext.m_TrainInfo.Tr = fChanceSucess > fChance ? TrainResult.TR_Att_Complete : TrainResult.TR_Att_Defeat;
		
		PlaySfx(MapAudio.Aud_Battle, true);	// battle
		LaunchAttackPopup(gameContext.m_TrainInfo.AttackerSide, fChanceSucess, fChance);
		m_MapState = MapState.Map_AttackResolution;
		m_TempoTime = -1;
	}

	public void LaunchAttackPopup(ARMY_SIDE As, float fChance, float fValue) {
		if(m_AttackPopup != null) {
			m_AttackPopup.Init(As, fChance, fValue);
		}
		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.ShowAttackPopup(true, As, fChance, fValue);
		}
	}
	
	/// <summary>
	/// Simulates rounds. Each side deals a random 0 to 30% of its strength times its difficulty
	/// factor (0.9, 1.0 or 1.1), with at least 1. Rounds stop when a side reaches 0 or the strength
	/// ratio has halved or doubled from its start.
	/// </summary>
	public void ResolveBattle()
	{		
		Debug.Log ("#### ResolveBattle ");
		float fPercentMin = 0.0f;
		float fPercentMax = 0.3f;
		float[] BonusArray = new float[] { 0.9f, 1.0f, 1.1f};
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_FromScene = SceneFrom.From_Battle;
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		int nDifficulty = (int)(m_TurnSide == ARMY_SIDE.AS_North ? map.NorthDifficulty : map.SouthDifficulty);
		int nOutDifficulty = (int)(m_TurnSide == ARMY_SIDE.AS_North ? map.SouthDifficulty : map.NorthDifficulty);
		int nStrengthAtt = map.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].GetArmyStrength();
		int nStrengthDef = map.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef].GetArmyStrength();
		float fStrength = (float)nStrengthAtt / (float)nStrengthDef;
		float fTest = fStrength;
		int i = 1;
		while(fTest > fStrength/2.0f && fTest < fStrength*2.0f && nStrengthAtt > 0 && nStrengthDef > 0) {
			//(UnitAttack:LifeAtt * AttPercRandom * Difficulty) > UnitDef:UnitLife than Att gagne
			int nAttForce = Mathf.Max(1, (int)(UnityEngine.Random.Range(fPercentMin, fPercentMax) * nStrengthAtt * BonusArray[nDifficulty]));
			int nDefForce = Mathf.Max(1, (int)(UnityEngine.Random.Range(fPercentMin, fPercentMax) * nStrengthDef * BonusArray[nOutDifficulty]));
			nStrengthAtt = Mathf.Max(0, nStrengthAtt - nDefForce);
			nStrengthDef = Mathf.Max(0, nStrengthDef - nAttForce);
			fTest = (float)nStrengthAtt / (float)nStrengthDef;
			Debug.Log ("#### Round : "+i+" ## AttForce : "+nAttForce+" Def Force : "+nDefForce+" AttStrenght : "+nStrengthAtt+" DefStrenght : "+ nStrengthDef);
			i++;
		}
		// Attacker at 0 loses and defender at 0 loses; a halved ratio means the attacker retreats
		// and a doubled one the defender. Example: 100 against 50 starts at 2.0. Reaching 1.0
		// makes the attacker retreat, and reaching 4.0 the defender.
		if(nStrengthAtt == 0) { gameContext.m_BattleInfo.Br = BattleResult.BR_Att_Defeat; }
		else if(nStrengthDef == 0) { gameContext.m_BattleInfo.Br = BattleResult.BR_Def_Defeat; }
		else if(fTest <= fStrength/2.0f) { gameContext.m_BattleInfo.Br = BattleResult.BR_Att_Retreat; }
		else { gameContext.m_BattleInfo.Br = BattleResult.BR_Def_Retreat; }
		// The remaining strengths are written back to both armies before the result animation.
		ArmyRegimentInfo info = map.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt].SetArmyStrength(nStrengthAtt);
		map.UpdateArmy(gameContext.m_BattleInfo.nArmyIdAtt, info);
		info = map.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef].SetArmyStrength(nStrengthDef);
		map.UpdateArmy(gameContext.m_BattleInfo.nArmyIdDef, info);
		PlayArmySizeAnim(gameContext.m_BattleInfo.nArmyIdAtt);
		PlayArmySizeAnim(gameContext.m_BattleInfo.nArmyIdDef);
		m_MapState = MapState.Map_BattleResolution;
		m_TempoTime = -1;
	}
	
	/// <summary>
	/// The first frame records the time and loads both armies' final numbers into the popups. For
	/// END_BATTLE_TIME the popups animate toward them. At ratio 1 each side shows Defeat (strength
	/// 0), Retreat (its own retreat result) or Win, with one explosion sound. After 2.5 s the
	/// popups close, the sound stops and UpdateFromLastScene applies the result.
	/// </summary>
	public void UpdateBattleResolution()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		ArmyInfo info = new ArmyInfo();
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		
		// call back to not loose sync with sound
		if(m_TempoTime == -1)
		{
			m_TempoTime = Time.time;
			m_bResultAnimShown = false;
			info = mapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt];
			SetEndArmyInfo(0, info);
			info = mapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef];
			SetEndArmyInfo(1, info);
		}
		else
		{
			float fTime = Time.time - m_TempoTime;
			if(fTime > (END_BATTLE_TIME + END_BATTLE_TEMPO_TIME) )
			{
				m_TempoTime = -1;
				MapArmyInfo mapArmyInfo;
				mapArmyInfo = new MapArmyInfo();
				ShowBattleArmyInfoPopup(false, true, mapArmyInfo);
				ShowBattleArmyInfoPopup(false, false, mapArmyInfo);
				StopSfx(-1);
				m_MapState = MapState.Map_Play;
				UpdateFromLastScene();
			}
			else {
				float fRatio = Mathf.Clamp(fTime / END_BATTLE_TIME, 0.0f, 1.0f);
				if(fRatio >= 1.0f && !m_bResultAnimShown) {
					m_bResultAnimShown = true;
					info = mapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt];
					if(info.GetArmyStrength() == 0) {
						SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Defeat);
					}
					else {
						if(gameContext.m_BattleInfo.Br == BattleResult.BR_Att_Retreat) {
							SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Retreat);
						}
						else {
							SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Win);
						}
					}
					info = mapInfo.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef];
					if(info.GetArmyStrength() == 0) {
						SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Defeat);
					}
					else {
						if(gameContext.m_BattleInfo.Br == BattleResult.BR_Def_Retreat) {
							SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Retreat);
						}
						else {
							SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Win);
						}
					}
					PlaySfx(MapAudio.Aud_MexExplode, false);
				}
				
				for(int i = 0; i < 2; i++) {
					UpdateArmyInfoAnim(i, fRatio);
				}
			}
		}
	}

	/// <summary>
	/// Same timeline over END_ATTACK_TIME plus END_ATTACK_TEMPO_TIME. The attack popup's own
	/// success flag decides which popup shows Win and which Defeat, and its animation time is
	/// mirrored to clients.
	/// </summary>
	public void UpdateAttackResolution() {
		if(m_TempoTime == -1)
		{
			m_TempoTime = Time.time;
			m_bResultAnimShown = false;
		}
		else
		{
			float fTime = Time.time - m_TempoTime;
			if(fTime > (END_ATTACK_TIME + END_ATTACK_TEMPO_TIME) )
			{
				m_TempoTime = -1;
				MapArmyInfo mapArmyInfo;
				mapArmyInfo = new MapArmyInfo();
				ShowBattleArmyInfoPopup(false, true, mapArmyInfo);
				ShowBattleArmyInfoPopup(false, false, mapArmyInfo);
				StopSfx(-1);
				if(m_AttackPopup != null) {
					m_AttackPopup.ShowHide(false);
				}
				if(m_NetBehavior == NetworkBehavior.Server) { 
					m_NetInterface.ShowAttackPopup(false, ARMY_SIDE.AS_Neutral, 0, 0);
				}
				m_MapState = MapState.Map_Play;
				UpdateFromLastScene();
			}
			else {
				float fRatio = Mathf.Clamp(fTime / END_ATTACK_TIME, 0.0f, 1.0f);
				if(fRatio >= 1.0f && !m_bResultAnimShown) {
					m_bResultAnimShown = true;
					bool bSuccess = false;
					if(m_AttackPopup != null) {
						bSuccess = m_AttackPopup.IsSuccess();
					}
					if(bSuccess) {
						SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Win);
						SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Defeat);
					}
					else {
						SetArmyInfoResultAnim(0, ArmyInfoPopup.BattleResult.Defeat);
						SetArmyInfoResultAnim(1, ArmyInfoPopup.BattleResult.Win);
					}
					PlaySfx(MapAudio.Aud_MexExplode, false);
				}
				if(m_AttackPopup != null) { 
					m_AttackPopup.SetAnimTime(fRatio);
					if(m_NetBehavior == NetworkBehavior.Server) { 
						m_NetInterface.UpdateAttackInfo(fRatio);
					}
				}
			}
		}
	}

	/// <summary>
	/// These three helpers drive the info popups locally and repeat each call to clients when
	/// hosting.
	/// </summary>
	public void SetEndArmyInfo(int nId, ArmyInfo info) {
		m_ArmyInfoPopupArray[nId].SetEndInfo(info);
		Debug.Log(" SetEndArmyInfo : "+nId+" ## "+info.nMapId+" ## "+info.nSide+" ## "+info.nInf);
		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.SetEndArmyInfo(nId, info);
		}
	}
	public void SetArmyInfoResultAnim(int nId, ArmyInfoPopup.BattleResult BResult) {
		m_ArmyInfoPopupArray[nId].SetBattleResultAnim(BResult);
		Debug.Log(" SetArmyInfoResultAnim : "+nId+" ## "+BResult);
		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.SetArmyInfoResultAnim(nId, (int)BResult);
		}
	}
	public void UpdateArmyInfoAnim(int nId, float fCoeff) {
		m_ArmyInfoPopupArray[nId].UpdateInfos(fCoeff);
		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.UpdateArmyInfoAnim(nId, fCoeff);
		}
	}

	public void LaunchTrainAttack() {
		LaunchTrainAttack(false);
	}
	/// <summary>
	/// Records the attack point. A debug launch also plays the scene and makes the turn side the
	/// attacker.
	/// </summary>
	public void LaunchTrainAttack(bool bIsDebug) {
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_FromScene = SceneFrom.From_Map;
		gameContext.m_bIsDebugLaunch = bIsDebug;
		gameContext.m_TrainInfo.vAttackPoint = m_MoveInfo.vEnd;
		if(bIsDebug == true) {
			PlayScene(Sce_Type.Sce_TrainAttack, true);
			gameContext.m_TrainInfo.AttackerSide = m_TurnSide;
		}
		if(m_NetBehavior == NetworkBehavior.Server) { 
			m_NetInterface.SetAttInfo(gameContext.m_TrainInfo.AttackerSide, gameContext.m_bIsDebugLaunch);
		}
		m_TransitionToPlayAfterScene = TransitionType.Trans_TrainAttack;
		if(!gameContext.m_bIsDebugLaunch) {
			MapArmyInfo attArmy; attArmy = new MapArmyInfo(); attArmy.AInfo = GameSingleton.Instance.GetMapInfo().ArmyArray[gameContext.m_TrainInfo.nArmyIdAtt].GetClone();
			attArmy.nId = gameContext.m_TrainInfo.nArmyIdAtt;
			ShowBattleArmyInfoPopup(true, true, attArmy);
		}
	}

	/// <summary>
	/// Runs the map events in list order after South's turn. Entries 0 and 1 are attack events (0
	/// is shown as Indian, the other as Mexican) and entry 2 is reinforcement. Each event picks a
	/// country, and -1 skips it. The event plays after its transition, and UpdateMapEvent reports
	/// its end.
	/// </summary>
	public void PlayEvent()
	{
		MapEvent[] MapEventArray = m_MapEvent.ToArray();
		if(m_nActualEvent == -1 || m_bIsEventEnded) {
			m_bIsEventEnded = false;
			m_nActualEvent++;
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			int nValue = 0;
			// Bit 0 is set when attacks are off and bit 1 when reinforcements are off. With
			// attacks off, index 0 jumps to 2; with reinforcements off, the run ends before the
			// last entry; with both off it ends at once.
			nValue |= mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack) ? 0: 1;
			nValue |= mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Renfort) ? 0: 2;
			switch(nValue)
			{
			case 3:	// no events available
				m_nActualEvent = MapEventArray.Length;
				break;
			case 1:	// no attack events , so we go directly for reinforcement
				if(m_nActualEvent == 0) { m_nActualEvent = 2; }
				break;
			case 2: // no reinforcement events, so we end all events after what has just been played	
				if(m_nActualEvent == MapEventArray.Length - 1) { m_nActualEvent = MapEventArray.Length; }
				break;
			}
			if(m_nActualEvent >= MapEventArray.Length) {
				m_nActualEvent = -1;
				m_TurnStep = MapTurnStep.Step_EndTurn;
				return;
			}
			m_nEventMapId = MapEventArray[m_nActualEvent].ComputeMapEvent(this);
			if(m_nEventMapId == -1) {
				m_bIsEventEnded = true;
				return;
			}
			Country ct = GetCountry(m_nEventMapId);
			Vector2 vPos = (Vector2)ct.m_Infos.m_vPivot;
			ARMY_SIDE As = ct.m_Infos.m_ArmySide;
			MapEventArray[m_nActualEvent].SetMapEventMapId(As, m_nEventMapId, vPos);
			if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.InitMapEvent(As, m_nActualEvent, m_nEventMapId, vPos); }
			m_bPlayEventAfterTransition = true;
			if(m_nActualEvent != 2) {
				SetTransition(TransitionType.Trans_IndianAttk);
			} else {	//reinforcement
				SetTransition(TransitionType.Trans_Renfort);
			}
		}
		else if( MapEventArray[m_nActualEvent].UpdateMapEvent(this, false) )
		{
			m_bIsEventEnded = true;
			if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.StopMapEvent(); }
		}
	}

	/// <summary>
	/// Client side: selects the event and its country as sent by the server.
	/// </summary>
	public void InitMapEvent(ARMY_SIDE As, int EventId, int nMapEventId, Vector2 vPos) {
		MapEvent[] MapEventArray = m_MapEvent.ToArray();
		m_nActualEvent =  EventId;
		MapEventArray[m_nActualEvent].SetMapEventMapId(As, nMapEventId, vPos);
	}

	public void PlayMapEvent(bool bLoop) {
		MapEvent[] MapEventArray = m_MapEvent.ToArray();
		MapEventArray[m_nActualEvent].Play(bLoop);
		m_ClientInfo.bPlayMapEvent = true;
	}
	public void StopMapEvent() {
		m_ClientInfo.bPlayMapEvent = false;
	}

	/// <summary>
	/// The army on the event country loses one battle's worth of artillery, cavalry and infantry,
	/// counted from GameConfig. It is destroyed if nothing remains, unless its side spends a
	/// protection bonus.
	/// </summary>
	public void ResolveEventAttack() {
		GameConfig gameConfig = GameSingleton.Instance.gameConfig;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		MapArmyInfo info = GetArmyByCountry(m_nEventMapId);
		if(info.nId != -1) {
			m_bIsMapAttackAvoid = false;
			// This branch runs when AddBonus with -1 returns false, that is, when no protection
			// was spent.
			if(!GameSingleton.Instance.AddBonus(info.AInfo.nSide, 
				ShopItemList.SI_IndianProtect, -1) == true) {
				ArmyRegimentInfo regInfo;
				regInfo.nArt = Mathf.Max(0, info.AInfo.nArt - gameConfig.BattleArtUnitsCount);
				regInfo.nCav = Mathf.Max(0, info.AInfo.nCav - gameConfig.BattleCavUnitsCount);
				regInfo.nInf = Mathf.Max(0, info.AInfo.nInf - gameConfig.BattleInfUnitsCount);
				if(regInfo.nArt > 0 || regInfo.nCav > 0 || regInfo.nInf > 0) {
					mapInfo.UpdateArmy(info.nId, regInfo);
					PlayArmySizeAnim(info.nId);
				}
				else {
					mapInfo.DeleteArmy(info.nId);
					DeleteArmy(info.nId, true);
				}
			}
			else {
				m_bIsMapAttackAvoid = true;
				UseBonusInfo((int)info.AInfo.nSide, ShopItemList.SI_IndianProtect);
				PlaySfx(MapAudio.Aud_Bonus_05, false);
			}
			SetTransition(TransitionType.Trans_IndianResult);
		}
	}

	/// <summary>
	/// Adds one battle's worth of each unit type, capped at three times that amount. A country
	/// without an army gets a new army of its owner.
	/// </summary>
	public void ResolveRenfort() {
		GameConfig gameConfig = GameSingleton.Instance.gameConfig;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		MapArmyInfo info = GetArmyByCountry(m_nEventMapId);
		if(info.nId != -1) {	
			ArmyRegimentInfo regInfo;
			regInfo.nArt = Mathf.Min(3 * gameConfig.BattleArtUnitsCount, info.AInfo.nArt + gameConfig.BattleArtUnitsCount);
			regInfo.nCav = Mathf.Min(3 * gameConfig.BattleCavUnitsCount, info.AInfo.nCav + gameConfig.BattleCavUnitsCount);
			regInfo.nInf = Mathf.Min(3 * gameConfig.BattleInfUnitsCount, info.AInfo.nInf + gameConfig.BattleInfUnitsCount);
			mapInfo.UpdateArmy(info.nId, regInfo);
			PlayArmySizeAnim(info.nId);
			CheckBigArmy(info.AInfo.nSide);
		}
		else {
			AddArmy(m_nEventMapId, mapInfo.GetCountrySide(m_nEventMapId));
		}
		SetTransition(TransitionType.Trans_RenfortSuccess);
	}

	public HighLightCountry GetHighLightCountry()
	{
		return m_HLCountry;
	}

	public ShopPopup GetShopPopup()
	{
		return m_ShopPopup;
	}

	#region prefab function
	/// <summary>
	/// When the death animation (index 1) completes, destroys the army object, through the network
	/// when online. It then checks for the end of game and starts a pending fort attack.
	/// </summary>
	public void OnArmyAnimEvent(SpriteBase sprt)
	{
		int nAnimId = sprt.CurAnimIndex;
		if(nAnimId == 1) { // delete animation done so delete army prefab GameObject

			if(m_NetBehavior == NetworkBehavior.None) {
				Destroy(sprt.gameObject);
			}
			else {
				Network.Destroy(sprt.gameObject.GetComponent<NetworkView>().viewID);
			}
			CheckGameEnded();
			if(m_bIsFortAttack && !m_bIsGameEnded) { 
				m_bIsFortAttack = false;
				GameContext gameContext = GameSingleton.Instance.gameContext;
				int nDefArmyId = GetArmyOnFortAttack(gameContext.m_BattleInfo.nMapId, 
					gameContext.m_BattleInfo.AttackerSide, gameContext.m_BattleInfo.nArmyIdAtt);
				LaunchFortAttack(nDefArmyId, gameContext.m_BattleInfo.nMapId, gameContext.m_BattleInfo.nMapIdFrom);
			} 
		}
	}
	#endregion

	// check end game
	public void CheckGameEnded() {
		// Bit 0 is North and bit 1 South. A side stays in the game if it has an army, owns both
		// stations of a railway, or has gold for the first bonus price while HasArmyAcountry holds
		// for it; checks stop once both bits are set. Otherwise the end info is filled in, and a
		// tempo leads to the ending scene.
		int nWinFlags = 0;
		GameSingleton game = GameSingleton.Instance;
		MapInfo map = game.GetMapInfo();
		int nArmyCount = map.ArmyArray.Length;
		for(int i = 0; i < nArmyCount; i++) {	// check if an army is gone
			nWinFlags |= 1 << (int)map.ArmyArray[i].nSide; // north = 1 ## south = 2
		}
		if(nWinFlags != 3) { 
			nWinFlags |= HasTrain(ARMY_SIDE.AS_North) ? 1 : 0;
			nWinFlags |= HasTrain(ARMY_SIDE.AS_South) ? 2 : 0;
		}
		if(nWinFlags != 3) { 
			// check minimum army
			GameConfig gameConfig = game.gameConfig;
			int nMinimum = gameConfig.MapBonusInfoArray[0].nPrice;
			for(int i = 0; i < 2; i++) {
				int nMoney = game.GetArmyMoney((ARMY_SIDE)i);
				bool bIsArmyInCountry = map.HasArmyAcountry((ARMY_SIDE)i);
				nWinFlags |= (nMoney >= nMinimum && bIsArmyInCountry) ? 1 << i : 0;
			}
		}

		if(nWinFlags != 3) {
			GameContext gameContext = GameSingleton.Instance.gameContext;
			gameContext.m_FromScene = SceneFrom.From_Menu;
			m_bIsGameEnded = true;
			// The result is reported for a human side; NorthCtrl and SouthCtrl are true when that
			// side is AI or the remote client. Example: human North against AI South with South
			// eliminated (flags 1) reports a North win. AI North against human South in the same
			// case reports a South defeat.
			bool NorthCtrl = m_MapcontrollerArray[(int)ARMY_SIDE.AS_North].IsIA() || m_MapcontrollerArray[(int)ARMY_SIDE.AS_North].IsClient();
			bool SouthCtrl = m_MapcontrollerArray[(int)ARMY_SIDE.AS_South].IsIA() || m_MapcontrollerArray[(int)ARMY_SIDE.AS_South].IsClient();
			switch(nWinFlags)
			{
			case 0:
				gameContext.m_EndInfo.bIsWin = false;
				if (!NorthCtrl || SouthCtrl) gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_North;
				else gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_South;
				break;
			case 1:	// south defeat
				if (!NorthCtrl || SouthCtrl) { gameContext.m_EndInfo.bIsWin = true; gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_North; }
				else { gameContext.m_EndInfo.bIsWin = false; gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_South; }
				break;
			case 2:	// north defeat
				if (!SouthCtrl || NorthCtrl) { gameContext.m_EndInfo.bIsWin = true; gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_South; }
				else { gameContext.m_EndInfo.bIsWin = false; gameContext.m_EndInfo.ArmySide = ARMY_SIDE.AS_North; }
				break;
			}
			gameContext.m_EndInfo.Diff = gameContext.m_EndInfo.ArmySide == ARMY_SIDE.AS_North ? map.NorthDifficulty : map.SouthDifficulty;
			gameContext.m_EndInfo.nMonths = game.GetWarTime();
			gameContext.m_EndInfo.nRailStationcount = new int[2];
			for(int i = 0; i < 2; i++) {
				gameContext.m_EndInfo.nRailStationcount[i] = GetRailStationCountAbs((ARMY_SIDE)i);
			}
			// The client gets the opposite view: the win flag inverted, the other side and that
			// side's difficulty.
			if(m_NetBehavior == NetworkBehavior.Server) { 
				m_NetInterface.SetEndParamters(!gameContext.m_EndInfo.bIsWin, 
				                               (gameContext.m_EndInfo.ArmySide)==ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North, 
				                               gameContext.m_EndInfo.ArmySide != ARMY_SIDE.AS_North ? map.NorthDifficulty : map.SouthDifficulty, 
				                               gameContext.m_EndInfo.nMonths
				);
			}
			if(m_TransitionPopup && m_bShowTransition) { m_TransitionPopup.ShowHide(false); }
			m_MapState = MapState.Map_Tempo;
			m_TempoTime = -1;
		}
	}

	/// <summary>
	/// Returns the distinct railway end stations not owned by As.
	/// </summary>
	public int[] GetNotOwnRailStation(ARMY_SIDE As) {
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		List<int> RailCountryList = new List<int>();
		List<int> TestedList = new List<int>();
		foreach(RailWay Rw in m_RailWayList)
		{
			Country ct0 = GetCountry(Rw.CountryIdArray[0]);
			Country ctLast = GetCountry(Rw.CountryIdArray[Rw.CountryIdArray.Length-1]);
			if( TestedList.IndexOf(ct0.m_Infos.m_nId) == -1) {
				TestedList.Add(ct0.m_Infos.m_nId);
				if(mapInfo.GetCountrySide(ct0.m_Infos.m_nId) != As) {
					RailCountryList.Add(ct0.m_Infos.m_nId);
				}
			}
			if( TestedList.IndexOf(ctLast.m_Infos.m_nId) == -1) {
				TestedList.Add(ctLast.m_Infos.m_nId);
				if(mapInfo.GetCountrySide(ctLast.m_Infos.m_nId) != As) {
					RailCountryList.Add(ctLast.m_Infos.m_nId);
				}
			}	
		}
		return RailCountryList.ToArray();
	}

	/// <summary>
	/// Returns the country ids of every army not belonging to side As.
	/// </summary>
	public int[] GetOpponentArray(ARMY_SIDE As) {
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		List<int> ArmyOnMapList = new List<int>();
		for(int i = 0; i < mapInfo.ArmyArray.Length; i++) {
			if(mapInfo.ArmyArray[i].nSide != As) {
				ArmyOnMapList.Add(mapInfo.ArmyArray[i].nMapId);
			}
		}
		return ArmyOnMapList.ToArray();
	}
	
	/// <summary>
	/// Returns the ids of occupied countries not owned by As.
	/// </summary>
	public int[] GetOpponentCountryArray(ARMY_SIDE As) {
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		List<int> CtryList = new List<int>();
		foreach(OccupiedCountry occCty in mapInfo.OccupiedCountryList) {
			if(occCty.nSide != As) {
				CtryList.Add( occCty.nId);
			}
		}
		return CtryList.ToArray();
	}

	/// <summary>
	/// A bought unit still being placed counts as an army of the turn side.
	/// </summary>
	public int GetArmyCount(ARMY_SIDE As) {
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nSum = 0;
		for(int i = 0; i < mapInfo.ArmyArray.Length; i++) {
			if(mapInfo.ArmyArray[i].nSide == As) {
				nSum++;
			}
		}
		if(As == m_TurnSide && m_bIsForNewUnit) {	// create case
			nSum++;
		}
		return nSum;
	}

	#region pathfinding
	/// <summary>
	/// Layered breadth-first search over neighbours. Each step costs 1, plus 0.1 when
	/// IsDangerousCountry holds; equal costs are replaced at random, and the search stops as soon
	/// as the end is reached. Country ids index nodeArray directly, so they must run 0..count-1.
	/// Returns ids from start to end inclusive, an empty array when they are equal, and null when
	/// the start is invalid or the end unreachable.
	/// </summary>
	public int[] Pathfinding(int nStart, int nEnd, ARMY_SIDE As, int PathPreference) {
		if(nStart == nEnd) { return new int[0]; } // don't move
		if(!IsValidCountry(nStart, As, PathPreference, 0)) { return null; }	// start is not good!
		Country[] countryArray = m_CountryList.ToArray();
		int nCountryCount = countryArray.Length;
		
		PathNode[] nodeArray = new PathNode [nCountryCount];
		List<int> CurrrentNodeArray = new List<int>();
		
		for(int i = 0; i < nCountryCount; i++) {
			nodeArray[i].fDistance = (i==nStart)? 0 : -1;
			nodeArray[i].nPrevious = -1;
		}
		CurrrentNodeArray.Add(nStart);
		bool bFinish = false;
		while(!bFinish) {
			int [] nIdArray = CurrrentNodeArray.ToArray();
			if(nIdArray.Length == 0) { break; }
			CurrrentNodeArray.Clear();
			for(int i = 0; i < nIdArray.Length; i++) {
		 		Country ct = GetCountry(nIdArray[i]);
				int nId = ct.m_Infos.m_nId;
				float fDistance = nodeArray[ nId ].fDistance + 1;
				for(int j = 0; j < ct.m_Infos.m_nNeighbourgArray.Length; j++) {
					int nNNId = ct.m_Infos.m_nNeighbourgArray[j];
					int nRand = UnityEngine.Random.Range(0, 2);
					bool bIsValid = IsValidCountry(nNNId, As, PathPreference, fDistance);
					if(bIsValid)
					{
						float fDangerousCoeff = 0;	// more weight for dangerous countryd
						if(IsDangerousCountry(nNNId, As, PathPreference)) {
							fDangerousCoeff = 0.1f;
						}
						// Example: a neighbour reached at 2.1 through a dangerous country is
						// replaced by a safe route at 2, and at equal cost a coin flip decides.
						if( nodeArray[nNNId].fDistance == -1
						 || nodeArray[nNNId].fDistance > fDistance + fDangerousCoeff 
						 || (nodeArray[nNNId].fDistance == fDistance &&  nRand == 1) ) {
							nodeArray[ nNNId ].fDistance = fDistance + fDangerousCoeff;
							nodeArray[ nNNId ].nPrevious = nId;
							CurrrentNodeArray.Add(nNNId);
							if(nNNId == nEnd) {
								bFinish = true;
								break;
							}
						}
					}
				}
				if(bFinish) { break; }
			}
		} 
		if(bFinish) { 	// regenerate path
			CurrrentNodeArray.Clear();
			int nId = nEnd;
			// Follows the previous links back from the end, then reverses them into start-to-end
			// order.
			while(nId != nStart) {
				CurrrentNodeArray.Add(nId);
				nId = nodeArray[nId].nPrevious;
			}
			CurrrentNodeArray.Add(nStart);
			CurrrentNodeArray.Reverse();
			return CurrrentNodeArray.ToArray();
		}
		return null;
	}

	/// <summary>
	/// With avoid or refuse set, a country is dangerous when any neighbour holds an army of another
	/// side.
	/// </summary>
	public bool IsDangerousCountry(int nId, ARMY_SIDE As, int PathPreference) {
		if( (PathPreference & (PATHPREF_AVOIDOPPONENT | PATHPREF_REFUSEOPPONENT) ) != 0) {
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			Country ct = GetCountry(nId);
			int nArmyId = -1;
			foreach(int i in ct.m_Infos.m_nNeighbourgArray) {
				ARMY_SIDE ArmySide = mapInfo.GetArmyOnMapId(i, ref nArmyId);
				if(ArmySide != ARMY_SIDE.AS_Neutral) {
					if(ArmySide != As) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public Country[] RemoveEnnemyCountry(ARMY_SIDE As, Country[] countryArray)	// used from player controller to choose
	{	
		// Drops countries holding an opponent army. If that leaves none, the input array is
		// returned unchanged.
		List<Country> cArray = new List<Country>();
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nArmyId = -1;
		foreach(Country ct in countryArray) {
			ARMY_SIDE ArmySide = mapInfo.GetArmyOnMapId(ct.m_Infos.m_nId, ref nArmyId);
			if( ArmySide == ARMY_SIDE.AS_Neutral || ArmySide == As ) {
				cArray.Add(ct);
			}		
		}
		Country[] countryOutputArray = cArray.ToArray();
		if(countryOutputArray.Length == 0) { return countryArray; }
		return countryOutputArray;
	}
	
	/// <summary>
	/// An opponent army forbids the country under AVOIDOPPONENT. An own army allows it only with
	/// BIGARMY and a size below 2. REFUSEOPPONENT rejects a dangerous country only at distance 0,
	/// which is the start check.
	/// </summary>
	private bool IsValidCountry(int nMapId, ARMY_SIDE As, int PathPreference, float fDist)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nArmyId = -1;
		ARMY_SIDE ArmySide = mapInfo.GetArmyOnMapId(nMapId, ref nArmyId);
		if(ArmySide != ARMY_SIDE.AS_Neutral) {
			int nSize = mapInfo.ArmyArray[nArmyId].GetArmySize();
			if(ArmySide != As) {
				if( (PathPreference & PATHPREF_AVOIDOPPONENT) != 0)	// oppenent forbidden
					return false;
			}
			if(ArmySide == As) {
				if( (PathPreference & PATHPREF_BIGARMY) == 0 || nSize == 2)	// full regiment forbidden	
					return false;
			}
		}
		if( (PathPreference & PATHPREF_REFUSEOPPONENT) != 0 && fDist == 0 && IsDangerousCountry(nMapId, As, PathPreference))	// avoid or refuse opponent
			return false;
		return true;
	}
	#endregion
	
	
	#region ui events
	/// <summary>
	/// Closes the message and resumes play; an ended game reloads the map level.
	/// </summary>
	public void OnInfoPopupPress() {
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);
		PlaySfx(MapAudio.Aud_Btn, false);
		m_MapState = MapState.Map_Play;
		if(m_bIsGameEnded) {
			Application.LoadLevel("Map");
		}
	}
	
	/// <summary>
	/// A local game skips directly, and the host skips only on its own turns. A client forwards the
	/// press, and the server acts on it in OnClientSkipButtonPress.
	/// </summary>
	public void OnSkipButtonPress(IUIObject obj)
	{
		PlaySfx(MapAudio.Aud_Btn, false);
		if(m_NetBehavior == NetworkBehavior.None) {
			PlaySkipAction();
		}
		else if(m_NetBehavior == NetworkBehavior.Server) {
			if( !m_MapcontrollerArray[(int)m_TurnSide].IsClient()) {
				PlaySkipAction();
			}
		}
		else {	// client notification
			m_NetInterface.OnSkipButtonPress();
		}
	}

	public void OnClientSkipButtonPress() {
		PlaySfx(MapAudio.Aud_Btn, false);
		if(m_MapcontrollerArray[(int)m_TurnSide].IsClient()) {
			PlaySkipAction();
		}
	}
	
	/// <summary>
	/// Marks every unplayed army of the turn side as played. From selection it goes straight to the
	/// weather step; during a move, the move finishes and the next selection finds nothing to play.
	/// The pinch view is released to no side.
	/// </summary>
	public void PlaySkipAction() {
		RemoveBlinkButton(m_SkipButton);
		if(m_TurnStep == MapTurnStep.Step_SelectArmy || 
		   m_TurnStep == MapTurnStep.Step_SelectMove || 
		   m_TurnStep == MapTurnStep.Step_MoveArmy) 
		{
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			int nArmyCount = mapInfo.ArmyArray.Length;
			for(int i = 0; i < nArmyCount; i++) {
				if(mapInfo.ArmyArray[i].nSide == m_TurnSide && mapInfo.ArmyArray[i].bAlreadyPlay == false) {
					mapInfo.SetArmyPlayed(i);
				}
			}
			if(m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove) {
				HideAllCountry();
				m_TurnStep = MapTurnStep.Step_SelectWeather;
			}
			EnableButtons(false, true, false);
		}
		if(m_PinchManager != null) {
			m_PinchManager.SetPinchInfo( -1 );	// indicate NoOne
			SentPinchToClient();
		}
	}
	
	public void OnMenuButtonPress(IUIObject obj)
	{
		OpenMenu(true);
		if(m_NetBehavior != NetworkBehavior.None) { m_NetInterface.OpenMenu(); }
	}

	/// <summary>
	/// A client only shows the menu. Local and server maps also pause the state machine and
	/// remember the state to resume.
	/// </summary>
	public void OpenMenu(bool bIsMeTheOwner) {
		if(m_MenuPopup != null)
		{
			m_MenuPopup.ShowHide(true);
			m_MenuPopup.SetButtonAvailable(bIsMeTheOwner);
		}
		if(m_NetBehavior != NetworkBehavior.Client)
		{
			PlaySfx(MapAudio.Aud_Btn, false);
			m_ResumeState = m_MapState;
			m_MapState = MapState.Map_Pause;
			EnableButtons(false, false, false);
			m_PauseTime = Time.time;
		}
	}

	/// <summary>
	/// Shifts the move clock by the pause duration so an interrupted move continues where it
	/// stopped. The buttons come back according to whose turn it is.
	/// </summary>
	public void Resume()
	{
		m_MenuPopup.ShowHide(false);
		if(m_NetBehavior != NetworkBehavior.Client)
		{
			m_MapState = m_ResumeState;
			bool bIsIA = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
			bool bIsClient = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
			bool bIsSelectingArmy = (m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove);
			EnableButtons(!bIsClient && !bIsIA && bIsSelectingArmy, true, bIsSelectingArmy); 
			float fTime = Time.time - m_PauseTime;
			m_MoveInfo.fStartTime += fTime;	// not accurate
		}
	}

	public void EnableMenuButton(bool bEnable) {
		if(m_MenuButton != null) {
			m_MenuButton.SetControlState(bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		}
	}

	public void EnableSkipButton(bool bEnable) {
		if(m_SkipButton != null) {
			m_SkipButton.SetControlState(bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		}
	}
	public void EnableButtons(bool bEnable, bool bMenuEnable, bool bIsDifferentForClient)
	{
		EnableButtons(bEnable, bMenuEnable, bIsDifferentForClient, false);
	}
	/// <summary>
	/// On a server, the menu works only from SelectArmy through MoveArmy in enum order. It goes to
	/// the host or to the client, whichever side is playing. bIsDifferentForClient inverts the skip
	/// and shop flag sent to the client.
	/// </summary>
	public void EnableButtons(bool bEnable, bool bMenuEnable, bool bIsDifferentForClient, bool bKeepShopOpen)
	{
		bool bIsClientEnabled = bMenuEnable;
		if(m_NetBehavior == NetworkBehavior.Server) {
			bool bIsClient = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
			bMenuEnable = bMenuEnable && (m_TurnStep >= MapTurnStep.Step_SelectArmy && m_TurnStep <= MapTurnStep.Step_MoveArmy);
			bIsClientEnabled = bMenuEnable && bIsClient;
			bMenuEnable = bMenuEnable && !bIsClient;
		}

		EnableMenuButton(bMenuEnable);
		EnableSkipButton(bEnable);
		if(!bKeepShopOpen) {m_ShopPopup.EnableShop(bEnable); }
		if(m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.EnableButtons(bIsDifferentForClient ? !bEnable : bEnable, bIsClientEnabled);
		}
	}
	#endregion

	#region sfx
	public static int PlaySfx(MapAudio MAud, bool bLoop) {
		return PlaySfx(MAud, bLoop, -1);
	}
	/// <summary>
	/// Plays map sound nId from AssetHolder if it exists, and returns the channel or -1.
	/// Aud_Victory, Aud_BoatLeft and Aud_IndianDance mute the ambience until UpdateSpecialSound
	/// sees their channel stop. An online host forwards each sound to the client.
	/// </summary>
	public static int PlaySfx(MapAudio MAud, bool bLoop, int nForceChannel)	//use -1 if don't want to force
	{
		GameSingleton pGame = GameSingleton.Instance;
		AssetHolder AH = pGame.AssetHolder;
		int nId = (int)MAud;
		if(AH.MapSfxArray.Length > nId && AH.MapSfxArray[nId] != null) 
		{
			int nChannel = -1;
			if(nForceChannel == -1) {
				nChannel = pGame.PlaySfx(AH.MapSfxArray[nId], bLoop);
			}
			else {
				nChannel = pGame.PlaySfxInChannel(AH.MapSfxArray[nId], bLoop, nForceChannel);
			}

			if(MAud == MapAudio.Aud_Victory || MAud == MapAudio.Aud_BoatLeft || MAud == MapAudio.Aud_IndianDance) {
				if(nChannel != -1) {
					m_SpecialSound.bIsPlaying = true;
					m_SpecialSound.nChannel = nChannel;
					pGame.MuteAmb();
				}
			}
			if(pGame.m_bIsOnlineGame && !pGame.m_bClientGame) {
				if(nChannel != -1 || !bLoop) {
					pGame.m_NetLvlLoad.PlayMapSfx(nId, bLoop, nChannel);
				}
			}
			return nChannel;
		}
		return -1;
	}

	// unmute when special sound have finish playing
	public void UpdateSpecialSound() {
		if(m_SpecialSound.bIsPlaying && m_SpecialSound.nChannel != -1) {
			GameSingleton pGame = GameSingleton.Instance;
			if(pGame.IsChannelPlaying( m_SpecialSound.nChannel) == false) {
				m_SpecialSound.bIsPlaying = false;
				pGame.UnMuteAmb();
			}
		}
	}

	/// <summary>
	/// -1 stops all channels; an online host forwards the stop.
	/// </summary>
	public static void StopSfx(int nChannel) {
		GameSingleton pGame = GameSingleton.Instance;
		pGame.StopSfx(nChannel);
		if(pGame.m_bIsOnlineGame && !pGame.m_bClientGame) {
			pGame.m_NetLvlLoad.StopMapSfx(nChannel);
		}
	}
	
	public static void StopSfx() {
		StopSfx(-1); // stop all sfx
	}
	#endregion

	/// <summary>
	/// Shows the transition popup with localised text and sets Map_Transition; it does nothing
	/// without a popup or during Map_Intro. The text fills the %CAMP%, %CAMP2%, %COUNT% and
	/// %OUTLAW% placeholders. encodedString carries the key and parameters as "key#%TOKEN%;value"
	/// so clients translate it themselves, with the plain text sent when it is empty. Battle, fort
	/// and train transitions also set what runs afterwards.
	/// </summary>
	public void SetTransition(TransitionType TType) {
		if(m_TransitionPopup != null && m_MapState != MapState.Map_Intro) {
			MapInfo map = GameSingleton.Instance.GetMapInfo();
			MultiMode mm = map.GetMultiMode();
			string TString = string.Empty;
			string encodedString = string.Empty;
			string sTxtCamp = string.Empty;
			string sTxt = string.Empty;
			int nCount = 0;
			LangManager LM = LangManager.GetInstance();
			switch(TType)
			{
			case TransitionType.Trans_Battle:
				TString = LM.GetString("str_trans_05"); // "Vous êtes attqués, rendez vous sur le champ de bataille!";
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				sTxtCamp = LM.GetString(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
				TString = TString.Replace("%CAMP2%", sTxtCamp);
				encodedString = "str_trans_05"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")+"#%CAMP2%;"+(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				m_SceneToGoAfterTransition = SceneFrom.From_Battle;
				break;
			case TransitionType.Trans_BattleLose:
				TString = LM.GetString("str_trans_07"); // Vous avez perdu, retraite!;
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				encodedString = "str_trans_07"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				break;
			case TransitionType.Trans_BattleWin:
				TString = LM.GetString("str_trans_06"); // Vous avez gagné!;
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				encodedString = "str_trans_06"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				break;
			case TransitionType.Trans_FortAttack:
				TString = LM.GetString("str_trans_08"); // Vous êtes attqués, rendez vous dans le fort!;
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				sTxtCamp = LM.GetString(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
				TString = TString.Replace("%CAMP2%", sTxtCamp);
				encodedString = "str_trans_08"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")+"#%CAMP2%;"+(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				m_SceneToGoAfterTransition = SceneFrom.From_Fort;
				break;
			case TransitionType.Trans_FortLose:
				TString = LM.GetString("str_trans_10"); // Vous n'avez pas capturé le fort, retraite!;
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				encodedString = "str_trans_10"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				break;
			case TransitionType.Trans_FortWin:
				TString = LM.GetString("str_trans_09"); // Vous avez gagné et capturé le fort!;
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				encodedString = "str_trans_09"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				break;
			case TransitionType.Trans_Move:
				switch(mm) {
				case MultiMode.Solo:
					TString = LM.GetString(!m_MapcontrollerArray[(int)m_TurnSide].IsIA() ? "str_yourTurn" : "str_trans_04_B"); // A vous de jouer! : Tour du joueur «1»
					sTxtCamp = LM.GetString(!m_MapcontrollerArray[(int)m_TurnSide].IsIA() ? "str_you" : "str_opponent");
					TString = TString.Replace("%CAMP%", sTxtCamp);
					break;
				// Online, the host's text is written from the host's side, while the encoded text
				// for the client is written from the client's side, so each player reads "your
				// turn" on their own turn.
				case MultiMode.Online:
					bool bIsClient = m_MapcontrollerArray[(int)m_TurnSide].IsClient();
					encodedString = LM.GetString(bIsClient ? "str_yourTurn" : "str_trans_04_B");
					sTxtCamp = LM.GetString(bIsClient ? "str_you" : "str_opponent");					
					encodedString = (bIsClient ? "str_yourTurn" : "str_trans_04_B")+"#%CAMP%;"+(bIsClient ? "str_you" : "str_opponent");					
					TString = LM.GetString(!bIsClient ? "str_yourTurn" : "str_trans_04_B");
					sTxtCamp = LM.GetString(!bIsClient ? "str_you" : "str_opponent");
					TString = TString.Replace("%CAMP%", sTxtCamp);
					break;
				case MultiMode.Local:
					TString = LM.GetString("str_trans_04_C"); // A vous de jouer! : Tour du joueur «1»
					sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
					TString = TString.Replace("%CAMP%", sTxtCamp);
					break;
				}
				break;
			case TransitionType.Trans_Train:
				TString = LM.GetString("str_trans_00"); // Un train se prépare dans la gare!;
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				encodedString = "str_trans_00"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
				break;
			case TransitionType.Trans_TrainAttack:
				TString = LM.GetString("str_trans_01"); // Votre train a été attaqué près de la gare!;
				sTxtCamp = LM.GetString(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
				TString = TString.Replace("%CAMP2%", sTxtCamp);
				encodedString = "str_trans_01"+"#%CAMP%;"+(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")+"#%CAMP2%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
				m_SceneToGoAfterTransition = SceneFrom.From_Train;
				break;
			case TransitionType.Trans_TrainGain:
				TString = LM.GetString("str_trans_03"); // Chargement des bourses d'or!;
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				nCount = GetRailStationCount(m_TurnSide);
				TString = TString.Replace("%COUNT%", nCount.ToString());
				encodedString = "str_trans_03"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")+"#%COUNT%;"+nCount;
				break;
			case TransitionType.Trans_TrainRobed:
				TString = LM.GetString("str_trans_03"); // Chargement des bourses d'or!;
				sTxtCamp = LM.GetString(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				nCount = GetRailStationCount(m_TurnSide);
				TString = TString.Replace("%COUNT%", nCount.ToString());
				encodedString = "str_trans_03"+"#%CAMP%;"+(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")+"#%COUNT%;"+nCount;
				break;
			case TransitionType.Trans_Weather:
				TString = LM.GetString("str_trans_11"); // Un orage au-dessus de vos tête, vous perdez un «1»!
				sTxtCamp = LM.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				TString = TString.Replace("%CAMP%", sTxtCamp);
				encodedString = "str_trans_11"+"#%CAMP%;"+(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
				break;
			case TransitionType.Trans_IndianAttk:
				TString = LM.GetString("str_trans_12"); // Votre poste est assailli par les Indiens!
				sTxt = LM.GetString(m_nActualEvent == 0 ? "str_indians" : "str_mexicans");
				TString = TString.Replace("%OUTLAW%", sTxt);
				encodedString = "str_trans_12"+"#%OUTLAW%;"+(m_nActualEvent == 0 ? "str_indians" : "str_mexicans");
				break;
			case TransitionType.Trans_IndianResult:
				TString = LM.GetString(m_bIsMapAttackAvoid ? "str_trans_13_B" : "str_trans_13"); // Le poste est attaqué par les Indiens. Le poste résiste détruisant 4000 hommes aux Indiens! : Le poste est attaqué par les Mexicains…  Avec votre bonus ils sont repoussés, et versent «1» pièces d'or!
				sTxt = LM.GetString(m_nActualEvent == 0 ? "str_indians" : "str_mexicans");
				TString = TString.Replace("%OUTLAW%", sTxt);
				if(m_bIsMapAttackAvoid) {
					sTxtCamp = (map.GetCountrySide(m_nEventMapId) == ARMY_SIDE.AS_North) ? "str_nordistes" : "str_sudistes";
					sTxt = LM.GetString(sTxtCamp);
				} else {
					sTxtCamp = (map.GetCountrySide(m_nEventMapId) == ARMY_SIDE.AS_North) ? "str_nordiste" : "str_sudiste";
					sTxt = LM.GetString(sTxtCamp);
				}
				TString = TString.Replace("%CAMP%", sTxt);
				encodedString = (m_bIsMapAttackAvoid ? "str_trans_13_B" : "str_trans_13")+"#%OUTLAW%;"+(m_nActualEvent == 0 ? "str_indians" : "str_mexicans")+"#%CAMP%;"+sTxtCamp;
				break;
			case TransitionType.Trans_Renfort:
				TString = LM.GetString("str_trans_14"); // Des renforts sont arrivés encadrer les troupes de votre poste!
				encodedString = "str_trans_14";
				break;		
			case TransitionType.Trans_RetreatFail:
				TString = LM.GetString("str_trans_retreatFail");
				encodedString = "str_trans_retreatFail";
				break;	
			case TransitionType.Trans_RenfortSuccess:
				TString = LM.GetString("str_trans_15"); // Les troupes du poste consterné incitent le recrutement de nouveaux «1»!
				sTxtCamp = (map.GetCountrySide(m_nEventMapId) == ARMY_SIDE.AS_North) ? "str_nordistes" : "str_sudistes";
				sTxt = LM.GetString(sTxtCamp);
				TString = TString.Replace("%CAMP%", sTxt);
				encodedString = "str_trans_15"+"#%CAMP%;"+sTxtCamp;
				break;				
			}
			if(m_bShowTransition) {
				m_TransitionPopup.StartAnim();
				m_TransitionPopup.SetText(TString);
				if(m_NetBehavior == NetworkBehavior.Server) { 
					NetworkView nw = m_TransitionPopup.GetComponent<NetworkView>();
					m_NetInterface.SetTransitionText(nw.viewID, encodedString == string.Empty ? TString : encodedString);
				}
			}
			m_MapState = MapState.Map_Transition;
		}
	}

	/// <summary>
	/// Client side: the first time, finds the server-spawned popup by its network view, then shows
	/// the encoded text.
	/// </summary>
	public void SetTransitionText(NetworkViewID id, string sTxt) {
		if(m_TransitionPopup == null) {
			NetworkView nw = NetworkView.Find(id);
			if(nw != null) {
				m_TransitionPopup = nw.gameObject.GetComponent<TransitionPopup>();
			}
		}
		if(m_TransitionPopup != null) {
			m_TransitionPopup.SetEncodedText(sTxt);
		}
	}

	/// <summary>
	/// Two rolls choose the battlefield. The first adds plain (bit 1) with probability
	/// m_fPlainPercent. The second adds canyon (bit 2) or river (bit 4) from adjacent probability
	/// bands, never both. Example: plain 0.5, canyon 0.2, river 0.3 with rolls 0.4 and 0.35 give
	/// plain plus river, 5, which is map id 3.
	/// </summary>
	public void ComputeBattleMapId(int nMapId) {
		GameContext gameContext = GameSingleton.Instance.gameContext;
		Country ct = GetCountry(nMapId);
		float fRand = UnityEngine.Random.Range(0.0f, 1.0f);
		int nCombinaison = 0;
		nCombinaison |= fRand <= ct.m_Infos.m_fPlainPercent ? 1 : 0;
		fRand = UnityEngine.Random.Range(0.0f, 1.0f);
		if(fRand <= ct.m_Infos.m_fCanyonPercent) {
			nCombinaison |= 2;
		}
		else if(fRand <= ct.m_Infos.m_fCanyonPercent + ct.m_Infos.m_fRiverPercent) {
			nCombinaison |= 4;
		}
		switch(nCombinaison)
		{
		case 0:	gameContext.BattleMapId = 0; break; // no plain, no river, no canyon
		case 1:	gameContext.BattleMapId = 2; break; // plain				
		case 2:	gameContext.BattleMapId = 1; break; // canyon				
		case 3:	gameContext.BattleMapId = 5; break; // canyon and plain
		case 4:	gameContext.BattleMapId = 4; break; // river				
		case 5:	gameContext.BattleMapId = 3; break; // river and plain				
		}
		if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.SetBattleMapId(gameContext.BattleMapId); }
	}
	
	/// <summary>
	/// Uses the one-shot m_ArmySideForScene if set, otherwise the turn side, along with that side's
	/// gold. Bank closing passes a random 0 or 1 as the station count. Freezing keeps the map in
	/// Map_Sce until the scene ends and drops any scene queued for after a transition.
	/// </summary>
	public void PlayScene(Sce_Type Sce, bool bFreeze) {
		if(m_ScenePlayer != null)
		{
			ARMY_SIDE As = m_ArmySideForScene == ARMY_SIDE.AS_Neutral ? m_TurnSide : m_ArmySideForScene;
			m_ArmySideForScene = ARMY_SIDE.AS_Neutral;
			int nMoney = GameSingleton.Instance.GetArmyMoney(As);
			int nStationCount = 0;
			if(Sce == Sce_Type.Sce_BankClose) {
				nStationCount = UnityEngine.Random.Range(0,2);	// check for bank gain bag or not
			}
			m_ScenePlayer.PlayScene(Sce, As, nMoney, nStationCount);
			if(bFreeze) {
				m_MapState = MapState.Map_Sce;
				m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
			}
			if(m_NetBehavior == NetworkBehavior.Server) { 
				m_NetInterface.PlayScene(Sce, As, nMoney, nStationCount); 
			}
		}
	}

	public void StopScene() {
		if(m_ScenePlayer != null)
		{
			m_ScenePlayer.StopScene();
			if(m_NetBehavior == NetworkBehavior.Server) { m_NetInterface.StopScene(); }
		}
	}

	public void ForceStopScene() {
		if(m_ScenePlayer != null)
		{
			m_ScenePlayer.ForceStopScene();
		}
	}

	/// <summary>
	/// Without a scene player, the gold popup's position is used.
	/// </summary>
	public Vector2 GetMoneyPosition(int nMoneyId) {
		if(m_ScenePlayer != null)
		{
			return m_ScenePlayer.GetMoneyPosition(nMoneyId);
		}
		return m_ArmyGoldPopup.transform.localPosition;
	}

	/// <summary>
	/// Alternates the listed buttons between NORMAL and ACTIVE every quarter second, half of
	/// BUTTON_BLINKTIME, and leaves hovered buttons alone. A frame that starts blinking, or any
	/// frame with an empty list, only resets the start time.
	/// </summary>
	public void BlinkButton() {
		UIButton[] btnArrray = m_BlinkInfo.ButtonList.ToArray();
		if(m_BlinkInfo.bIsBlinking && btnArrray.Length > 0) {
			float fDeltaTime = Time.time - m_BlinkInfo.fStartTime;
			int nTime = (int)((fDeltaTime % BUTTON_BLINKTIME) / (BUTTON_BLINKTIME/2.0f));
			foreach(UIButton btn in btnArrray) {
				if(btn.controlState != UIButton.CONTROL_STATE.OVER) {
					btn.SetControlState(nTime == 0 ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.ACTIVE);
				}
			}
		}
		else {
			m_BlinkInfo.bIsBlinking = true;
			m_BlinkInfo.fStartTime = Time.time;
		}
	}

	public void AddBlinkButton(UIButton Btn) {
		if(!m_BlinkInfo.ButtonList.Contains( Btn )) {
			m_BlinkInfo.ButtonList.Add( Btn );
		}
	}
	public void AddClientBlinkButton(UIButton Btn) {
		m_NetInterface.AddBlinkButton(Btn.name);
	}
	public void RemoveBlinkButton(UIButton Btn) {
		if(m_BlinkInfo.ButtonList.Contains( Btn )) {
			m_BlinkInfo.ButtonList.Remove( Btn );
		}
		if(m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.RemoveBlinkButton(Btn.name);
		}
	}

	/// <summary>
	/// Shows each railway's highlight in its owner's colour when both stations share a non-neutral
	/// owner, and hides it otherwise. Highlights are matched to railways by index.
	/// </summary>
	public void CheckRailStationOwner() {
		int nRailId = 0;
		foreach(RailWay Rw in m_RailWayList) {
			if(HighLightRailArray != null && HighLightRailArray.Length > nRailId && HighLightRailArray[nRailId] != null) {
				Country ct0 = GetCountry(Rw.CountryIdArray[0]);
				Country ctLast = GetCountry(Rw.CountryIdArray[Rw.CountryIdArray.Length-1]);
				if(ct0.m_Infos.m_ArmySide == ctLast.m_Infos.m_ArmySide && ctLast.m_Infos.m_ArmySide != ARMY_SIDE.AS_Neutral) {
					HighLightRailArray[nRailId].SetColor(ct0.m_Infos.m_ArmySide == ARMY_SIDE.AS_North ? COLORNORTHRAIL : Country.COLORSOUTH);
					HighLightRailArray[nRailId].gameObject.SetActiveRecursively(true);
					if(m_NetBehavior == NetworkBehavior.Server) {
						m_NetInterface.ShowRailway(nRailId, true, ct0.m_Infos.m_ArmySide);
					}
				}
				else {
					HighLightRailArray[nRailId].gameObject.SetActiveRecursively(false);
					if(m_NetBehavior == NetworkBehavior.Server) {
						m_NetInterface.ShowRailway(nRailId, false, ARMY_SIDE.AS_Neutral);
					}
				}
			}
			nRailId++;
		}
	}

	public void HideRailWay() {
		if(HighLightRailArray == null) { return; }
		for(int i = 0; i < HighLightRailArray.Length;  i++) {
			if(HighLightRailArray[i] != null) {
				HighLightRailArray[i].gameObject.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// A tap outside the shop's BoxCollider rectangle, centred on the shop's position, closes the
	/// shop. Taps are ignored while an info popup is open.
	/// </summary>
	private void CheckIfCloseShop() {
		bool bInfoPopupIsOpen = false;
		if(GameSingleton.Instance.infoPopup != null && GameSingleton.Instance.infoPopup.gameObject.active == true) {
			bInfoPopupIsOpen = true;
		}
		if( m_MapcontrollerArray[(int)m_TurnSide].IsActionPress() && !bInfoPopupIsOpen ) {
			Vector2 vPos = GetMapInputPos( m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition() );
			BoxCollider ctBox = m_ShopPopup.GetComponent<BoxCollider>();
			if(ctBox != null) {
				Rect buttonRect; buttonRect = new Rect();
				buttonRect.width = ctBox.size.x;
				buttonRect.height = ctBox.size.y;
				buttonRect.x = m_ShopPopup.transform.localPosition.x - buttonRect.width/2;
				buttonRect.y = m_ShopPopup.transform.localPosition.y - buttonRect.height/2;
				if(!buttonRect.Contains(vPos)) {
					m_ShopPopup.ShowHide(false, false, false, -1, m_TurnSide);
					CloseShopPopup();
				}
			}
		}
	}

	private void TransformToIphone() {

	}

	public void CheckSaveBeforeExit()	// player quit save money
	{
		StopSfx();
		GameSingleton Game = GameSingleton.Instance;
		// Bags not yet delivered are paid at once; for example, 2 of 5 delivered adds 3.
		if(m_TurnStep == MapTurnStep.Step_MoneyGain) {
			int nRest = m_MoveInfo.nTotalGoldBag - m_MoveInfo.nActualGoldBag;
			if(nRest != 0) {
				Game.GainArmyMoney(m_MoveInfo.GoldSide, nRest);
			}
		}
	}

	/// <summary>
	/// A server spawns the sprite through the network and tells clients to parent their copy to the
	/// map or the camera. Otherwise it makes a local copy with its NetworkView removed.
	/// </summary>
	public PackedSprite InstantiatePackedSprite(PackedSprite prefab, bool bMapSon) {
		PackedSprite ps = null;
		if(m_NetBehavior == NetworkBehavior.Server) {
			ps = Network.Instantiate(prefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as PackedSprite;
			NetworkView nw = ps.gameObject.GetComponent<NetworkView>();
			if(bMapSon) {
				m_NetInterface.SetParentMap(nw.viewID);	// set parent started by the client
			}
			else {
				m_NetInterface.SetParentCamera(nw.viewID);	// set parent started by the client
			}
		}
		else {
			ps = Instantiate(prefab) as PackedSprite;
			NetworkView nw = ps.gameObject.GetComponent<NetworkView>();
			Destroy(nw);
		}
		return ps;
	}

	public void SetParentCamera(GameObject obj) {
		Tools.SetParentCamera(obj, MainCamera.gameObject);
	}

	public void SetParentMap(GameObject obj) {
		Tools.SetParentCamera(obj, BackGroundMap);
	}

	/// <summary>
	/// A local map toggles the renderer. A networked map delegates to the interface, and nothing
	/// happens when the interface is missing.
	/// </summary>
	public void SetObjectActive(GameObject obj, bool bActive) {
		if(m_NetBehavior == NetworkBehavior.None) {
			obj.renderer.enabled = bActive;
		}
		else if(m_NetInterface != null) {
			m_NetInterface.SetObjectActive(obj, bActive);
		}
	}

	public ArmyGoldPopup GetGoldPopup()
	{
		return m_ArmyGoldPopup;
	}

	/// <summary>
	/// Marks the map as set up. A client also spawns the network listener and registers it.
	/// </summary>
	public void SetNetInitialized()
	{
		m_bNetInitialized = true;
		if(m_NetBehavior == NetworkBehavior.Server) {
			// nothing to do
		}
		else if(MapListenerPrefab != null){
			m_mapClientListener = Network.Instantiate(MapListenerPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero), 0) as MapClientListener;
			m_mapClientListener.m_mapSpec = this;
			m_NetInterface.SetMapClientListener( m_mapClientListener );
		}
	}

	/// <summary>
	/// Local and server open or close the shop directly, and the server also tells clients. A
	/// client asks the server for its gold first, and the shop opens later in ShowHideClientShop.
	/// </summary>
	public void ManageShopButtonPress(bool bShow) {
		GameSingleton Game = GameSingleton.Instance;
		int nMoney = Game.GetArmyMoney(m_TurnSide);
		if(m_NetBehavior == NetworkBehavior.None) {
			m_ShopPopup.ShowHide(bShow, false, true, nMoney, m_TurnSide);
		}
		// else server (or client) side : show shop if autorized
		else if(m_NetBehavior == NetworkBehavior.Server || !bShow) {
			m_ShopPopup.ShowHide(bShow, false, true, nMoney, m_TurnSide);
			m_NetInterface.ShowHideShop(bShow, m_TurnSide);
		}
		else {	// client share money
		 	m_NetInterface.AskServerAboutMyMoney();
		}
	}

	public void CloseShopPopup() {
		if(m_NetBehavior != NetworkBehavior.None) { m_NetInterface.ShowHideShop(false, m_TurnSide); }
	}

	/// <summary>
	/// Bit i is set when shop item i is available. A new unit needs a free country, and other items
	/// need IsBonusAvailable.
	/// </summary>
	public void AskServerAboutMyMoney() {
		Debug.Log("#### AskServerAboutMyMoney : ");
		if(m_NetBehavior == NetworkBehavior.Server) {
			GameSingleton Game = GameSingleton.Instance;
			int nMoney = Game.GetArmyMoney(m_TurnSide);
			int nStockMask = 0;
			for(int i = 0; i < (int)ShopItemList.SI_Count; i++) {
				if(i == (int)ShopItemList.SI_NewUnit) {	// new unit rule
					if(Game.IsFreeCountry(m_TurnSide)) {
						nStockMask |= 1 << i;
					}
				}
				else if(Game.IsBonusAvailable(m_TurnSide, (ShopItemList)i)) {
					nStockMask |= 1 << i;
				}
			}
			m_NetInterface.TellClientMoney(nMoney, m_TurnSide, nStockMask);
		}
	}

	public void ShowHideClientShop(int nMoney, ARMY_SIDE As, int nStockMask) {
		Debug.Log("#### ShowHideClientShop : "+nMoney);
		m_ShopPopup.ShowHide(true, false, true, nMoney, As, nStockMask);
		m_NetInterface.ShowHideShop(true, As);
	}

	/// <summary>
	/// Local and server spend the turn side's gold and return whether that succeeded. A client
	/// sends the purchase to the server and returns false.
	/// </summary>
	public bool BuyItem(ShopItemList ItemType, int nPrice)
	{
		if(m_NetBehavior == NetworkBehavior.None || m_NetBehavior == NetworkBehavior.Server) {
			GameSingleton Game = GameSingleton.Instance;
			ARMY_SIDE SId = Game.GetSideTurn();
			return Game.SpendArmyMoney(SId, nPrice);
		}
		else {
			m_NetInterface.AskServerToBuy(ItemType);
			return false;
		}
	}

	public void PlayArmyPsAnim(int nArmyId, int nAnimId) {
		m_ArmyArray[nArmyId].Ps.PlayAnim(nAnimId);
		if(m_NetBehavior == NetworkBehavior.Server) {
			m_NetInterface.PlayPsAnim(m_ArmyArray[nArmyId].Ps.gameObject, nAnimId);
		}
	}

	public void ShowItemHelp(ShopItemList ItemType) {
		GameConfig Gc = GameSingleton.Instance.gameConfig;
		PlaySfx(MapAudio.Aud_Btn, false);
		String str = "str_battle_bonus_"+string.Format("{0:00}", (int)ItemType+1)+"_info";
		bool bCountInfo = true;
		if(ItemType == ShopItemList.SI_LiveUp || ItemType == ShopItemList.SI_ShootSpeed) {
			MapInfo map = GameSingleton.Instance.GetMapInfo();
			if(!map.IsMiniGamesPlay()) {
				str += "Tactic";
			}
		}
		String strInfo = str;
		string strInfoPrep = str;
		switch(ItemType)
		{
		case ShopItemList.SI_CannonAmmunition:
			bCountInfo = false;
			strInfo = LangManager.GetInstance().GetString(strInfoPrep);
			strInfo = strInfo.Replace("%CANONBALLBONUS%", Gc.CannonBallAdd.ToString());
			strInfo = strInfo.Replace("%CANONBALLMAX%", Gc.CannonBallMax.ToString());	
			String strEncoded = str;
			strEncoded += "#%CANONBALLBONUS%;"+Gc.CannonBallAdd.ToString()+"#%CANONBALLMAX%;"+Gc.CannonBallMax.ToString();	
			strInfoPrep = strEncoded;
			break;
		case ShopItemList.SI_ShootSpeed:
			bCountInfo = false;
			strInfo = LangManager.GetInstance().GetString(strInfoPrep);
			strInfo = strInfo.Replace("%AMMUNITIONSPEEDMAX%", Gc.AmmunitionSpeedMax.ToString());	
			strEncoded = str;	
			strEncoded += "#%AMMUNITIONSPEEDMAX%;"+Gc.AmmunitionSpeedMax.ToString();	
			strInfoPrep = strEncoded;
			break;
		case ShopItemList.SI_LiveUp:
			bCountInfo = false;
			strInfo = LangManager.GetInstance().GetString(strInfoPrep);
			strInfo = strInfo.Replace("%LIFEMAX%", Gc.LifeMax.ToString());	
			strEncoded = str;	
			strEncoded += "#%LIFEMAX%;"+Gc.LifeMax.ToString();	
			strInfoPrep = strEncoded;
			break;
		}
		GameSingleton.Instance.ShowInfoTextWithOwnerAndDifferentTextForClient(true, OnHelpBack, strInfo, strInfoPrep, bCountInfo, true, !m_MapcontrollerArray[(int)m_TurnSide].IsClient());
		GameSingleton.Instance.ChangeInfoPopupBtnText("str_closeHelp");
		GameSingleton.Instance.SetInfoPopupTextAlignement(SpriteText.Alignment_Type.Left);
	}

	public void OnHelpBack() {
		GameSingleton.Instance.ChangeInfoPopupBtnText("str_menus_continue");
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);
	}

	/// <summary>
	/// Gives an achievement when a non-AI side has at least 3 big armies; a client's achievement is
	/// sent over the network.
	/// </summary>
	public void CheckBigArmy(ARMY_SIDE As) {
		if(!m_MapcontrollerArray[(int)As].IsIA()) {
			GameSingleton pGame = GameSingleton.Instance;
			MapInfo pMapInfo = pGame.GetMapInfo();
			int nCount = pMapInfo.GetBigArmyCount(As);
			if( nCount >= 3) {	//achievement
				if(!m_MapcontrollerArray[(int)As].IsClient()) pGame.AddAchievement(GameCenterAchievement.GC_BigArmy, 1);
				else pGame.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_BigArmy, 1);
			}
		}
	}

	public bool IsValidInput() {
		if( GameSingleton.Instance.IsInfoPopupOpen()) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// A running pinch animation takes priority. Otherwise the turn controller's pinch applies only
	/// during selection and movement while the shop is closed.
	/// </summary>
	public void UpdateMapPinch() {
		if(m_PinchManager != null) {
			if( m_PinchManager.IsPinchAnimationRunning() ) {
				m_PinchManager.UpdatePinchAnimation();
				SentPinchToClient();
			}
			else if(m_MapState == MapState.Map_Play && m_TurnStep >= MapTurnStep.Step_SelectArmy && m_TurnStep <= MapTurnStep.Step_MoveArmy && !m_ShopPopup.IsOpen() ) {
				Vector2 reagionVector = Vector2.zero;
				float pinchVal = 1;
				if(m_MapcontrollerArray[(int)m_TurnSide].GetPinchValue(ref reagionVector, ref pinchVal)) {
					m_PinchManager.UpdatePinchWithAddValue(reagionVector, pinchVal, (int)m_TurnSide);
					SentPinchToClient();
				}
			}
		}
	}

	public void SentPinchToClient() {
		if(m_NetBehavior == NetworkBehavior.Server) {
			Vector3 vRegion = Vector3.zero;
			Vector3 vScale = Vector3.one;
			m_PinchManager.GetPinchValue(ref vScale, ref vRegion);
			m_NetInterface.SendPinchValues(vScale, vRegion);
		}
	}

	/// <summary>
	/// Converts a screen input to map space through the pinch zoom; without a pinch manager the
	/// input is returned as is.
	/// </summary>
	public Vector2 GetMapInputPos(Vector2 input) {
		if(m_PinchManager != null) {
			return m_PinchManager.GetMapInputPos( input );
		}
		return input;
	}

	/// <summary>
	/// Online games take the difficulty from the network info instead of the local map settings.
	/// </summary>
	public int GetSideDifficulty(ARMY_SIDE As) {
		if(m_NetBehavior == NetworkBehavior.None) {
			MapInfo pMapInfo = GameSingleton.Instance.GetMapInfo();
			if(As == ARMY_SIDE.AS_North) { return (int)pMapInfo.NorthDifficulty; }
			return (int)pMapInfo.SouthDifficulty;
		}
		else {
			GameContext pCtxt = GameSingleton.Instance.gameContext;
			return (int)pCtxt.m_NetInfo.GetDifficulty(As);
		}
	}

	public AttackPopup GetAttackPopup() { return m_AttackPopup; }
	#endregion
	#endregion
}
