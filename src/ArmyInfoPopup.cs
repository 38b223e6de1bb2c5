using UnityEngine;

public class ArmyInfoPopup : MonoBehaviour {
	public enum BattleResult {
		Win,
		Defeat,
		Retreat
	};

	public void ShowHide(bool bShow)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void Destroy()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetInfo(ArmyInfo info, Country country, int nDifficulty)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ShowDefender(bool bFortAttack, string sCountryName, int nDifficulty)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetEndInfo(ArmyInfo info)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void UpdateInfos(float fRatio)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetBattleResultAnim(BattleResult BResult)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
