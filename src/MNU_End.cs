/*
 * Builds the end-of-game scene from the result stored in the game context. It copies the outcome,
 * starts a new game, records achievements, picks music, background and title text, and spawns
 * sprite animations that Update advances every frame. InitEndScene, run from Start, reads the
 * context, erases the game and saves; SetParameters takes the same four values from a caller and
 * only builds the achievements and visuals. A win shows troops marching across the screen, a loss
 * shows a flag with birds flying around it. The skip button loads the Title scene, closing an
 * online connection first.
 */
using UnityEngine;

public class MNU_End : MonoBehaviour 
{
	public Sprite BkgSprite = null;
	public Sprite FgSprite = null;
	public PackedSprite BirdSprite = null;
	public SuperSprite NorthLoser = null;
	public SuperSprite SouthLoser = null;
	public PackedSprite NorthCav = null;
	public PackedSprite NorthInfFg = null;
	public PackedSprite NorthInfBkg = null;
	public PackedSprite SouthCav = null;
	public PackedSprite SouthInfFg = null;
	public PackedSprite SouthInfBkg = null;
	public EndPopup EndPopupPrefab = null;
	public UIActionBtn SkipButton = null;
	public SpriteText ST_Title = null;
	public Camera MainCamera = null;

	private bool m_bIsWin;
	private ARMY_SIDE m_As;
	private GameDifficulty m_Diff;
	private int m_nMonths;
	private EndPopup m_endPopup = null;
	private AnimatedSprite[] m_ASArray = null;

	// Use this for initialization
	void Awake()
	{
		GameSingleton.Instance.ManageResolution(true);
	}

	void Start () 
	{
		InitEndScene();
	}

	// Update is called once per frame
	void Update()
	{
		if (m_ASArray != null)
		{
			foreach (AnimatedSprite anim in m_ASArray)
			{
				if (anim != null)
				{
					anim.UpdateAnim();
				}
			}
		}
	}

	// Custom Method
	public void InitEndScene()
	{		
		GameContext context = GameSingleton.Instance.gameContext;
		// The outcome is copied into fields before EraseGame, so the scene setup below reads these
		// copies rather than whatever SetNewGame leaves in place.
		m_bIsWin = context.m_EndInfo.bIsWin;
		m_As = context.m_EndInfo.ArmySide;
		m_Diff = context.m_EndInfo.Diff;
		m_nMonths = context.m_EndInfo.nMonths;

		EraseGame();

		InitEndSceneWithParameter();
		// Keeps the erased slot and the achievements for the next run.
		GameSingleton.Instance.Save(false);
	}

	public void SetParameters(bool IsWin, ARMY_SIDE As, GameDifficulty Diff, int nMonths)
	{
		m_bIsWin = IsWin;
		m_As = As;
		m_Diff = Diff;
		m_nMonths = nMonths;

		InitEndSceneWithParameter();
	}

	public void InitEndSceneWithParameter()
	{
		AssetHolder assetHolder = GameSingleton.Instance.AssetHolder;
		GameContext context = GameSingleton.Instance.gameContext;

		CheckAchievement(m_bIsWin);
		
		// Ambiance music setup
		if (m_bIsWin)
		{
			context.PlayAmbiance(assetHolder.GameAmbArray[4]);
		}
		else
		{
			context.PlayAmbiance(assetHolder.GameAmbArray[2]);
		}
		
		SetBkg();
		InitAnimatedSpriteArray();
	
		if (SkipButton != null)
		{
			SkipButton.SetValueChangedDelegate(OnSkipPress);
		}
	}

