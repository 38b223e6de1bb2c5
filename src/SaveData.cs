using UnityEngine;

public enum GameCenterAchievement
{
	GC_BattleWon,
	GC_GameWon,
	GC_HardGameWon,
	GC_HardGameWonRow,
	GC_NorthGameWon,
	GC_SoutGameWon,
	GC_DifficultyWon,
	GC_SpeedWin,
	GC_HotseatPlayed,
	GC_LocalPlayed,
	GC_LocalWon,
	GC_CapturedStateCount,
	GC_RailMaster,
	GC_BigArmy
}

public class OptionsInfo
{
	public int nSelectedProfile = 0;
	public bool bFullScreen = false;
	public float fSfxVolume = 1.0f;
	public float fMusicVolume = 1.0f;
}

public class AchievementItem
{
	public int nValue = 0;
	public bool bUnlocked = false;
	public string sDate = string.Empty;
}

/// <summary>
/// One item per GameCenterAchievement. Counters add; GC_DifficultyWon keeps one bit per side x
/// difficulty index (0-5); GC_HardGameWonRow is a streak that -1 ends. An item unlocks, with its
/// date, the first time its value is above 0.
/// </summary>
public class AchievementInfo
{
	public AchievementItem[] m_ItemArray;

	public AchievementInfo()
	{
		m_ItemArray = new AchievementItem[System.Enum.GetValues(typeof(GameCenterAchievement)).Length];
		for (int i = 0; i < m_ItemArray.Length; ++i)
		{
			m_ItemArray[i] = new AchievementItem();
		}
	}

	public void AddAchievement(GameCenterAchievement GC_Ach, int nAdd)
	{
		AchievementItem item = m_ItemArray[(int)GC_Ach];

		switch (GC_Ach)
		{
		case GameCenterAchievement.GC_DifficultyWon:
			item.nValue |= 1 << nAdd;
			break;
		case GameCenterAchievement.GC_HardGameWonRow:
			item.nValue = (nAdd < 0) ? 0 : item.nValue + nAdd;
			break;
		default:
			item.nValue += nAdd;
			break;
		}

		if (!item.bUnlocked && item.nValue > 0)
		{
			item.bUnlocked = true;
			item.sDate = System.DateTime.Now.ToString();
		}
	}
}

/// <summary>
/// The whole save: six profiles (0-2 solo, 3-5 online), the options and the achievements.
/// </summary>
public class SaveData
{
	public const int PROFILE_COUNT = 6;

	public MapInfo[] m_MapInfoArray;
	public OptionsInfo m_OptionsInfo = new OptionsInfo();
	public AchievementInfo m_AchievementInfo = new AchievementInfo();

	public SaveData()
	{
		m_MapInfoArray = new MapInfo[PROFILE_COUNT];
		for (int i = 0; i < PROFILE_COUNT; ++i)
		{
			m_MapInfoArray[i] = new MapInfo();
		}
	}

	/// <summary>
	/// The side to play, on the selected profile; every army may play again.
	/// </summary>
	public void SetTurnSide(ARMY_SIDE As)
	{
		MapInfo mapInfo = m_MapInfoArray[m_OptionsInfo.nSelectedProfile];
		mapInfo.nSideTurn = As;
		foreach (ArmyInfo info in mapInfo.ArmyArray)
		{
			info.bAlreadyPlay = false;
		}
	}

	/// <summary>
	/// Moves the army to nTargetMapId and marks it played. Merging with the ally there, the moving
	/// army takes the ally's units (three standard armies at most per type) and the ally is
	/// removed: nArmyId becomes the mover's index after the removal, and the ally's index before it
	/// is returned. -1 when no army is removed.
	/// </summary>
	public int UpdateMapArmy(ref int nArmyId, int nTargetMapId, bool bMergeWithAlly)
	{
		MapInfo mapInfo = m_MapInfoArray[m_OptionsInfo.nSelectedProfile];
		ArmyInfo info = mapInfo.ArmyArray[nArmyId];
		int nAllyId = bMergeWithAlly ? mapInfo.GetOtherArmyOnMapId(nTargetMapId, nArmyId) : -1;
		info.nMapId = nTargetMapId;
		info.bAlreadyPlay = true;
		if (nAllyId == -1)
		{
			return -1;
		}
		GameConfig gc = GameSingleton.Instance.gameConfig;
		ArmyInfo ally = mapInfo.ArmyArray[nAllyId];
		info.nArt = Mathf.Min(3 * gc.BattleArtUnitsCount, info.nArt + ally.nArt);
		info.nCav = Mathf.Min(3 * gc.BattleCavUnitsCount, info.nCav + ally.nCav);
		info.nInf = Mathf.Min(3 * gc.BattleInfUnitsCount, info.nInf + ally.nInf);
		mapInfo.DeleteArmy(nAllyId);
		if (nAllyId < nArmyId)
		{
			nArmyId--;
		}
		return nAllyId;
	}
}
