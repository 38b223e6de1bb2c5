using UnityEngine;

public delegate void ShopDoneDelegate(ShopItemList Si);

public class ShopPopup : MonoBehaviour {
	public void SetMapSpec(MapSpec map)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetShopDoneCbk(ShopDoneDelegate dlg)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void EnableShop(bool bEnable)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool IsOpen()
	{
		throw new System.NotImplementedException("issue Map");
	}

	public bool IsOnShopButton(Vector2 vPos)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void UpdateItemList(int nMoney, ARMY_SIDE As, int nStockMask)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ShowHide(bool bShow, bool bInstant, bool bFromButton, int nMoney, ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void ShowHide(bool bShow, bool bInstant, bool bFromButton, int nMoney, ARMY_SIDE As, int nStockMask)
	{
		throw new System.NotImplementedException("issue Map");
	}

	public void SetItemBlinking(ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Map");
	}
}
