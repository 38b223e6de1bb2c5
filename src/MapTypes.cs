/*
 * Declares the map's shared types. These are its states and turn steps, and the kinds of scene,
 * transition and map event. They also include the battle, fort and train results. The rest are
 * small records for rail routes, army moves with their gold transfer, highlighted countries,
 * regiment counts, path nodes and blinking buttons. Only SpecialSound has a constructor; every
 * other type carries data only.
 */
using System.Collections.Generic;
using UnityEngine;

public enum MapState {
	Map_help,
	Map_Intro,
	Map_Tempo,
	Map_Transition,
	Map_Play,
	Map_Sce,
	Map_Pause,
	Map_BattleResolution,
	Map_AttackResolution,
	/// <summary>
	/// Map_Count comes after the real states, so its value, 9, equals their number.
	/// </summary>
	Map_Count
};

public enum MapTurnStep {
	Step_Start,
	Step_SelectTrain,
	Step_MoveTrain,
	Step_MoneyGain,
	Step_SelectArmy,
	Step_SelectMove,
	Step_MoveArmy,
	Step_SelectWeather,
	Step_MoveWeather,
	Step_MapEvent,
	Step_EndTurn,
	Step_AnimPlaying
};

public enum Sce_Type {
	Sce_Battle,
	Sce_FortAttack,
	Sce_FortComplete,
	Sce_TrainMove,
	Sce_TrainAttack,
	Sce_BankOpen,
	Sce_BankClose,
	Sce_Count
};

public enum TransitionType {
	Trans_Battle,
	Trans_BattleLose,
	Trans_BattleWin,
	Trans_FortAttack,
	Trans_FortLose,
	Trans_FortWin,
	Trans_Move,
	Trans_Train,
	Trans_TrainAttack,
	Trans_TrainGain,
	Trans_TrainRobed,
	Trans_Weather,
	Trans_IndianAttk,
	Trans_IndianResult,
	Trans_Renfort,
	Trans_RenfortSuccess,
	Trans_RetreatFail,
	Trans_Count
};

public enum MapEventInfo {
	Me_Attack,
	Me_Weather,
	Me_Renfort
};

public enum BattleResult {
	BR_Att_Defeat,
	BR_Def_Defeat,
	BR_Att_Retreat,
	BR_Def_Retreat,
	BR_Draw,
	BR_AttackFort
};

public enum FortResult {
	FR_Att_Defeat,
	FR_Att_Complete
};

public enum TrainResult {
	TR_Att_Defeat,
	TR_Att_Complete
};

public struct RailWay
{
	public int[] CountryIdArray;
}

public struct MapArmyInfo
{
	public int nId;
	public ArmyInfo AInfo;
}

/// <summary>
/// MoveInfo is a struct, so assignment copies it, and changing a copy leaves the stored one
/// unchanged.
/// </summary>
public struct MoveInfo
{
	public bool bIsEnable;
	public Vector3 vStart;
	public Vector3 vEnd;
	public float fStartTime;
	public float fTotalTime;
	public float fSplineStart;
	public float fSplineEnd;
	public int nRwId;
	public bool bIsReverse;
	public int nDestinationInfoMask;
	public int nTargetMapId;
	public int nActualMoney;
	public int nTotalGoldBag;
	public int nActualGoldBag;
	public ARMY_SIDE GoldSide;
}

/// <summary>
/// CtryList is a reference, so copies of this struct share the same list.
/// </summary>
public struct HighLightCountry
{
	public bool bIsEnable;
	public float fStartTime;
	public List<Country> CtryList;
}

public struct ArmyRegimentInfo
{
	public int nArt;
	public int nCav;
	public int nInf;
}

public class OccupiedCountry
{
	public int nId;
	public ARMY_SIDE nSide;
}

public struct PathNode
{
	public float fDistance;
	public int nPrevious;
}

public class ArmyObject
{
	public PackedSprite Ps;
	public PackedSprite PsAlreadyPlay;
}

public class BlinkButtonInfo
{
	public List<UIButton> ButtonList = new List<UIButton>();
	public bool bIsBlinking;
	public float fStartTime;
}

public class ClientInfo
{
	public bool bPlayMapEvent;
}

public class SpecialSound
{
	public bool bIsPlaying;
	public int nChannel;

	/// <summary>
	/// Only the channel is set here; bIsPlaying starts false.
	/// </summary>
	public SpecialSound(int nChannel)
	{
		this.nChannel = nChannel;
	}
}
