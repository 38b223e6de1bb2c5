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
	public PackedSprite m_ResultPs;		// a fight's result stamp, anim by BattleResult

	private ArmyInfo m_StartInfo;
	private ArmyInfo m_EndInfo;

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
		m_StartInfo = info;
		m_ResultPs.gameObject.active = false;
	}

	// A fort's garrison or a train's guard: the general and the fort's country, no army counts.
	public void ShowDefender(bool bFortAttack, string sCountryName, int nDifficulty)
	{
		ShowHide(true);
		m_ResultPs.gameObject.active = false;
		m_NameText.Text = sCountryName;
		m_ArtText.Text = m_CavText.Text = m_InfText.Text = string.Empty;
		m_GeneralPs.PlayAnim(nDifficulty);
	}

	// The army after the fight, which UpdateInfos moves the shown counts to.
	public void SetEndInfo(ArmyInfo info)
	{
		m_EndInfo = info;
	}

	public void UpdateInfos(float fRatio)
	{
		m_ArtText.Text = Mathf.RoundToInt(Mathf.Lerp(m_StartInfo.nArt, m_EndInfo.nArt, fRatio)).ToString();
		m_CavText.Text = Mathf.RoundToInt(Mathf.Lerp(m_StartInfo.nCav, m_EndInfo.nCav, fRatio)).ToString();
		m_InfText.Text = Mathf.RoundToInt(Mathf.Lerp(m_StartInfo.nInf, m_EndInfo.nInf, fRatio)).ToString();
	}

	public void SetBattleResultAnim(BattleResult BResult)
	{
		m_ResultPs.gameObject.active = true;
		m_ResultPs.PlayAnim((int)BResult);
	}
}
