using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The TrainAttack scene: a runner (the attacker, the side not taking its turn on the map) rides
/// along a train, jumps rocks and cracks, crouches under trees and shoots the defender's enemies,
/// who watch from the windows and jump on it. The raid is won when the runner has got over every
/// wagon, and lost when it has no heart left.
/// </summary>
public class ATT_Engine : Engine
{
	public const float WAGON_SIZE_X = 300f;
	public const float ENDRAID_TEMPO = 1f;
	public const float WARNING_TIME = 1f;

	public enum SFX_TYPE
	{
		SFX_JUMP = 0,
		SFX_CROUCH,
		SFX_KNOCK_OUT,
		SFX_SHOOT,
		SFX_HIT,
		SFX_ENEMY_JUMP,
		SFX_ENEMY_HIT,
		SFX_WARNING,
		SFX_COUNT
	}

	public delegate void EnemyDisappearDelegate(bool bKillInWindow);
	public delegate void EnemyJumpDelegate();
	// OT_COUNT: an enemy has landed on the runner.
	public delegate void ObstacleDelegate(ATT_Obstacle.OBSTACLE_TYPE type);
	public delegate void StumbleDelegate(int nHeartLifeCount);
	public delegate void TreeDelegate(int nHeartLifeCount);
	public delegate void FallDelegate(int nHeartLifeCount);
	public delegate void RunDelegate();

	public static new ATT_Engine Instance;

	// Speeds in pixels per second: the train runs at m_fTrainSpeed * m_fTrainSpeedRatio, the
	// runner at m_fTrainSpeed * m_fHorseSpeedRatio.
	public static float m_fTrainSpeed = 600f;
	public static float m_fEnemyIdleDelayMin = 1f;
	public static float m_fEnemyIdleDelayMax = 3f;

	public ATT_EngineParams Params = new ATT_EngineParams();

	// The train: the rear wagon enters from the right of the screen; enemies stand at the first
	// windows of each wagon, on the roof of the flat wagon.
	public int m_nWagonCount = 5;
	public int m_nWindowCount = 3;
	public int m_nRoofWagon = 2;
	public int m_nEnemyPerWagon = 2;
	public float m_fWagonPosY = 400f;

	public ATT_Player m_Player;
	public ATT_Enemy m_EnemyPrefab;
	public ATT_Obstacle[] m_ObstacleArray;
	public PackedSprite[] m_HeartArray;
	public PackedSprite m_WarningPs;
	public PackedSprite m_HitCursorPs;
	public AudioClip[] m_SfxArray;

	public NetworkAttInterface m_NetInterface;
	public ATT_PlayerActions m_attackerCtrl;

	private ATT_EnemyActionsArray m_EnemyCtrl;
	private ATT_Wagon[] m_WagonArray;
	private ATT_Enemy[] m_EnemyArray;
	private bool[] m_bObstacleHitArray;
	private int m_nObstacleId = -1;
	private bool m_bIsDefender;
	private float m_fPlayerSpeed;
	private float m_fRaidDistance;
	private float m_fRaidEndTimer = -1f;
	private bool m_bEndPopupShow;
	private float m_fWarningEndTime = -1f;

	public bool ShowHitCursor
	{
		set { if (m_HitCursorPs != null) m_HitCursorPs.gameObject.active = value; }
	}

	void Awake()
	{
		Instance = this;
		Engine.Instance = this;

		GameSingleton pGame = GameSingleton.Instance;
		m_NetBehavior = NetworkBehavior.None;
		if (pGame.m_bIsOnlineGame)
		{
			m_NetInterface = gameObject.AddComponent<NetworkAttInterface>();
			m_NetInterface.m_Att = this;
			m_NetBehavior = pGame.m_UDPServer.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
		}
	}

	void Start()
	{
		switch (m_NetBehavior)
		{
			case NetworkBehavior.None:
				InitAtt();
				break;
			case NetworkBehavior.Client:
				m_NetInterface.SendServeurImReady();
				break;
		}
	}

