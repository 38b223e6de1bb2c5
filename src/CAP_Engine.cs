using System;
using UnityEngine;

/// <summary>
/// What CAP_Player plays, sent over the network as an int.
/// </summary>
public enum CapPlayerAction
{
	Idle = 0,
	Shoot,
	Hide,
	Show,
	Reload,
	ReloadBegin,
	ReloadEnd,
	Hit,
	Win,
	Lose
}

/// <summary>
/// The FortCapture scene: the attacker (the side taking its turn) stands in front of the fort's
/// hiding places, hides from and shoots the defenders, with its hearts and its bullets. The fort
/// is taken when no defender is left, and the attack fails when no heart is left.
/// </summary>
public class CAP_Engine : Engine
{
	public const float ENDFORT_TEMPO = 1f;

	// Sound ids of PlaySfx (2 to 5 are the ones CAP_Player and its controller play).
	public const int SFX_SHOOT = 0;
	public const int SFX_RELOAD = 1;
	public const int SFX_HIDE_BUTTON = 2;
	public const int SFX_GAUGE_EMPTY = 3;
	public const int SFX_SHOW = 4;
	public const int SFX_HIDE = 5;
	public const int SFX_ENEMY_SHOOT = 6;
	public const int SFX_ENEMY_HIT = 7;
	public const int SFX_COUNT = 8;

	public delegate void PlayerHitDelegate(int nHeartLifeCount);
	// bLocal: the shot was made here; false when it is replayed from the other player.
	public delegate void PlayerShootDelegate(Vector2 v2Pos, bool bIsDefender, bool bLocal);

	public static new CAP_Engine Instance;

	public CAP_EngineParams Params = new CAP_EngineParams();

	// Defenders, placed at random in the hiding places with room left.
	public int m_nEnemyCount = 5;
	public float m_fPlayerPosX = 512f;
	public float m_fPlayerPosY = 250f;

	public CAP_HidingPlace[] m_HidingPlaceArray;
	public CAP_Player m_Player;
	public CAP_Enemy m_EnemyPrefab;
	public UIButton m_HideButton;
	public UISlider m_GaugeSlider;
	public PackedSprite[] m_HeartArray;
	public PackedSprite[] m_BulletArray;
	public PackedSprite m_ShotPs;
	public PackedSprite m_NopCursorPs;
	public AudioClip[] m_SfxArray;

	public NetworkCapInterface m_NetInterface;

	private CAP_PlayerActions m_PlayerCtrl;
	private CAP_PlayerHumanController m_DefenderCtrl;
	private CAP_EnemyActionsArray m_EnemyCtrl;
	private CAP_Enemy[] m_EnemyArray;
	private int m_nBulletCount;
	private int m_nEnemyLeft;
	private float m_fReloadEndTime = -1f;
	private float m_fEndTimer = -1f;
	private bool m_bEndActionDone;
	private bool m_bEndPopupShow;

	public bool ShowNopCursor
	{
		set { if (m_NopCursorPs != null) m_NopCursorPs.gameObject.active = value; }
	}

	void Awake()
	{
		Instance = this;
		Engine.Instance = this;

		GameSingleton pGame = GameSingleton.Instance;
		m_NetBehavior = NetworkBehavior.None;
		if (pGame.m_bIsOnlineGame)
		{
			m_NetInterface = gameObject.AddComponent<NetworkCapInterface>();
			m_NetInterface.m_Cap = this;
			m_NetBehavior = pGame.m_UDPServer.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
		}
	}

	void Start()
	{
		switch (m_NetBehavior)
		{
			case NetworkBehavior.None:
				InitCap();
				break;
			case NetworkBehavior.Client:
				m_NetInterface.SendServeurImReady();
				break;
		}
	}

	// Online, the client's ready call goes out again once the network load is over: while the
	// scene loads, sending is held (the call has already run here).
	void OnNetworkLoadedLevel()
	{
		if (m_NetBehavior == NetworkBehavior.Client)
			m_NetInterface.SendServeurImReady();
	}

