using UnityEngine;

/// <summary>
/// Relays events of the ATT_Engine mini-game to the other peer (the server sends, the client
/// applies); offline it is not created. Modelled on NetworkCapInterface.
/// </summary>
public class NetworkAttInterface : MonoBehaviour
{
	public ATT_Engine m_Att;

	public void SendServeurImReady()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void ChangeEnemyPosition(int nId, int nNumWagon, int nNumPlacement, bool bChangeWagon)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void EnemyDisappear(int nId)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SentFixPosX(int nId, float fInitialPosX, float fDeltaSpeedX)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SendTransformChange(int nId, float fPosX, float fPosY, float fScale)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetNetworkEnemyAction(int nId, int nAction)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void LaunchObstacle(int nId, int nType, float fPosX)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void UpdateObstaclePos(int nId, Vector3 v3Pos)
	{
		throw new System.NotImplementedException("issue Online");
	}
}
