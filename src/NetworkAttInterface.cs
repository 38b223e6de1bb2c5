using UnityEngine;

/// <summary>
/// Relays events of the ATT_Engine mini-game to the other peer (the server sends, the client
/// applies; the runner's actions go from the side that plays it); offline it is not created.
/// Modelled on NetworkCapInterface.
/// </summary>
public class NetworkAttInterface : MonoBehaviour
{
	public ATT_Engine m_Att;

	private bool m_bClientInitialized = false;

	public void SendServeurImReady()
	{
		// Sent every frame until the server answers, so it is not buffered.
		networkView.RPC("SendServeurImReadyRPC", RPCMode.Server);
	}

	[RPC]
	void SendServeurImReadyRPC()
	{
		// The client builds its train first: what the server's start sends is for its enemies.
		networkView.RPC("SetNetInitializedRPC", RPCMode.Others);
		m_Att.InitAtt();
	}

	[RPC]
	void SetNetInitializedRPC()
	{
		// The client builds the same train; the server's messages then move its enemies and obstacles.
		if (m_bClientInitialized)
			return;
		m_bClientInitialized = true;
		m_Att.InitAtt();
	}

	public void SetPause(bool bPause)
	{
		networkView.RPC("SetPauseRPC", RPCMode.OthersBuffered, bPause);
	}

	[RPC]
	void SetPauseRPC(bool bPause)
	{
		m_Att.SetPause(bPause);
	}

	// A Vector2 goes as a Vector3, as NetworkCapInterface sends the shots.
	public void SetPlayerAction(int nAction, Vector2 v2ShootPos)
	{
		networkView.RPC("SetPlayerActionRPC", RPCMode.OthersBuffered, nAction, new Vector3(v2ShootPos.x, v2ShootPos.y, 0));
	}

	[RPC]
	void SetPlayerActionRPC(int nAction, Vector3 v3ShootPos)
	{
		m_Att.m_attackerCtrl.ShootAtPosition(v3ShootPos);
		m_Att.m_attackerCtrl.Action((ATT_PlayerActions.PLAYER_ACTION)nAction);
	}

	public void ChangeEnemyPosition(int nId, int nNumWagon, int nNumPlacement, bool bChangeWagon)
	{
		networkView.RPC("ChangeEnemyPositionRPC", RPCMode.OthersBuffered, nId, nNumWagon, nNumPlacement, bChangeWagon);
	}

	[RPC]
	void ChangeEnemyPositionRPC(int nId, int nNumWagon, int nNumPlacement, bool bChangeWagon)
	{
		ATT_Enemy enemy = m_Att.GetEnemyActions().Get(nId).m_enemy;
		if (bChangeWagon)
			enemy.ChangeWagon(nNumWagon, nNumPlacement, false);
		else
			enemy.SetInitialPosition(nNumPlacement);
	}

	public void EnemyDisappear(int nId)
	{
		networkView.RPC("EnemyDisappearRPC", RPCMode.OthersBuffered, nId);
	}

	[RPC]
	void EnemyDisappearRPC(int nId)
	{
		m_Att.GetEnemyActions().Get(nId).EnemyDisappear();
	}

	public void SentFixPosX(int nId, float fInitialPosX, float fDeltaSpeedX)
	{
		networkView.RPC("SentFixPosXRPC", RPCMode.OthersBuffered, nId, fInitialPosX, fDeltaSpeedX);
	}

	[RPC]
	void SentFixPosXRPC(int nId, float fInitialPosX, float fDeltaSpeedX)
	{
		m_Att.GetEnemyActions().Get(nId).SetFixPosX(fInitialPosX, fDeltaSpeedX);
	}

	public void SendTransformChange(int nId, float fPosX, float fPosY, float fScale)
	{
		networkView.RPC("SendTransformChangeRPC", RPCMode.OthersBuffered, nId, fPosX, fPosY, fScale);
	}

	[RPC]
	void SendTransformChangeRPC(int nId, float fPosX, float fPosY, float fScale)
	{
		m_Att.GetEnemyActions().Get(nId).SendTransformChange(fPosX, fPosY, fScale);
	}

	public void SetNetworkEnemyAction(int nId, int nAction)
	{
		networkView.RPC("SetNetworkEnemyActionRPC", RPCMode.OthersBuffered, nId, nAction);
	}

	[RPC]
	void SetNetworkEnemyActionRPC(int nId, int nAction)
	{
		m_Att.GetEnemyActions().Get(nId).Action((ATT_EnemyActions.ENEMY_ACTION)nAction, false);
	}

	public void LaunchObstacle(int nId, int nType, float fPosX)
	{
		networkView.RPC("LaunchObstacleRPC", RPCMode.OthersBuffered, nId, nType, fPosX);
	}

	[RPC]
	void LaunchObstacleRPC(int nId, int nType, float fPosX)
	{
		m_Att.m_ObstacleArray[nId].Launch((ATT_Obstacle.OBSTACLE_TYPE)nType, fPosX, true);
	}

	public void UpdateObstaclePos(int nId, Vector3 v3Pos)
	{
		networkView.RPC("UpdateObstaclePosRPC", RPCMode.OthersBuffered, nId, v3Pos);
	}

	[RPC]
	void UpdateObstaclePosRPC(int nId, Vector3 v3Pos)
	{
		m_Att.m_ObstacleArray[nId].transform.localPosition = v3Pos;
	}
}