	/// <summary>
	/// Offline, or on the server once the client is ready: the player, then the defenders.
	/// </summary>
	public void InitCap()
	{
		if (m_bNetInitialized)
			return;

		InitPlayer();

		// A place is taken by at most m_nEnemyCount defenders.
		int[] nPlaceArray = new int[m_nEnemyCount];
		for (int i = 0; i < m_nEnemyCount; ++i)
			nPlaceArray[i] = FindFreePlace(-1, nPlaceArray, i);
		InitEnemys(string.Join("#", Array.ConvertAll(nPlaceArray, n => n.ToString())));

		if (m_NetBehavior != NetworkBehavior.None)
		{
			m_NetInterface.SendCapEnnemies(string.Join("#", Array.ConvertAll(nPlaceArray, n => n.ToString())));
			m_NetInterface.SetLifeCount(m_Player.GetHeartLifeCount());
			m_NetInterface.SetShootBonusCount(GameSingleton.Instance.GetBonusCount(GameSingleton.Instance.gameContext.m_FortInfo.AttackerSide, ShopItemList.SI_ShootSpeed));
		}
		m_bNetInitialized = true;
		ShowHelpAtStart();
	}

	public void SetNetInitialized()
	{
		if (m_bNetInitialized)
			return;
		InitPlayer();
		m_bNetInitialized = true;
		ShowHelpAtStart();
	}

	void InitPlayer()
	{
		GameSingleton pGame = GameSingleton.Instance;
		ARMY_SIDE attacker = pGame.gameContext.m_FortInfo.AttackerSide;
		ARMY_SIDE defender = attacker == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;

		for (int i = 0; i < m_HidingPlaceArray.Length; ++i)
			m_HidingPlaceArray[i].Init(m_HidingPlaceArray[i].transform.localPosition.x, m_HidingPlaceArray[i].transform.localPosition.y);

		m_Player.SetShootBonusCount(pGame.GetBonusCount(attacker, ShopItemList.SI_ShootSpeed));
		m_Player.Init(m_fPlayerPosX, m_fPlayerPosY, GetHeartLifeCount(attacker));
		ShowSprites(m_HeartArray, m_Player.GetHeartLifeCount());
		m_nBulletCount = pGame.gameConfig.FortBulletCount;
		ShowSprites(m_BulletArray, m_nBulletCount);

		// A computer or remote attacker only plays its animations; offline, a human defender
		// shoots only when the computer has the attacker, as in the battle.
		ControllerMode attMode = pGame.GetArmyController(attacker);
		ControllerMode defMode = pGame.GetArmyController(defender);
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			// The client's own settings don't hold the online game: its player has the side the
			// server has not.
			bool bServerAttacks = attacker == pGame.gameContext.m_NetInfo.GetServerSide();
			attMode = bServerAttacks ? ControllerMode.Ctrl_Online : ControllerMode.Ctrl_Touch;
			defMode = bServerAttacks ? ControllerMode.Ctrl_Touch : ControllerMode.Ctrl_Online;
		}
		bool bAttackerHuman = IsLocalHuman(attMode);
		if (bAttackerHuman)
			m_PlayerCtrl = new CAP_PlayerHumanController(m_Player, m_HideButton, m_GaugeSlider, true);
		else
			m_PlayerCtrl = new CAP_PlayerAIController(m_Player);
		m_PlayerCtrl.SetPlayerShootDelegate(OnPlayerShoot);
		m_PlayerCtrl.SetPlayerHitDelegate(OnPlayerHit);

		if (!bAttackerHuman && IsLocalHuman(defMode))
		{
			m_DefenderCtrl = new CAP_PlayerHumanController(m_Player, m_HideButton, m_GaugeSlider, true);
			m_DefenderCtrl.SetDefender(true);
			m_DefenderCtrl.SetPlayerShootDelegate(OnPlayerShoot);
		}
		else if (!bAttackerHuman && m_HideButton != null)
		{
			m_HideButton.gameObject.SetActiveRecursively(false);
		}

