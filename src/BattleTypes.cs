using UnityEngine;

// The values are indexes: BattleAssetHolder's unit prefabs are ordered 2*type+side, the regiments
// and strategies are indexed by type, and 1<<type is the alive mask. UType_Count means none.
public enum UNIT_TYPE
{
	UType_Infentry,
	UType_Artillry,
	UType_Cavalry,
	UType_Count
}

// Left is North (army 0), right is South (army 1).
public enum BATTLE_SIDE
{
	BS_Left,
	BS_Right,
	BS_Neutral,
	BS_Count
}

public enum BattleState
{
	BS_Run,
	BS_Pause
}

public enum TroupAction
{
	Act_Attack,
	Act_Wait,
	Act_Complete
}

public enum SubAction
{
	Act_Complete,
	Act_Move,
	Act_Fire,
	Act_MoveAndFire
}

public enum RegStrategieMove
{
	RSMove_None,
	RSMove_Pos,
	RSMove_Unit
}

public enum RegimentAction
{
	ActR_None,
	ActR_Fire,
	ActR_Endfire
}

public enum ChargeModif
{
	None,
	Charge,
	Uncharge
}

public enum RegMoveMode
{
	Move_Normal,
	Move_Charge
}

public enum MapReactor
{
	MapR_Normal,
	MapR_Block,
	MapR_OnBridge,
	MapR_OnUnsafeBridge,
	MapR_Dead,
	MapR_Count
}

// Same bits as the move mask: 1 +x, 2 -x, 4 +y, 8 -y.
public enum BITMASK
{
	BM_Right = 1,
	BM_Left = 2,
	BM_Up = 4,
	BM_Down = 8
}

// The banks of the river, a bridge end on a bank (gate), on a bridge, or in the water.
public enum RiverSide
{
	RS_Left,
	RS_Right,
	RS_GateLeft,
	RS_GateRight,
	RS_Bridge,
	RS_Water
}

// The int value is the PackedSprite anim index. RunRight..RunDown and Fire..RunFight are
// contiguous, Brake and Charge come after RunFight.
public enum UNIT_ANIM
{
	Anim_StandLeft,
	Anim_RunRight,
	Anim_RunUp,
	Anim_RunDown,
	Anim_Fire,
	Anim_RunFight,
	Anim_Brake,
	Anim_Charge,
	Anim_Count
}

public struct SideInfo
{
	public RiverSide RSide;
	public int nBridgeId;
}

public class TeamInfos
{
	public ARMY_SIDE m_ArmySide;
	public BATTLE_SIDE m_BattleSide;

	public TeamInfos(ARMY_SIDE As, BATTLE_SIDE Bs)
	{
		m_ArmySide = As;
		m_BattleSide = Bs;
	}
}
