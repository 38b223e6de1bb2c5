using System.Globalization;
using UnityEngine;

/// <summary>
/// The date (nDate counts months, 1 for January 1861) and the side to play.
/// </summary>
public class DatePopup : MonoBehaviour {
	public SpriteText m_DateText;
	public PackedSprite m_TurnPs;
	public PackedSprite m_DatePs;

	public void SetTurn(ARMY_SIDE As)
	{
		m_TurnPs.PlayAnim(As.ToString());
	}

	public void SetDate(int nDate)
	{
		int nMonth = (nDate - 1) % 12 + 1;
		int nYear = 1861 + (nDate - 1) / 12;
		m_DateText.Text = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(nMonth) + " " + nYear;
	}

	public void SetDateAnim()
	{
		m_DatePs.PlayAnim(0);
	}
}
