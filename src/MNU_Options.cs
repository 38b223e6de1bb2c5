using UnityEngine;

public class MNU_Options : MonoBehaviour
{
	public void InitNetInfos()
	{
		throw new System.NotImplementedException("issue 4");
	}

	public void SendBackPress(bool bLocal)
	{
		throw new System.NotImplementedException("issue 4");
	}

	public void UpdateShowHelp(bool bShowHelp)
	{
		throw new System.NotImplementedException("issue 4");
	}

	public void ShowMultiInfo(bool bIsMe)
	{
		throw new System.NotImplementedException("issue 4");
	}
}
