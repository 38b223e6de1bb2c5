using UnityEngine;

public class AttackPopup : MonoBehaviour {
	public void Init(ARMY_SIDE As, float fChance, float fValue)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ShowHide(bool bShow)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool IsSuccess()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetAnimTime(float fRatio)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