	public void InitAtt()
	{
		if (m_bNetInitialized)
			return;
		m_bNetInitialized = true;

		GameSingleton pGame = GameSingleton.Instance;
		GameContext pContext = pGame.gameContext;
		ARMY_SIDE attacker = pContext.m_TrainInfo.AttackerSide;
		ARMY_SIDE defender = attacker == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		// The defender's enemies are always run by the computer: the local human is the defender
		// only when the computer runs the runner.
		bool bAttackerIA = pGame.GetArmyController(attacker) == ControllerMode.Ctrl_IA;
		m_bIsDefender = bAttackerIA && pGame.GetArmyController(defender) != ControllerMode.Ctrl_IA;

		float fScreenWidth = Tools.GetSuperCameraScreenWidth();
		m_WagonArray = new ATT_Wagon[m_nWagonCount];
		for (int i = 0; i < m_nWagonCount; ++i)
			m_WagonArray[i] = new ATT_Wagon(i, m_fWagonPosY, m_nWindowCount, i == m_nRoofWagon);

		m_EnemyArray = new ATT_Enemy[m_nWagonCount * m_nEnemyPerWagon];
		for (int i = 0; i < m_EnemyArray.Length; ++i)
		{
			int nNumWagon = i / m_nEnemyPerWagon;
			m_EnemyArray[i] = (ATT_Enemy)Instantiate(m_EnemyPrefab);
			m_EnemyArray[i].SetId(i);
			m_EnemyArray[i].Init(fScreenWidth + nNumWagon * WAGON_SIZE_X, nNumWagon, i % m_nEnemyPerWagon);
			m_EnemyArray[i].SetEnemyDisappearDelegate(OnEnemyDisappear);
			m_EnemyArray[i].SetEnemyJumpDelegate(OnEnemyJump);
		}

		float fPlayerPosX = m_Player.GetX();
		m_EnemyCtrl = m_NetBehavior == NetworkBehavior.Client ? new ATT_EnemyActionsArray(m_EnemyArray, fPlayerPosX) : new ATT_EnemyAIController(m_EnemyArray, fPlayerPosX);
		m_EnemyCtrl.SetObstacleDelegate(OnObstacle);

		m_bObstacleHitArray = new bool[m_ObstacleArray.Length];
		for (int i = 0; i < m_ObstacleArray.Length; ++i)
		{
			m_ObstacleArray[i].Init(fPlayerPosX, OnObstacle);
			m_ObstacleArray[i].SetNetworkInfos(this, i);
		}

		int nHeartLifeCount = GetHeartLifeCount(attacker);
		m_Player.SetShootBonusCount(pGame.GetBonusCount(attacker, ShopItemList.SI_ShootSpeed));
		m_Player.Init(nHeartLifeCount);
		m_Player.SetOnStumbleDelegate(OnHit);
		m_Player.SetOnTreeDelegate(OnHit);
		m_Player.SetOnFallDelegate(OnHit);
		m_Player.SetOnRunDelegate(OnRun);
		ShowSprites(m_HeartArray, nHeartLifeCount);

		// Online, the runner is played on the side of the player who attacks; the other side's
		// runner only mirrors it.
		bool bRemote = m_NetBehavior == NetworkBehavior.Server ? pGame.GetArmyController(attacker) == ControllerMode.Ctrl_Online
			: m_NetBehavior == NetworkBehavior.Client && attacker == pContext.m_NetInfo.GetServerSide();
		if (bRemote)
			m_attackerCtrl = new ATT_PlayerActions(m_Player);
		else if (bAttackerIA && m_NetBehavior == NetworkBehavior.None)
			m_attackerCtrl = new ATT_PlayerAIController(m_Player);
		else
			m_attackerCtrl = new ATT_PlayerHumanController(m_Player);

		m_fPlayerSpeed = m_fTrainSpeed * Params.m_fHorseSpeedRatio;
		m_State = GAME_STATE.GS_PLAY;

		if (pGame.GetMapInfo().IsHelpShow(SceneFrom.From_Train))
		{
			SetPause(true);
			pGame.ShowHelp(true, SceneFrom.From_Train, OnHelpPress, false);
		}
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
		if (m_attackerCtrl != null)
			m_attackerCtrl.Destroy();
		m_EnemyCtrl = null;
		m_attackerCtrl = null;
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

		if (m_fWarningEndTime >= 0f && Time.time > m_fWarningEndTime)
		{
			m_fWarningEndTime = -1f;
			m_WarningPs.gameObject.active = false;
		}

		// The end popup waits ENDRAID_TEMPO seconds, as the battle's does.
		if (m_fRaidEndTimer >= 0f)
		{
			if (!m_bEndPopupShow && Time.time - m_fRaidEndTimer > ENDRAID_TEMPO)
			{
				m_bEndPopupShow = true;
				bool bWon = m_State == GAME_STATE.GS_WIN;
				GameSingleton.Instance.ShowInfoText(true, OnEndPopPress, bWon ? "str_train_rob_complete" : "str_train_rob_defeat", true);
			}
			return;
		}

		if (m_State != GAME_STATE.GS_PLAY || IsPaused())
			return;

		// The runner gains on the train by the difference of their speeds; the enemies at the
		// windows scroll back by as much.
		float fTrainSpeed = m_fTrainSpeed * Params.m_fTrainSpeedRatio;
		m_fRaidDistance += (m_fPlayerSpeed - fTrainSpeed) * Time.deltaTime;
		float fShiftX = (fTrainSpeed - m_fPlayerSpeed) * Time.deltaTime;
		float fHalfWidth = Tools.GetSuperCameraScreenWidth() * 0.5f;
		for (int i = 0; i < m_EnemyCtrl.GetCount(); ++i)
		{
			ATT_EnemyActions actions = m_EnemyCtrl.Get(i);
			if (actions.m_enemy.IsVisible() && !actions.HasJumped())
				actions.m_enemy.SetPosX(actions.m_enemy.GetX() - fHalfWidth - actions.m_enemy.GetInitialPosX() + fShiftX);
		}

		m_EnemyCtrl.UpdatePlayer(m_fPlayerSpeed, m_Player.GetY());
		m_EnemyCtrl.UpdateActions(m_NetBehavior == NetworkBehavior.Client);

		// Obstacle slots: only the server launches, and only once every obstacle out is on the
		// screen, so two never come together. The nearest one ahead of the runner is reported to
		// its controller.
		bool bCanLaunch = m_NetBehavior != NetworkBehavior.Client;
		for (int i = 0; i < m_ObstacleArray.Length; ++i)
			bCanLaunch &= !m_ObstacleArray[i].IsActivated() || m_ObstacleArray[i].GetX() < Tools.GetSuperCameraScreenWidth();
		ATT_Obstacle nextObstacle = null;
		for (int i = 0; i < m_ObstacleArray.Length && m_State == GAME_STATE.GS_PLAY; ++i)
		{
			ATT_Obstacle obstacle = m_ObstacleArray[i];
			if (!obstacle.IsActivated())
				m_bObstacleHitArray[i] = false;
			m_nObstacleId = i;
			obstacle.UpdateObstacle(bCanLaunch && !obstacle.IsActivated(), m_fPlayerSpeed, Params.m_bCrackEnable);
			bCanLaunch &= !obstacle.IsActivated();
			m_nObstacleId = -1;
			if (obstacle.IsActivated() && obstacle.GetX() > m_Player.GetX() && (nextObstacle == null || obstacle.GetX() < nextObstacle.GetX()))
				nextObstacle = obstacle;
		}

		if (m_State != GAME_STATE.GS_PLAY)
			return;

		m_attackerCtrl.SetObstaclePosX(nextObstacle != null ? nextObstacle.GetX() : 0f);
		m_attackerCtrl.SetObstacleType(nextObstacle != null ? nextObstacle.GetObstacleType() : ATT_Obstacle.OBSTACLE_TYPE.OT_NONE);
		ATT_EnemyActions target = m_EnemyCtrl.GetTarget();
		m_attackerCtrl.SetEnemyPos(target != null ? new Vector2(target.m_enemy.GetX(), target.m_enemy.GetY() + (target.HasJumped() ? 20f : 0f)) : Vector2.zero);
		m_attackerCtrl.UpdateActions();

		if (m_State == GAME_STATE.GS_PLAY && m_fRaidDistance >= GetRaidLength())
			EndRaid(true);
	}

