using System.Collections.Generic;
using System.IO;
using System.Xml;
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

	/// <summary>
	/// The strength of a standard army, the one AddArmy creates (GameConfig's Battle*UnitsCount).
	/// </summary>
	public int GetStandardArmyStrength()
	{
		GameConfig gc = GameSingleton.Instance.gameConfig;
		return gc.BattleArtUnitsCount + gc.BattleCavUnitsCount + gc.BattleInfUnitsCount;
	}

	/// <summary>
	/// The unit counts scaled so that their strength is nStrength; the army itself is unchanged.
	/// </summary>
	public ArmyRegimentInfo SetArmyStrength(int nStrength)
	{
		ArmyRegimentInfo info;
		int nTotal = Mathf.Max(1, GetArmyStrength());
		info.nArt = nArt * nStrength / nTotal;
		info.nCav = nCav * nStrength / nTotal;
		info.nInf = Mathf.Max(0, nStrength - info.nArt - info.nCav);
		return info;
	}

	public int GetSoldiersCount()
	{
		return nArt + nCav + nInf;
	}

	/// <summary>
	/// 0 up to a standard army, 1 up to two, 2 beyond (a full regiment, three at most).
	/// </summary>
	public int GetArmySize()
	{
		int nStd = GetStandardArmyStrength();
		int nStrength = GetArmyStrength();
		return nStrength > 2 * nStd ? 2 : (nStrength > nStd ? 1 : 0);
	}

	public ArmyInfo GetClone()
	{
		return (ArmyInfo)MemberwiseClone();
	}
}

/// <summary>
/// One save profile. nDate counts the months from 1 for January 1861, from the start save's
/// nStartDate on; 0 marks an empty slot.
/// </summary>
public class MapInfo
{
	public ArmyInfo[] ArmyArray;
	public List<OccupiedCountry> OccupiedCountryList;
	public int nNorthGold;
	public int nSouthGold;
	public int nDate;
	public int nStartDate;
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
	/// <summary>
	/// Bought bonuses: SI_Count counts per side, North first.
	/// </summary>
	public int[] BonusArray = new int[2 * (int)ShopItemList.SI_Count];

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
		return Mathf.Max(0, nDate - nStartDate);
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
		return (nEnvironmentMask & (1 << (int)Mei)) != 0;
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

	/// <summary>
	/// Loads a starting save (Resources, MAPSAVE: date, sideTurn; OCCUPIED nId side; ARMY side mapId
	/// art cav inf). Difficulties, controllers and options are kept; gold is set by the map.
	/// </summary>
	public void LoadFile(string sFileName)
	{
		bool bHasBOM = false;
		string sText = Tools.LoadTextFile(sFileName, ".xml", ref bHasBOM);
		if (sText == string.Empty)
		{
			return;
		}
		StringReader txt = new StringReader(sText);
		if (bHasBOM) { txt.Read(); }
		XmlReader xr = XmlReader.Create(txt);
		List<ArmyInfo> armyList = new List<ArmyInfo>();
		OccupiedCountryList = new List<OccupiedCountry>();
		BonusArray = new int[2 * (int)ShopItemList.SI_Count];
		nMeteoMapId = -1;
		bIsTrainMove = false;
		while (xr.Read())
		{
			if (xr.NodeType != XmlNodeType.Element) { continue; }
			switch (xr.Name.ToUpper())
			{
			case "MAPSAVE":
				nDate = nStartDate = int.Parse(xr.GetAttribute("date"));
				nSideTurn = (ARMY_SIDE)int.Parse(xr.GetAttribute("sideTurn"));
				break;
			case "OCCUPIED":
				SetCountrySide(int.Parse(xr.GetAttribute("nId")), (ARMY_SIDE)int.Parse(xr.GetAttribute("side")));
				break;
			case "ARMY":
				ArmyInfo info = new ArmyInfo();
				info.nSide = (ARMY_SIDE)int.Parse(xr.GetAttribute("side"));
				info.nMapId = int.Parse(xr.GetAttribute("mapId"));
				info.nArt = int.Parse(xr.GetAttribute("art"));
				info.nCav = int.Parse(xr.GetAttribute("cav"));
				info.nInf = int.Parse(xr.GetAttribute("inf"));
				armyList.Add(info);
				break;
			}
		}
		ArmyArray = armyList.ToArray();
	}

	public int GetArmyId(int nMapId)
	{
		return GetOtherArmyOnMapId(nMapId, -1);
	}

	public ARMY_SIDE GetArmyOnMapId(int nMapId)
	{
		int nArmyId = -1;
		return GetArmyOnMapId(nMapId, ref nArmyId);
	}

	public ARMY_SIDE GetArmyOnMapId(int nMapId, ref int nArmyId)
	{
		nArmyId = GetArmyId(nMapId);
		return nArmyId == -1 ? ARMY_SIDE.AS_Neutral : ArmyArray[nArmyId].nSide;
	}