		m_State = GAME_STATE.GS_PLAY;
	}

	void ShowHelpAtStart()
	{
		GameSingleton pGame = GameSingleton.Instance;
		if (pGame.GetMapInfo().IsHelpShow(SceneFrom.From_Fort))
		{
			SetPause(true);
			pGame.ShowHelp(true, SceneFrom.From_Fort, OnHelpPress, false);
		}
	}

	static bool IsLocalHuman(ControllerMode mode)
	{
		return mode == ControllerMode.Ctrl_P1 || mode == ControllerMode.Ctrl_Touch;
	}

	/// <summary>
	/// The defenders from their places, "place#place#...", as the server sends them.
	/// </summary>
	public void InitEnemys(string sTxt)
	{
		string[] places = sTxt.Split('#');
		m_EnemyArray = new CAP_Enemy[places.Length];
		for (int i = 0; i < places.Length; ++i)
		{
			m_EnemyArray[i] = (CAP_Enemy)Instantiate(m_EnemyPrefab);
			m_EnemyArray[i].Init(i);
		}
		for (int i = 0; i < places.Length; ++i)
			ChangeEnemyPlace(i, int.Parse(places[i]));
		m_EnemyCtrl = new CAP_EnemyActionsArray(m_EnemyArray);
		m_nEnemyLeft = places.Length;
	}

	// Online, the client's help has no action of its own: the server's pause goes to it.
	public override void SetPause(bool bPause)
	{
		base.SetPause(bPause);
		if (m_NetBehavior == NetworkBehavior.Server)
			m_NetInterface.SetPause(bPause);
	}

	void OnDestroy()
	{
		if (m_EnemyCtrl != null)
			m_EnemyCtrl.Destroy();
		if (m_PlayerCtrl != null)
			m_PlayerCtrl.Destroy();
		if (m_DefenderCtrl != null)
			m_DefenderCtrl.Destroy();
		m_EnemyCtrl = null;
		m_PlayerCtrl = null;
		m_DefenderCtrl = null;
		if (Instance == this)
			Instance = null;
	}

	void Update()
	{
		if (!m_bNetInitialized)
		{
			if (m_NetBehavior == NetworkBehavior.Client)
				m_NetInterface.SendServeurImReady();
			return;
		}

		if (m_fEndTimer >= 0f)
		{
			// The end action is played here, out of the hit or shot that decided it.
			if (!m_bEndActionDone)
			{
				m_bEndActionDone = true;
				m_PlayerCtrl.Action(m_State == GAME_STATE.GS_WIN ? CAP_PlayerActions.PLAYER_ACTION.PA_WIN : CAP_PlayerActions.PLAYER_ACTION.PA_LOSE, false);
			}
			if (!m_bEndPopupShow && Time.time - m_fEndTimer > ENDFORT_TEMPO)
			{
				m_bEndPopupShow = true;
				GameSingleton.Instance.ShowInfoText(true, OnEndPopPress, m_State == GAME_STATE.GS_WIN ? "str_fort_att_complete" : "str_fort_att_defeat", true);
			}
			return;
		}

		if (m_State != GAME_STATE.GS_PLAY || IsPaused())
			return;

		// The reload ends when its time is up and the player is in its reload loop.
		if (m_fReloadEndTime >= 0f && Time.time > m_fReloadEndTime)
		{
			if (m_NetBehavior != NetworkBehavior.Client && m_nBulletCount != GameSingleton.Instance.gameConfig.FortBulletCount)
			{
				SetBulletsCounts(GameSingleton.Instance.gameConfig.FortBulletCount);
				if (m_NetBehavior == NetworkBehavior.Server)
					m_NetInterface.SendbulletsCounts(m_nBulletCount);
			}
			if (m_PlayerCtrl.Action(CAP_PlayerActions.PLAYER_ACTION.PA_RELOAD_END))
				m_fReloadEndTime = -1f;
		}

		m_PlayerCtrl.UpdateActions();
		if (m_DefenderCtrl != null)
			m_DefenderCtrl.UpdateActions();
		if (m_State == GAME_STATE.GS_PLAY)
			m_EnemyCtrl.UpdateActions(m_NetBehavior == NetworkBehavior.Client);
	}

	/// <summary>
	/// An attacker's shot costs a bullet and kills the first defender showing there; a defender's
	/// shot hits the player unless it is hidden. The server (or offline play) decides.
	/// </summary>
	void OnPlayerShoot(Vector2 v2Pos, bool bIsDefender, bool bLocal)
	{
		if (m_State != GAME_STATE.GS_PLAY)
			return;

		bool bHasTouched = false;
		if (!bIsDefender)
		{
			PlaySfx(SFX_SHOOT);
			if (m_NetBehavior != NetworkBehavior.Client)
			{
				SetBulletsCounts(Mathf.Max(m_nBulletCount - 1, 0));
				if (m_NetBehavior == NetworkBehavior.Server)
					m_NetInterface.SendbulletsCounts(m_nBulletCount);

				CAP_EnemyActions enemy = m_EnemyCtrl.GetEnemyAt(v2Pos);
				if (enemy != null && enemy.Action(CapEnemyAction.Hit))
				{
					bHasTouched = true;
					PlaySfx(SFX_ENEMY_HIT);
					SetEnemyCount(m_EnemyCtrl.GetAliveCount());
					if (m_NetBehavior == NetworkBehavior.Server)
						m_NetInterface.SetEnemyCount(m_nEnemyLeft);
				}
			}
		}
		else
		{
			PlaySfx(SFX_ENEMY_SHOOT);
			bHasTouched = !m_PlayerCtrl.IsHidden() && PlayerContains(v2Pos);
			if (bHasTouched && m_NetBehavior != NetworkBehavior.Client)
				m_PlayerCtrl.Action(CAP_PlayerActions.PLAYER_ACTION.PA_HIT);
		}

		UpdateShootSprite(v2Pos, bLocal, bHasTouched, bIsDefender);
		if (bLocal && m_NetBehavior != NetworkBehavior.None)
			m_NetInterface.UpdateShootSprite(v2Pos, false, bHasTouched, bIsDefender);
	}

	bool PlayerContains(Vector2 v2Pos)
	{
		Vector2 v2Player = GetPlayerPos();
		return new Rect(v2Player.x - 80f, v2Player.y - 120f, 160f, 240f).Contains(v2Pos);
	}

	Vector2 GetPlayerPos()
	{
		Vector3 v3Pos = m_Player.transform.localPosition;
		return new Vector2(v3Pos.x + Tools.GetSuperCameraScreenWidth() * 0.5f, v3Pos.y + Tools.GetSuperCameraScreenHeight() * 0.5f);
	}

	/// <summary>
	/// A computer defender fires at the attacker.
	/// </summary>
	public void EnemyShoot()
	{
		OnPlayerShoot(GetPlayerPos(), true, true);
	}

	void OnPlayerHit(int nHeartLifeCount)
	{
		ShowSprites(m_HeartArray, nHeartLifeCount);
		if (m_NetBehavior == NetworkBehavior.Server)
			m_NetInterface.SetPlayerLife(nHeartLifeCount);
		if (nHeartLifeCount == 0)
			ChangeState(GAME_STATE.GS_LOSE, false);
	}

	/// <summary>
	/// Moves a defender that has hidden to another place with room, when there is one.
	/// </summary>
	public void MoveEnemy(int nEnId)
	{
		int nPlace = FindFreePlace(m_EnemyArray[nEnId].GetPlace(), null, 0);
		if (nPlace < 0)
			return;
		ChangeEnemyPlace(nEnId, nPlace);
		if (m_NetBehavior == NetworkBehavior.Server)
			m_NetInterface.ChangeEnemyPlace(nEnId, nPlace);
	}

	// A random place other than nExcept with room left, counting the places of the living
	// defenders (or the nCount first entries of nPlaceArray while they are placed).
	int FindFreePlace(int nExcept, int[] nPlaceArray, int nCount)
	{
		int[] nUsed = new int[m_HidingPlaceArray.Length];
		for (int i = 0; i < nCount; ++i)
			nUsed[nPlaceArray[i]]++;
		if (m_EnemyArray != null)
		{
			for (int i = 0; i < m_EnemyArray.Length; ++i)
			{
				if (!m_EnemyArray[i].IsDead() && m_EnemyArray[i].GetPlace() >= 0)
					nUsed[m_EnemyArray[i].GetPlace()]++;
			}
		}
		int nStart = UnityEngine.Random.Range(0, m_HidingPlaceArray.Length);
		for (int i = 0; i < m_HidingPlaceArray.Length; ++i)
		{
			int nPlace = (nStart + i) % m_HidingPlaceArray.Length;
			if (nPlace != nExcept && nUsed[nPlace] < m_HidingPlaceArray[nPlace].m_nEnemyCount)
				return nPlace;
		}
		return -1;
	}

	// The defender takes the first slot of the place that no other living one holds.
	public void ChangeEnemyPlace(int nEnId, int nPlace)
	{
		int nSlot = 0;
		for (int i = 0; i < m_EnemyArray.Length; ++i)
		{
			CAP_Enemy other = m_EnemyArray[i];
			if (i != nEnId && !other.IsDead() && other.GetPlace() == nPlace && other.GetSlot() == nSlot)
			{
				nSlot++;
				i = -1;
			}
		}
		m_EnemyArray[nEnId].SetPlace(nPlace, m_HidingPlaceArray[nPlace], nSlot);
	}

	public void SetEnemyCount(int nEnemyCount)
	{
		m_nEnemyLeft = nEnemyCount;
		if (m_nEnemyLeft == 0)
			ChangeState(GAME_STATE.GS_WIN, false);
	}

	public int GetEnemyCount()
	{
		return m_nEnemyLeft;
	}

	public void ChangeState(GAME_STATE state, bool bFromNetwork)
	{
		if (m_State == state)
			return;
		m_State = state;
		if (!bFromNetwork && m_NetBehavior != NetworkBehavior.None)
			m_NetInterface.ChangeState((int)state);

		if (state == GAME_STATE.GS_WIN || state == GAME_STATE.GS_LOSE)
		{
			GameSingleton.Instance.gameContext.m_FortInfo.Fr = state == GAME_STATE.GS_WIN ? FortResult.FR_Att_Complete : FortResult.FR_Att_Defeat;
			ShowNopCursor = false;
			m_fEndTimer = Time.time;
		}
	}

	void OnEndPopPress()
	{
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);

		GameContext pContext = GameSingleton.Instance.gameContext;
		// A fort attacked from the map returns to the map; any other one stays ended.
		if (pContext.m_FromScene == SceneFrom.From_Map)
		{
			pContext.m_FromScene = SceneFrom.From_Fort;
			GameSingleton pGame = GameSingleton.Instance;
			if (m_NetBehavior == NetworkBehavior.None)
				pGame.LoadScene("Map");
			else
				pGame.LoadNetworkScene("Map");
		}
		else
		{
			m_State = GAME_STATE.GS_END;
		}
	}

	public int GetBulletCount()
	{
		return m_nBulletCount;
	}

	public void SetBulletsCounts(int nBulletCount)
	{
		m_nBulletCount = nBulletCount;
		ShowSprites(m_BulletArray, m_nBulletCount);
	}

	/// <summary>
	/// Starts a refill of the bullets, over fReloadTime seconds.
	/// </summary>
	public void Reload(float fReloadTime)
	{
		m_fReloadEndTime = Time.time + fReloadTime;
		PlaySfx(SFX_RELOAD);
	}

	public void SetPlayerAction(int nAction)
	{
		m_PlayerCtrl.Action((CAP_PlayerActions.PLAYER_ACTION)nAction, false);
	}

	public void SetPlayerAction(int nAction, bool bForceAnim)
	{
		m_Player.SetClientAction((CapPlayerAction)nAction, bForceAnim);
	}

	public void SetEnemyAction(int nId, int nAction, bool bForceAnim)
	{
		m_EnemyCtrl.Get(nId).Action((CapEnemyAction)nAction, false);
	}

	public void SetPlayerLife(int nLife)
	{
		m_Player.SetHeartLifeCount(nLife);
		ShowSprites(m_HeartArray, nLife);
	}

	public void InitHeartLifes(int nCount)
	{
		SetPlayerLife(nCount);
	}

	public void InitPlayerBonus(int nCount)
	{
		m_Player.SetShootBonusCount(nCount);
	}

	/// <summary>
	/// A shot made by the other player, replayed here.
	/// </summary>
	public void ShootAtPosition(Vector2 v2Pos, bool bDefender)
	{
		(bDefender && m_DefenderCtrl != null ? m_DefenderCtrl : m_PlayerCtrl).PlayShootDelegate(v2Pos, bDefender);
	}

	public void UpdateShootSprite(Vector2 v2ShootPos, bool bIsOwner, bool bHasTouched, bool bDefender)
	{
		if (m_ShotPs == null)
			return;
		m_ShotPs.transform.localPosition = new Vector3(v2ShootPos.x - Tools.GetSuperCameraScreenWidth() * 0.5f, v2ShootPos.y - Tools.GetSuperCameraScreenHeight() * 0.5f, 50f);
		m_ShotPs.gameObject.active = true;
		m_ShotPs.PlayAnim(bHasTouched ? "Touch" : "Miss");
	}

	public void ShowHideWarningPs(int nId, bool bShow)
	{
		m_EnemyArray[nId].ShowWarning(bShow);
	}

	public void PlaySfx(int nSndId)
	{
		if (m_SfxArray != null && nSndId >= 0 && nSndId < m_SfxArray.Length)
			GameSingleton.Instance.PlaySfx(m_SfxArray[nSndId], false);
	}

	public bool IsDefenderHuman()
	{
		return m_DefenderCtrl != null;
	}

	public CAP_PlayerActions GetPlayerActions()
	{
		return m_PlayerCtrl;
	}

	public CAP_EnemyActionsArray GetEnemyActions()
	{
		return m_EnemyCtrl;
	}

	protected override void OnPause()
	{
		m_PlayerCtrl.OnPause();
		if (m_EnemyCtrl != null)
			m_EnemyCtrl.OnPause();
	}

	protected override void OnResume()
	{
		m_PlayerCtrl.OnResume();
		if (m_EnemyCtrl != null)
			m_EnemyCtrl.OnResume();
	}
}

/// <summary>
/// The FortCapture settings (inspector data): the attacker's shot delay, hide gauge speeds (gauge
/// units per second), idle delays and reload time; the defenders' time out of sight and aim time.
/// </summary>
[Serializable]
public class CAP_EngineParams
{
	public float m_fPlayerShootDelay = 0.3f;
	public float m_fPlayerHideEmptySpeed = 0.5f;
	public float m_fPlayerHideFullSpeed = 0.25f;
	public float m_fPlayerIdleDelayMin = 2f;
	public float m_fPlayerIdleDelayMax = 4f;
	public float m_fBulletReloadTime = 1.5f;
	public float m_fEnemyHiddenDelayMin = 1f;
	public float m_fEnemyHiddenDelayMax = 3f;
	public float m_fEnemyAimTime = 1f;
}
