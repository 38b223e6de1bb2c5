using UnityEngine;

public class ArmyGoldPopup : MonoBehaviour {
	public void SetInfos(int nSide, int nMoney)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void AddBonus(int nSide, ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void UseBonus(int nSide, ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