	/// <summary>
	/// The first army on the country other than nArmyId, or -1.
	/// </summary>
	public int GetOtherArmyOnMapId(int nMapId, int nArmyId)
	{
		for (int i = 0; i < ArmyArray.Length; i++)
		{
			if (i != nArmyId && ArmyArray[i].nMapId == nMapId) { return i; }
		}
		return -1;
	}

	/// <summary>
	/// Appends a standard army that has not played.
	/// </summary>
	public void AddArmy(int nMapId, ARMY_SIDE As)
	{
		GameConfig gc = GameSingleton.Instance.gameConfig;
		ArmyInfo info = new ArmyInfo();
		info.nSide = As;
		info.nMapId = nMapId;
		info.nArt = gc.BattleArtUnitsCount;
		info.nCav = gc.BattleCavUnitsCount;
		info.nInf = gc.BattleInfUnitsCount;
		System.Array.Resize(ref ArmyArray, ArmyArray.Length + 1);
		ArmyArray[ArmyArray.Length - 1] = info;
	}

	/// <summary>
	/// Removes the army; the ones after it move down one index.
	/// </summary>
	public void DeleteArmy(int nArmyId)
	{
		List<ArmyInfo> armyList = new List<ArmyInfo>(ArmyArray);
		armyList.RemoveAt(nArmyId);
		ArmyArray = armyList.ToArray();
	}

	public void UpdateArmy(int nArmyId, ArmyRegimentInfo RegInfo)
	{
		ArmyArray[nArmyId].nArt = RegInfo.nArt;
		ArmyArray[nArmyId].nCav = RegInfo.nCav;
		ArmyArray[nArmyId].nInf = RegInfo.nInf;
	}

	public void SetArmyPlayed(int nArmyId)
	{
		ArmyArray[nArmyId].bAlreadyPlay = true;
	}

	public void ResetArmyPlayed(int nArmyId)
	{
		ArmyArray[nArmyId].bAlreadyPlay = false;
	}

	public ARMY_SIDE GetCountrySide(int nMapId)
	{
		OccupiedCountry occ = OccupiedCountryList.Find(o => o.nId == nMapId);
		return occ != null ? occ.nSide : ARMY_SIDE.AS_Neutral;
	}

	/// <summary>
	/// True when the owner changed.
	/// </summary>
	public bool SetCountrySide(int nMapId, ARMY_SIDE As)
	{
		if (GetCountrySide(nMapId) == As)
		{
			return false;
		}
		OccupiedCountryList.RemoveAll(o => o.nId == nMapId);
		if (As != ARMY_SIDE.AS_Neutral)
		{
			OccupiedCountry occ = new OccupiedCountry();
			occ.nId = nMapId;
			occ.nSide = As;
			OccupiedCountryList.Add(occ);
		}
		return true;
	}

	public bool HasArmyAcountry(ARMY_SIDE As)
	{
		return IsFreeCountry(As);
	}

	public int GetBigArmyCount(ARMY_SIDE As)
	{
		int nCount = 0;
		foreach (ArmyInfo info in ArmyArray)
		{
			if (info.nSide == As && info.GetArmySize() == 2) { nCount++; }
		}
		return nCount;
	}

	public void SetWeatherMapId(int nMapId)
	{
		nMeteoMapId = nMapId;
	}

	public int GetWeatherMapId()
	{
		return nMeteoMapId;
	}

	/// <summary>
	/// A negative nIncr uses the bonus up: false, and nothing changes, when there is none.
	/// </summary>
	public bool AddBonus(ARMY_SIDE As, ShopItemList Si, int nIncr)
	{
		int nIndex = (int)As * (int)ShopItemList.SI_Count + (int)Si;
		if (BonusArray[nIndex] + nIncr < 0)
		{
			return false;
		}
		BonusArray[nIndex] += nIncr;
		return true;
	}

	public int GetBonusCount(ARMY_SIDE As, ShopItemList Si)
	{
		return BonusArray[(int)As * (int)ShopItemList.SI_Count + (int)Si];
	}

	/// <summary>
	/// Below the item's maximum count (GameConfig.MapBonusInfoArray).
	/// </summary>
	public bool IsBonusAvailable(ARMY_SIDE As, ShopItemList Si)
	{
		return GetBonusCount(As, Si) < GameSingleton.Instance.gameConfig.MapBonusInfoArray[(int)Si].nMaxCount;
	}

	/// <summary>
	/// As owns a country with no army on it, where a new army can be placed.
	/// </summary>
	public bool IsFreeCountry(ARMY_SIDE As)
	{
		foreach (OccupiedCountry occ in OccupiedCountryList)
		{
			if (occ.nSide == As && GetArmyId(occ.nId) == -1) { return true; }
		}
		return false;
	}
}