	/// <summary>
	/// The distance the runner gains to get from the rear of the train, off the right of the
	/// screen, past the front of the last wagon.
	/// </summary>
	public float GetRaidLength()
	{
		return Tools.GetSuperCameraScreenWidth() + GetWagonCount() * WAGON_SIZE_X - m_Player.GetX();
	}

	public float GetRaidDistance()
	{
		return m_fRaidDistance;
	}

	/// <summary>
	/// A rock or a crack hits unless the runner is jumping, a tree unless it is bending down, an
	/// enemy landing on it always; each obstacle costs one heart once.
	/// </summary>
	void OnObstacle(ATT_Obstacle.OBSTACLE_TYPE type)
	{
		// Online, the server's hits go to the client.
		if (m_State != GAME_STATE.GS_PLAY || m_NetBehavior == NetworkBehavior.Client || (m_nObstacleId >= 0 && m_bObstacleHitArray[m_nObstacleId]))
			return;

		ATT_PlayerActions.PLAYER_ACTION hit = ATT_PlayerActions.PLAYER_ACTION.PA_NONE;
		switch (type)
		{
			case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0:
			case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1:
			case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_2:
				if (!m_attackerCtrl.IsJumping())
					hit = ATT_PlayerActions.PLAYER_ACTION.PA_HIT_ROCK;
				break;
			case ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0:
				if (!m_attackerCtrl.IsJumping())
					hit = ATT_PlayerActions.PLAYER_ACTION.PA_HIT_FALL;
				break;
			case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0:
			case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_1:
			case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2:
				if (!m_attackerCtrl.IsBendingDown())
					hit = ATT_PlayerActions.PLAYER_ACTION.PA_HIT_TREE;
				break;
			case ATT_Obstacle.OBSTACLE_TYPE.OT_COUNT:
				hit = ATT_PlayerActions.PLAYER_ACTION.PA_HIT_FALL;
				break;
		}

		if (hit == ATT_PlayerActions.PLAYER_ACTION.PA_NONE)
			return;
		if (m_nObstacleId >= 0)
			m_bObstacleHitArray[m_nObstacleId] = true;
		if (m_attackerCtrl.Action(hit) && m_NetBehavior == NetworkBehavior.Server)
			m_NetInterface.SetPlayerAction((int)hit, Vector2.zero);
	}

