using UnityEngine;

/// <summary>
/// The chance roll of a fort or train attack: the attacker's flag, its chance of success and the
/// roll, which climbs to its value while the result plays.
/// </summary>
public class AttackPopup : MonoBehaviour {
	public PackedSprite m_SidePs;		// anim 0 North, 1 South
	public SpriteText m_ChanceText;
	public SpriteText m_ValueText;

	private float m_fChance;
	private float m_fValue;

	public void Init(ARMY_SIDE As, float fChance, float fValue)
	{
		m_fChance = fChance;
		m_fValue = fValue;
		ShowHide(true);
		m_SidePs.PlayAnim((int)As);
		m_ChanceText.Text = Mathf.RoundToInt(fChance * 100.0f) + "%";
		SetAnimTime(0.0f);
	}

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}

	// The attack succeeds when the roll is under the chance.
	public bool IsSuccess()
	{
		return m_fChance > m_fValue;
	}

	public void SetAnimTime(float fRatio)
	{
		m_ValueText.Text = Mathf.RoundToInt(m_fValue * fRatio * 100.0f) + "%";
	}
}
