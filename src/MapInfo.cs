using System.Collections.Generic;
using UnityEngine;

public enum ARMY_SIDE
{
	AS_North = 0,
	AS_South = 1,
	AS_Neutral,
	ARMY_SIDE_NORTH = AS_North
}

public enum ControllerMode
{
	Ctrl_P1,
	Ctrl_IA,
	Ctrl_Online,
	Ctrl_Touch
}

public enum MultiMode
{
	Solo,
	Local,
	Online
}

public enum GameDifficulty
{
	GDiff_Easy = 0,
	GDiff_Medium = 1,
	GDiff_Hard = 2,
	GDiff_Count
}

public enum ShopItemList
{
	SI_NewUnit,
	SI_CannonAmmunition,
	SI_ShootSpeed,
	SI_LiveUp,
	SI_IndianProtect,
	SI_Umbrella,
	SI_Count
}

public class ArmyInfo
{
	public ARMY_SIDE nSide;
	public int nMapId;
	public bool bAlreadyPlay;
	public int nArt;
	public int nCav;
	public int nInf;

	public int GetArmyStrength()
	{
		return nArt + nCav + nInf;
	}

	public int GetStandardArmyStrength()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public ArmyRegimentInfo SetArmyStrength(int nStrength)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public int GetSoldiersCount()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public int GetArmySize()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public ArmyInfo GetClone()
	{
		throw new System.NotImplementedException("issue Map");
	}
}

/// <summary>
/// One save profile. nDate counts the months of the game from 1; 0 marks an empty slot.
/// </summary>
public class MapInfo
{
	public ArmyInfo[] ArmyArray;
	public List<OccupiedCountry> OccupiedCountryList;
	public int nNorthGold;
	public int nSouthGold;
	public int nDate;
	public int nMeteoMapId;
	public bool bIsTrainMove;
	public ARMY_SIDE nSideTurn;
	public string sSaveDate;
	public GameDifficulty NorthDifficulty;
	public GameDifficulty SouthDifficulty;
	public ControllerMode NorthCtrl;
	public ControllerMode SouthCtrl;
	public int nEnvironmentMask;
	public MultiMode nMultiMode;
	public int nHelpMask;
	public bool bIsTransitionShow;

	// A fresh profile: the default settings, no game.
	public MapInfo()
	{
		NorthDifficulty = GameDifficulty.GDiff_Medium;
		SouthDifficulty = GameDifficulty.GDiff_Medium;
		NorthCtrl = ControllerMode.Ctrl_P1;
		SouthCtrl = ControllerMode.Ctrl_IA;
		nEnvironmentMask = 0xF;
		nMultiMode = MultiMode.Solo;
		nHelpMask = -1;
		bIsTransitionShow = true;
		Reset();
	}

	/// <summary>
	/// Clears the game (armies, owners, gold, date, weather, turn) and keeps the profile's settings,
	/// which the end screen still reads for the achievements of the game just ended.
	/// </summary>
	public void Reset()
	{
		ArmyArray = new ArmyInfo[0];
		OccupiedCountryList = new List<OccupiedCountry>();
		nNorthGold = 0;
		nSouthGold = 0;
		nDate = 0;
		nMeteoMapId = -1;
		bIsTrainMove = false;
		nSideTurn = ARMY_SIDE.AS_North;
		sSaveDate = string.Empty;
	}

	public MultiMode GetMultiMode()
	{
		return nMultiMode;
	}

	public void SetMultiMode(MultiMode Mode)
	{
		nMultiMode = Mode;
	}

	public GameDifficulty GetDifficulty(ARMY_SIDE As)
	{
		return (As == ARMY_SIDE.AS_North) ? NorthDifficulty : SouthDifficulty;
	}

	public int GetWarTime()
	{
		return Mathf.Max(0, nDate - 1);
	}

	public void SetHelpMask(int nMask)
	{
		nHelpMask = nMask;
	}

	public bool IsHelpShow(SceneFrom Sce)
	{
		return (nHelpMask & (1 << (int)Sce)) != 0;
	}

	/// <summary>
	/// The slot's game in the ServerInfo text: the host plays the side that is not the computer,
	/// North if neither is.
	/// </summary>
	public string GetEncodedString()
	{
		ARMY_SIDE asPlayer = (NorthCtrl != ControllerMode.Ctrl_IA) ? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South;
		ARMY_SIDE asClient = (asPlayer == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		ServerInfo info = new ServerInfo(string.Empty, asClient == ARMY_SIDE.AS_North, nEnvironmentMask,
			(int)GetDifficulty(asPlayer), (int)GetDifficulty(asClient), GetWarTime(), nDate == 0);
		return info.GetEncodedString();
	}

	public bool IsEnvironmentInfoEnable(MapEventInfo Mei)
	{
		throw new System.NotImplementedException("issue Map");
	}

	/// <summary>
	/// Bit 0x8 of nEnvironmentMask (the one ServerItemList shows as the tactic icon): fights are
	/// played in their scenes; without it they are resolved on the map.
	/// </summary>
	public bool IsMiniGamesPlay()
	{
		return (nEnvironmentMask & 0x8) != 0;
	}

	public bool IsTransitionShow()
	{
		return bIsTransitionShow;
	}

	public void LoadFile(string sFileName)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public int GetArmyId(int nMapId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public ARMY_SIDE GetArmyOnMapId(int nMapId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public ARMY_SIDE GetArmyOnMapId(int nMapId, ref int nArmyId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public int GetOtherArmyOnMapId(int nMapId, int nArmyId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void AddArmy(int nMapId, ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void DeleteArmy(int nArmyId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void UpdateArmy(int nArmyId, ArmyRegimentInfo RegInfo)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetArmyPlayed(int nArmyId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ResetArmyPlayed(int nArmyId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public ARMY_SIDE GetCountrySide(int nMapId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool SetCountrySide(int nMapId, ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool HasArmyAcountry(ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public int GetBigArmyCount(ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetWeatherMapId(int nMapId)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public int GetWeatherMapId()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool AddBonus(ARMY_SIDE As, ShopItemList Si, int nIncr)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public int GetBonusCount(ARMY_SIDE As, ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool IsBonusAvailable(ARMY_SIDE As, ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool IsFreeCountry(ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