	// The runner drops to the train's pace while hit, and gets its speed back when it runs again.
	void OnHit(int nHeartLifeCount)
	{
		ShowSprites(m_HeartArray, nHeartLifeCount);
		PlaySfx(SFX_TYPE.SFX_HIT);
		SetPlayerSpeed(m_fTrainSpeed * Params.m_fTrainSpeedRatio);
		if (nHeartLifeCount <= 0)
			EndRaid(false);
	}

	void OnRun()
	{
		SetPlayerSpeed(m_fTrainSpeed * Params.m_fHorseSpeedRatio);
	}

	// An obstacle's slide is worked out from its start at the current speed: it is rebased where
	// it stands when the speed changes.
	void SetPlayerSpeed(float fSpeed)
	{
		if (fSpeed == m_fPlayerSpeed)
			return;
		m_fPlayerSpeed = fSpeed;
		for (int i = 0; i < m_ObstacleArray.Length; ++i)
		{
			if (m_ObstacleArray[i].IsActivated())
				m_ObstacleArray[i].FixInitialPosX();
		}
	}

	void OnEnemyJump()
	{
		PlaySfx(SFX_TYPE.SFX_ENEMY_JUMP);
	}

	// An enemy gone makes room for one waiting out of sight.
	void OnEnemyDisappear(bool bKillInWindow)
	{
		if (m_EnemyCtrl != null)
			m_EnemyCtrl.WakeUp();
	}

	/// <summary>
	/// A shot of the runner: the first enemy whose shape holds the position is hit (on the
	/// server online, which sends the hit).
	/// </summary>
	public void ResolveShot(Vector2 v2Pos)
	{
		PlaySfx(SFX_TYPE.SFX_SHOOT);
		if (m_NetBehavior == NetworkBehavior.Client)
			return;
		ATT_EnemyActions enemy = m_EnemyCtrl.GetEnemyAt(v2Pos);
		if (enemy != null)
		{
			enemy.IsKillInWindow();
			if (enemy.Action(ATT_EnemyActions.ENEMY_ACTION.EA_HIT))
				PlaySfx(SFX_TYPE.SFX_ENEMY_HIT);
		}
	}

	void EndRaid(bool bWin)
	{
		if (m_State != GAME_STATE.GS_PLAY)
			return;

		m_attackerCtrl.Action(bWin ? ATT_PlayerActions.PLAYER_ACTION.PA_WIN : ATT_PlayerActions.PLAYER_ACTION.PA_LOSE);
		m_State = bWin ? GAME_STATE.GS_WIN : GAME_STATE.GS_LOSE;
		GameSingleton.Instance.gameContext.m_TrainInfo.Tr = bWin ? TrainResult.TR_Att_Complete : TrainResult.TR_Att_Defeat;
		ShowHitCursor = false;
		m_fRaidEndTimer = Time.time;
	}

	void OnEndPopPress()
	{
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);

