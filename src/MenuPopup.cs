using UnityEngine;

public class MenuPopup : MonoBehaviour {
	public void SetMapSpec(MapSpec map)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ShowHide(bool bShow)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetButtonAvailable(bool bIsMeTheOwner)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