	void SetBkg()
	{
		// Texture names take N or S from the army side, e.g. North winning loads BKG_Win_N_Back
		// and BKG_Win_N_Front, South losing loads BKG_Lose_S.
		string sFaction = (m_As == ARMY_SIDE.ARMY_SIDE_NORTH) ? "N" : "S";
		LangManager lang = LangManager.GetInstance();
		string sTitle = string.Empty;
		
		if (m_bIsWin)
		{
			// Setup Background
			if (BkgSprite != null)
			{
				string sBkgTexName = "BKG_Win_" + sFaction + "_Back";
				Tools.SetSpriteLoadedTexture(BkgSprite, sBkgTexName);
			}
			
			if (FgSprite != null)
			{
				string sFgTexName = "BKG_Win_" + sFaction + "_Front";
				Tools.SetSpriteLoadedTexture(FgSprite, sFgTexName);
			}

			if (m_As == ARMY_SIDE.ARMY_SIDE_NORTH)
			{
				sTitle = lang.GetString("str_end_north_win");
			}
			else
			{
				sTitle = lang.GetString("str_end_south_win");
			}
		}
		else
		{
			// Setup Background
			if (BkgSprite != null)
			{
				string sBkgTexName = "BKG_Lose_" + sFaction;
				Tools.SetSpriteLoadedTexture(BkgSprite, sBkgTexName);
			}

			if (FgSprite != null)
			{
				// A loss has only one background layer, so the foreground object is turned off.
				FgSprite.gameObject.SetActiveRecursively(false);
			}
			
			if (m_As == ARMY_SIDE.ARMY_SIDE_NORTH)
			{
				sTitle = lang.GetString("str_end_north_lose");
			}
			else
			{
				sTitle = lang.GetString("str_end_south_lose");
			}
		}

		// Localized titles may carry %MONTHS% and %GRADE% placeholders, filled here and below.
		sTitle = sTitle.Replace("%MONTHS%", m_nMonths.ToString()); 
		string sGrade = string.Empty;
		
		switch (m_Diff)
		{
		case GameDifficulty.GDiff_Easy:
			sGrade = lang.GetString("str_grade_easy");
			break;
		case GameDifficulty.GDiff_Medium:
			sGrade = lang.GetString("str_grade_medium");
			break;
		case GameDifficulty.GDiff_Hard:
			sGrade = lang.GetString("str_grade_hard");
			break;
		}
		
		// A difficulty outside the three cases above replaces %GRADE% with an empty string.
		sTitle = sTitle.Replace("%GRADE%", sGrade);

		if (ST_Title != null)
		{
			LangManager.GetInstance().SetText(ST_Title, sTitle);
		}
	}

