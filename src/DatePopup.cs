using UnityEngine;

public class DatePopup : MonoBehaviour {
	public void SetTurn(ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetDate(int nDate)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetDateAnim()
	{
		throw new System.NotImplementedException("issue Map");
	}
}