		GameContext pContext = GameSingleton.Instance.gameContext;
		// A raid started from the map returns to the map; any other one stays ended.
		if (pContext.m_FromScene == SceneFrom.From_Map)
		{
			pContext.m_FromScene = SceneFrom.From_Train;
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

	protected override void OnPause()
	{
		m_attackerCtrl.OnPause();
		m_EnemyCtrl.OnPause();
	}

	protected override void OnResume()
	{
		m_attackerCtrl.OnResume();
		m_EnemyCtrl.OnResume();
	}

	public ATT_Wagon GetWagon(int nNumWagon)
	{
		if (m_WagonArray == null || nNumWagon < 0 || nNumWagon >= m_WagonArray.Length)
			return null;
		return m_WagonArray[nNumWagon];
	}

	public int GetWagonCount()
	{
		return m_nWagonCount;
	}

	public bool IsDefender()
	{
		return m_bIsDefender;
	}

	public ATT_EnemyActionsArray GetEnemyActions()
	{
		return m_EnemyCtrl;
	}

	public void ActiveWarning(ATT_Obstacle.OBSTACLE_TYPE type)
	{
		if (m_WarningPs == null)
			return;
		m_WarningPs.gameObject.active = true;
		m_WarningPs.PlayAnim(type == ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0 ? "Crack" : (type >= ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0 ? "Tree" : "Rock"));
		m_fWarningEndTime = Time.time + WARNING_TIME;
		PlaySfx(SFX_TYPE.SFX_WARNING);
	}

	public void PlaySfx(SFX_TYPE type)
	{
		if (m_SfxArray != null && (int)type < m_SfxArray.Length)
			GameSingleton.Instance.PlaySfx(m_SfxArray[(int)type], false);
	}
}

/// <summary>
/// The TrainAttack settings (inspector data). The AI values are the computer runner's: seconds
/// between shots plus a random part, its aim scatter and the random part of its jump distance.
/// </summary>
[Serializable]
public class ATT_EngineParams
{
	public float m_fTrainSpeedRatio = 0.6f;
	public float m_fHorseSpeedRatio = 0.9f;
	public float m_fObstacleMinTime = 1.5f;
	public float m_fObstacleMaxTime = 3f;
	public bool m_bCrackEnable = true;
	public float m_fPlayerShootDelay = 0.5f;
	public float m_fAiShootRandom = 0.5f;
	public float m_fAiShootRange = 10f;
	public float m_fAiShootDelay = 1f;
	public float m_fAiJumpRange = 50f;
}

/// <summary>
/// A window of a wagon, or a place on the roof of a flat wagon; m_v2Position is from the wagon's
/// origin.
/// </summary>
public class ATT_Window
{
	public bool m_bIsFree = true;
	public Vector2 m_v2Position;
}

/// <summary>
/// A wagon: its number from the rear, its screen Y and its windows spread along WAGON_SIZE_X.
/// </summary>
public class ATT_Wagon
{
	private int m_nNumWagon;
	private float m_fPosY;
	private bool m_bWithoutWindows;
	private ATT_Window[] m_WindowArray;

	public ATT_Wagon(int nNumWagon, float fPosY, int nWindowCount, bool bWithoutWindows)
	{
		m_nNumWagon = nNumWagon;
		m_fPosY = fPosY;
		m_bWithoutWindows = bWithoutWindows;
		m_WindowArray = new ATT_Window[nWindowCount];
		for (int i = 0; i < nWindowCount; ++i)
		{
			m_WindowArray[i] = new ATT_Window();
			// Roof places stand above the window line.
			m_WindowArray[i].m_v2Position = new Vector2((i + 0.5f) * ATT_Engine.WAGON_SIZE_X / nWindowCount, bWithoutWindows ? 60f : 0f);
		}
	}

	public float GetY()							{ return m_fPosY; }
	public int GetWindowCount()					{ return m_WindowArray.Length; }
	public int GetNumWagon()					{ return m_nNumWagon; }
	public bool IsWagonWithoutWindows()			{ return m_bWithoutWindows; }

	public ATT_Window GetWindow(int nIdx)
	{
		if (nIdx < 0 || nIdx >= m_WindowArray.Length)
			return null;
		return m_WindowArray[nIdx];
	}
}

/// <summary>
/// Shuffles with Array.Sort: a random order for any two different values.
/// </summary>
public class Mix : IComparer<int>
{
	public int Compare(int x, int y)
	{
		if (x == y)
			return 0;
		return UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
	}
}
