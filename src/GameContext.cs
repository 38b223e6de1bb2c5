/*
 * One GameContext object carries a sub-object for each kind of next scene: battle, fort, train,
 * rail route, end and online game. Each sub-object is created with the context, so callers can
 * fill its fields without null checks. NetInfo also works out which side and which difficulty each
 * online peer plays.
 */
using UnityEngine;

public enum SceneFrom
{
	From_Menu,
	From_Map,
	From_Battle,
	From_Fort,
	From_Train,
	From_Options,
	From_Count
}

/// <summary>
/// What one scene hands to the next: where it came from, the fight to play and its result, the end
/// of the game and the online game's settings.
/// </summary>
public class GameContext
{
	public const bool NET_USE_LOCALCONNECT = false;

	public SceneFrom m_FromScene = SceneFrom.From_Menu;
	public int m_nStartDate = 0;
	public bool m_bIsDebugLaunch = false;
	public bool m_bIsBattleReload = false;
	public int BattleMapId = 0;

	public BattleInfo m_BattleInfo = new BattleInfo();
	public FortInfo m_FortInfo = new FortInfo();
	public TrainInfo m_TrainInfo = new TrainInfo();
	public HighRailWayInfo m_HighRailWayInfo = new HighRailWayInfo();
	public EndInfo m_EndInfo = new EndInfo();
	public NetInfo m_NetInfo = new NetInfo();

	public class BattleInfo
	{
		public ARMY_SIDE AttackerSide;
		public BattleResult Br;
		public int nArmyIdAtt;
		public int nArmyIdDef;
		public int nMapId;
		public int nMapIdFrom;
		public bool bIsFortAttackNext;
		public bool bIsIARetreat;
	}

	public class FortInfo
	{
		public ARMY_SIDE AttackerSide;
		public FortResult Fr;
		public int nMapId;
		public int nMapIdFrom;
		public int nArmyIdAtt;
	}

	public class TrainInfo
	{
		public ARMY_SIDE AttackerSide;
		public TrainResult Tr;
		public int nRwId;
		public int nArmyIdAtt;
		public float fAttackTime;
		public float fDestTime;
		public Vector3 vAttackPoint;
		public Vector3 vDestPoint;
	}

	public class HighRailWayInfo
	{
		public int[] RwId;
		public bool bReverse;
		public int nActual;
	}

	public class EndInfo
	{
		public bool bIsWin;
		public ARMY_SIDE ArmySide;
		public GameDifficulty Diff;
		public int nMonths;
		public int[] nRailStationcount;
	}

	public class NetInfo
	{
		public ServerInfo m_Info = new ServerInfo();
		public bool m_bIsServer = false;

		public void SetInfo(ServerInfo Info, bool bIsServer)
		{
			m_Info = Info;
			m_bIsServer = bIsServer;
		}

		public ARMY_SIDE GetServerSide()
		{
			// When m_Info.bJoinNordist is set the server takes AS_South; otherwise it takes
			// AS_North.
			return m_Info.bJoinNordist ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		}

		public GameDifficulty GetDifficulty(ARMY_SIDE As)
		{
			// Each side's difficulty comes from the peer that plays it: the server's side reads
			// nServerDiff and the other side reads nClientDiff. The int is cast with no range
			// check.
			return (GameDifficulty)((As == GetServerSide()) ? m_Info.nServerDiff : m_Info.nClientDiff);
		}
	}

	public void PlayAmbiance(AudioClip clip)
	{
		GameSingleton.Instance.PlayAmbiance(clip);
	}

	public static string GetAssetBundlePath(string sName)
	{
		return "file://" + Application.dataPath + "/" + sName + ".unity3d";
	}
}
