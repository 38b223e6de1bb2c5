using UnityEngine;

/// <summary>
/// The online battle's relay between the server and the client (RPCs on the Battle object).
/// </summary>
public class NetworkBattleInterface : MonoBehaviour
{
	public Battle m_Battle;

	public void SendServeurImReady()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void OnPausePress()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetBattleClientListener(BattleClientListener Lst)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetClientSide(BATTLE_SIDE Bs)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void HitUnit(NetworkViewID vId, int nLife)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetUnitTargeted(NetworkViewID vId, bool bTargeted)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetUnitSelected(NetworkViewID vId, bool bSelected)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void ShowRegTarget(UNIT_TYPE uType, bool bShow, bool bIsTgtPos, Vector2 vPos)
	{
		throw new System.NotImplementedException("issue Online");
	}
}