	void InitAnimatedSpriteArray()
	{
		// One key template is reused for every sprite; each pass sets duration, anim id and
		// positions before adding it.
		AnimKey aKey;
		aKey = new AnimKey();
		aKey.bVisible = true;
		aKey.fStartScale = 1.0f;
		aKey.fEndScale = 1.0f;
		aKey.mapAudio = MapAudio.Aud_Count;

		if (m_bIsWin)
		{
			// Displaying the winning troops !
			int nArraySize = 12;
			m_ASArray = new AnimatedSprite[nArraySize];
			
			for (int i = 0; i < nArraySize; i++)
			{
				m_ASArray[i] = new AnimatedSprite();

				// i % 3 cycles cavalry, front infantry and back infantry, giving four of each
				// across the twelve sprites.
				switch (i % 3)
				{
				case 0:
					m_ASArray[i].m_Ps = Instantiate((m_As == ARMY_SIDE.ARMY_SIDE_NORTH) ? NorthCav : SouthCav) as PackedSprite;
					// Durations are 20, 40 and 50 s, each jittered by up to 5 s, so the three rows
					// move at different paces.
					aKey.fDuration = 20.0f + Random.Range(-5.0f, 5.0f);
					break;
				case 1:
					m_ASArray[i].m_Ps = Instantiate((m_As == ARMY_SIDE.ARMY_SIDE_NORTH) ? NorthInfFg : SouthInfFg) as PackedSprite;
					aKey.fDuration = 40.0f + Random.Range(-5.0f, 5.0f);
					break;
				case 2:
					m_ASArray[i].m_Ps = Instantiate((m_As == ARMY_SIDE.ARMY_SIDE_NORTH) ? NorthInfBkg : SouthInfBkg) as PackedSprite;
					aKey.fDuration = 50.0f + Random.Range(-5.0f, 5.0f);
					break;
				}

				if (MainCamera != null)
				{
					m_ASArray[i].m_Ps.transform.parent = MainCamera.transform;
				}

				aKey.nAnimId = 0;
				// Keeps the instantiated sprite's y and z and sets only x: the start lies between
				// -1400 and -800, the end between 800 and 1400.
				aKey.vStart = aKey.vEnd = m_ASArray[i].m_Ps.transform.position;
				aKey.vStart.x = -800.0f + Random.Range(-600.0f, 0.0f);
				aKey.vEnd.x = 800.0f + Random.Range(0.0f, 600.0f);

				m_ASArray[i].AddKeyFrame(aKey);
				m_ASArray[i].PlayAnim(true);
			}
		}
		else
		{
			// Displaying the losing flag !
			int nFlagNb = 10;
			int nArraySize = 1 + nFlagNb;
			m_ASArray = new AnimatedSprite[nArraySize];
			m_ASArray[0] = new AnimatedSprite();
			m_ASArray[0].m_Ss = Instantiate((m_As == ARMY_SIDE.ARMY_SIDE_NORTH) ? NorthLoser : SouthLoser) as SuperSprite;

			if (MainCamera != null)
			{
				m_ASArray[0].m_Ss.transform.parent = MainCamera.transform;
			}

			// The flag key starts and ends at the same point, so the flag stays in place while its
			// animation runs for 10 s.
			aKey.fDuration = 10.0f;
			aKey.nAnimId = 0;
			aKey.vStart = aKey.vEnd = m_ASArray[0].m_Ss.transform.position;
			m_ASArray[0].AddKeyFrame(aKey);
			m_ASArray[0].PlayAnim(true);

			for (int i = 0; i < nFlagNb; i++)
			{
				m_ASArray[1 + i] = new AnimatedSprite();
				m_ASArray[1 + i].m_Ps = Instantiate(BirdSprite) as PackedSprite;

				if (MainCamera != null)
				{
					m_ASArray[1 + i].m_Ps.transform.parent = MainCamera.transform;
				}

				Vector3 v = m_ASArray[1 + i].m_Ps.transform.position;
				v.x = Random.Range(-512.0f, 0.0f);
				v.y = Random.Range(0.0f, 384.0f);

				// Each bird gets five random legs inside x -512 to 0 and y 0 to 384, each leg
				// starting where the previous one ended.
				for (int j = 0; j < 5; j++)
				{
					aKey.vStart = v;
					v.x = Random.Range(-512.0f, 0.0f);
					v.y = Random.Range(0.0f, 384.0f);
					aKey.vEnd = v;
					// Animation 0 is used for rising legs and 1 otherwise; a 300-unit leg lasts 3
					// s, since duration is distance over 100.
					aKey.nAnimId = (aKey.vEnd.y > aKey.vStart.y) ? 0 : 1;
					aKey.fDuration = (aKey.vEnd - aKey.vStart).magnitude / 100.0f;
					m_ASArray[1 + i].AddKeyFrame(aKey);
				}

				// Close the loop so the path is seamless
				m_ASArray[1 + i].m_KeyArray[0].vStart = v;
				m_ASArray[1 + i].PlayAnim(true);
			}
		}
	}

	void OnSkipPress(IUIObject obj)
	{
		GameSingleton gs = GameSingleton.Instance;

		if (gs.m_bIsOnlineGame)
		{
			gs.m_UDPServer.Disconnect();
		}

		gs.LoadScene("Title");
	}

