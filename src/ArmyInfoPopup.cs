using UnityEngine;

/// <summary>
/// An army's card: its country, its units and its general (side * 3 + difficulty).
/// </summary>
public class ArmyInfoPopup : MonoBehaviour {
	public SpriteText m_NameText;
	public SpriteText m_ArtText;
	public SpriteText m_CavText;
	public SpriteText m_InfText;
	public PackedSprite m_GeneralPs;

	public enum BattleResult {
		Win,
		Defeat,
		Retreat
	};

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}

	public void Destroy()
	{
		Object.Destroy(gameObject);
	}

	public void SetInfo(ArmyInfo info, Country country, int nDifficulty)
	{
		m_NameText.Text = country.m_Infos.m_sName;
		m_ArtText.Text = info.nArt.ToString();
		m_CavText.Text = info.nCav.ToString();
		m_InfText.Text = info.nInf.ToString();
		m_GeneralPs.PlayAnim(nDifficulty);
	}

	public void ShowDefender(bool bFortAttack, string sCountryName, int nDifficulty)
	{
		throw new System.NotImplementedException("issue Conflicts");
	}

	public void SetEndInfo(ArmyInfo info)
	{
		throw new System.NotImplementedException("issue Conflicts");
	}

	public void UpdateInfos(float fRatio)
	{
		throw new System.NotImplementedException("issue Conflicts");
	}

	public void SetBattleResultAnim(BattleResult BResult)
	{
		throw new System.NotImplementedException("issue Conflicts");
	}
}
