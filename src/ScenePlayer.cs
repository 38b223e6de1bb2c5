using UnityEngine;

public class ScenePlayer : MonoBehaviour {
	public void SetMapSpec(MapSpec map)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void PlayScene(Sce_Type Sce, ARMY_SIDE As, int nMoney, int nStationCount)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool IsPlaying(ref bool bWasPlaying)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void StopScene()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ForceStopScene()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ClientPlaying()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void AddMoney(int nMoney)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public Vector2 GetMoneyPosition(int nMoneyId)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
