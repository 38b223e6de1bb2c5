using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The online battle's relay between the server and the client (RPCs on the Battle object): the
/// server runs the battle, the client sends its readiness, listener and pause, and is shown its
/// side, the hits, the selections and its regiments' targets.
/// </summary>
public class NetworkBattleInterface : MonoBehaviour
{
	public Battle m_Battle;

	private bool m_bClientInitialized = false;
	// The client has no Units: a unit's life squares are made on its sprite at its first hit.
	private Dictionary<NetworkViewID, PackedSprite[]> m_LifeSquares = new Dictionary<NetworkViewID, PackedSprite[]>();

	public void SendServeurImReady()
	{
		// Sent every frame until the server answers, so it is not buffered.
		networkView.RPC("SendServeurImReadyRPC", RPCMode.Server);
	}

	[RPC]
	void SendServeurImReadyRPC()
	{
		m_Battle.InitBattle();
		networkView.RPC("SetNetInitializedRPC", RPCMode.Others);
	}

	[RPC]
	void SetNetInitializedRPC()
	{
		if (m_bClientInitialized)
			return;
		m_bClientInitialized = true;
		m_Battle.SetNetInitialized();
	}

	public void OnPausePress()
	{
		networkView.RPC("OnPausePressRPC", RPCMode.Server);
	}

	[RPC]
	void OnPausePressRPC()
	{
		m_Battle.OnPausePress(null);
	}

	public void SetBattleClientListener(BattleClientListener Lst)
	{
		networkView.RPC("SetBattleClientListenerRPC", RPCMode.Server, Lst.networkView.viewID);
	}

	[RPC]
	void SetBattleClientListenerRPC(NetworkViewID vId)
	{
		NetworkView view = NetworkView.Find(vId);
		if (view != null)
			m_Battle.SetBattleListener(view.GetComponent<BattleClientListener>());
	}

	public void SetClientSide(BATTLE_SIDE Bs)
	{
		networkView.RPC("SetClientSideRPC", RPCMode.OthersBuffered, (int)Bs);
	}

	[RPC]
	void SetClientSideRPC(int nSide)
	{
		m_Battle.InitClientListenerSide((BATTLE_SIDE)nSide);
	}

	public void HitUnit(NetworkViewID vId, int nLife)
	{
		networkView.RPC("HitUnitRPC", RPCMode.OthersBuffered, vId, nLife);
	}

	[RPC]
	void HitUnitRPC(NetworkViewID vId, int nLife)
	{
		NetworkView view = NetworkView.Find(vId);
		if (view == null)
			return;
		PackedSprite[] squares;
		if (!m_LifeSquares.TryGetValue(vId, out squares))
		{
			// As Units.InitLifeInfo(4) lays them: above the unit, 8 apart.
			PackedSprite unit = view.GetComponent<PackedSprite>();
			squares = new PackedSprite[4];
			for (int i = 0; i < squares.Length; ++i)
			{
				squares[i] = Object.Instantiate(BattleSingleton.Instance.AssetHolder.LifeSquare) as PackedSprite;
				Vector3 scale = squares[i].transform.localScale;
				squares[i].transform.parent = unit.transform;
				squares[i].transform.localScale = scale;
				squares[i].transform.localPosition = new Vector3((-(squares.Length - 1) / 2.0f + i) * 8, 24, -unit.height);
			}
			m_LifeSquares[vId] = squares;
		}
		// As Units.Hit shows them.
		for (int i = 0; i < squares.Length; ++i)
		{
			if (nLife <= 0)
				squares[i].gameObject.SetActiveRecursively(false);
			else
				squares[i].PlayAnim((i < nLife) ? 0 : 1);
		}
	}

	public void SetUnitTargeted(NetworkViewID vId, bool bTargeted)
	{
		networkView.RPC("SetUnitTargetedRPC", RPCMode.OthersBuffered, vId, bTargeted);
	}

	[RPC]
	void SetUnitTargetedRPC(NetworkViewID vId, bool bTargeted)
	{
		PackedSprite ps = GetSelection(vId);
		if (ps != null)
		{
			ps.SetColor(Color.red);
			ps.gameObject.SetActiveRecursively(bTargeted);
		}
	}

	public void SetUnitSelected(NetworkViewID vId, bool bSelected)
	{
		networkView.RPC("SetUnitSelectedRPC", RPCMode.OthersBuffered, vId, bSelected);
	}

	[RPC]
	void SetUnitSelectedRPC(NetworkViewID vId, bool bSelected)
	{
		PackedSprite ps = GetSelection(vId);
		if (ps != null)
			ps.gameObject.SetActiveRecursively(bSelected);
	}

	// The unit sprite's "Selection" child, as Units.InitPsSelection finds it.
	private PackedSprite GetSelection(NetworkViewID vId)
	{
		NetworkView view = NetworkView.Find(vId);
		if (view == null)
			return null;
		foreach (PackedSprite psp in view.gameObject.GetComponentsInChildren<PackedSprite>(true))
		{
			if (psp.name == "Selection")
				return psp;
		}
		return null;
	}

	public void ShowRegTarget(UNIT_TYPE uType, bool bShow, bool bIsTgtPos, Vector2 vPos)
	{
		networkView.RPC("ShowRegTargetRPC", RPCMode.OthersBuffered, (int)uType, bShow, bIsTgtPos, (Vector3)vPos);
	}

	[RPC]
	void ShowRegTargetRPC(int nType, bool bShow, bool bIsTgtPos, Vector3 vPos)
	{
		if (m_Battle.m_BattleClientListener != null)
			m_Battle.m_BattleClientListener.ShowRegTarget(nType, bShow, bIsTgtPos, vPos);
	}
}
