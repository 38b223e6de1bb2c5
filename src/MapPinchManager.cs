using UnityEngine;

public class MapPinchManager
{
	public MapPinchManager(GameObject map, int nSideCount)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetPinchInfo(int nSide)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool IsPinchAnimationRunning()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void UpdatePinchAnimation()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void UpdatePinchWithAddValue(Vector2 vMove, float fZoom, int nSide)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void GetPinchValue(ref Vector3 vScale, ref Vector3 vPosition)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public Vector2 GetMapInputPos(Vector2 vInput)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
