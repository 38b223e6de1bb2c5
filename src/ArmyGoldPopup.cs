using UnityEngine;

/// <summary>
/// Each side's gold, and its held bonus icons (hidden until bought): per side, Indian protection
/// then umbrella.
/// </summary>
public class ArmyGoldPopup : MonoBehaviour {
	public SpriteText[] m_GoldTextArray = new SpriteText[2];
	public PackedSprite[] m_BonusPsArray = new PackedSprite[4];

	public void SetInfos(int nSide, int nMoney)
	{
		m_GoldTextArray[nSide].Text = nMoney.ToString();
	}

	public void AddBonus(int nSide, ShopItemList Si)
	{
		GetBonusPs(nSide, Si).renderer.enabled = true;
	}

	public void UseBonus(int nSide, ShopItemList Si)
	{
		GetBonusPs(nSide, Si).renderer.enabled = false;
	}

	private PackedSprite GetBonusPs(int nSide, ShopItemList Si)
	{
		return m_BonusPsArray[nSide * 2 + (Si == ShopItemList.SI_Umbrella ? 1 : 0)];
	}
}