	void EraseGame()
	{
		// Set the Game Context to null !
		// The game will start a new one
		GameSingleton gs = GameSingleton.Instance;
		
		// Online, only the host calls SetNewGame; offline it is always called.
		if (gs.m_bIsOnlineGame)
		{
			if (gs.m_UDPServer.IsServer())
			{
				gs.SetNewGame();
			}
		}
		else
		{
			gs.SetNewGame();
		}
	}

	void CheckAchievement(bool bWin)
	{
		// Unlock Achievement
		GameSingleton gs = GameSingleton.Instance;
		GameContext context = gs.gameContext;
		MapInfo mapInfo = gs.GetMapInfo();
		ARMY_SIDE eWinner = context.m_EndInfo.ArmySide;
		// bHardcore checks the difficulty of the side opposite the recorded ArmySide, not that
		// side's own difficulty.
		bool bHardcore = ((eWinner == ARMY_SIDE.ARMY_SIDE_NORTH) ? mapInfo.SouthDifficulty : mapInfo.NorthDifficulty) == GameDifficulty.GDiff_Hard;
		MultiMode mode = MultiMode.Solo;

		if (gs.m_bIsOnlineGame)
		{
			mode = MultiMode.Online;
			// Unlock Achievement: GC_LocalPlayed
			gs.AddAchievement(GameCenterAchievement.GC_LocalPlayed, 1);

			if (bWin)
			{
				// Unlock Achievement: GC_LocalWon
				gs.AddAchievement(GameCenterAchievement.GC_LocalWon, 1);
			}
		}
		else
		{
			// mode stays Solo only when the game is offline and the map reports Solo; online games
			// always count as Online.
			mode = mapInfo.GetMultiMode();

			if (mode == MultiMode.Local)
			{
				// Unlock Achievement: GC_HotseatPlayed
				gs.AddAchievement(GameCenterAchievement.GC_HotseatPlayed, 1);
			}
		}

		if (bWin)
		{
			if (mode != MultiMode.Local)
			{
				// Unlock Achievement: GC_GameWon
				gs.AddAchievement(GameCenterAchievement.GC_GameWon, 1);
			}
	
			// GC_HardGameWon
			if (bHardcore && mode == MultiMode.Solo)
			{
				gs.AddAchievement(GameCenterAchievement.GC_HardGameWon, 1);
			}

			if (eWinner == ARMY_SIDE.ARMY_SIDE_NORTH)
			{
				gs.AddAchievement(GameCenterAchievement.GC_NorthGameWon, 1);
			}
			else
			{
				gs.AddAchievement(GameCenterAchievement.GC_SoutGameWon, 1);
			}

			if (mode == MultiMode.Solo)
			{
				// GC_DifficultyWon
				int nDeltaDiffWon = ((eWinner == ARMY_SIDE.ARMY_SIDE_NORTH) ? 0 : (int)GameDifficulty.GDiff_Count) + 
									(int)((eWinner == ARMY_SIDE.ARMY_SIDE_NORTH) ? mapInfo.NorthDifficulty : mapInfo.SouthDifficulty);
				// The value packs side and difficulty: North sends its difficulty's integer value,
				// while South adds GDiff_Count first, so North and South wins at the same
				// difficulty send different values.
				gs.AddAchievement(GameCenterAchievement.GC_DifficultyWon, nDeltaDiffWon);
			}

			// A win within five months also counts toward GC_SpeedWin.
			if (context.m_EndInfo.nMonths <= 5)
			{
				gs.AddAchievement(GameCenterAchievement.GC_SpeedWin, 1);
			}
		}

		// GC_HardGameWonRow
		if (mode == MultiMode.Solo)
		{
			// Every solo ending reports to the streak: +1 for a win with bHardcore set, -1 for any
			// other solo result, including a win without it.
			gs.AddAchievement(GameCenterAchievement.GC_HardGameWonRow, (bWin && bHardcore) ? 1 : -1);
		}
	}
}
