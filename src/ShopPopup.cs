using UnityEngine;

public delegate void ShopDoneDelegate(ShopItemList Si);

/// <summary>
/// The map's shop: the shop button opens and closes the item list. An item (one per
/// ShopItemList, priced by GameConfig.MapBonusInfoArray) can be bought when it is in stock and the
/// side has its price; its info button shows its help. The BoxCollider is the shop's area.
/// </summary>
public class ShopPopup : MonoBehaviour {
	public UIActionBtn m_ShopButton;
	public GameObject m_ItemPanel;
	public UIActionBtn[] m_ItemBtnArray = new UIActionBtn[(int)ShopItemList.SI_Count];
	public UIActionBtn[] m_InfoBtnArray = new UIActionBtn[(int)ShopItemList.SI_Count];
	public SpriteText[] m_PriceTextArray = new SpriteText[(int)ShopItemList.SI_Count];

	private MapSpec m_MapSpec;
	private ShopDoneDelegate m_ShopDoneDlg;
	private bool m_bIsOpen = false;
	private int m_nMoney = 0;

	void Awake()
	{
		for (int i = 0; i < (int)ShopItemList.SI_Count; i++)
		{
			m_ItemBtnArray[i].data = i;
			m_ItemBtnArray[i].SetValueChangedDelegate(OnItemButton);
			m_InfoBtnArray[i].data = i;
			m_InfoBtnArray[i].SetValueChangedDelegate(OnInfoButton);
		}
		m_ItemPanel.SetActiveRecursively(false);
	}

	public void SetMapSpec(MapSpec map)
	{
		m_MapSpec = map;
	}

	public void SetShopDoneCbk(ShopDoneDelegate dlg)
	{
		m_ShopDoneDlg = dlg;
	}

	public void EnableShop(bool bEnable)
	{
		m_ShopButton.controlIsEnabled = bEnable;
	}

	public bool IsOpen()
	{
		return m_bIsOpen;
	}

	public bool IsOnShopButton(Vector2 vPos)
	{
		Vector3 vBtn = transform.localPosition + m_ShopButton.transform.localPosition;
		return new Rect(vBtn.x - m_ShopButton.width / 2, vBtn.y - m_ShopButton.height / 2, m_ShopButton.width, m_ShopButton.height).Contains(vPos);
	}

	/// <summary>
	/// Enables the items As can buy with nMoney. nStockMask has bit i for item i in stock; -1
	/// reads the stock here: a free country for a new unit, below the maximum for a bonus.
	/// </summary>
	public void UpdateItemList(int nMoney, ARMY_SIDE As, int nStockMask)
	{
		GameSingleton Game = GameSingleton.Instance;
		m_nMoney = nMoney;
		for (int i = 0; i < (int)ShopItemList.SI_Count; i++)
		{
			int nPrice = Game.gameConfig.MapBonusInfoArray[i].nPrice;
			bool bInStock = (nStockMask != -1) ? (nStockMask & (1 << i)) != 0
				: (i == (int)ShopItemList.SI_NewUnit ? Game.IsFreeCountry(As) : Game.IsBonusAvailable(As, (ShopItemList)i));
			m_PriceTextArray[i].Text = nPrice.ToString();
			m_ItemBtnArray[i].controlIsEnabled = bInStock && nMoney >= nPrice;
		}
	}

	public void ShowHide(bool bShow, bool bInstant, bool bFromButton, int nMoney, ARMY_SIDE As)
	{
		ShowHide(bShow, bInstant, bFromButton, nMoney, As, -1);
	}

	/// <summary>
	/// Opens or closes the list; nMoney -1 keeps the gold last shown.
	/// </summary>
	public void ShowHide(bool bShow, bool bInstant, bool bFromButton, int nMoney, ARMY_SIDE As, int nStockMask)
	{
		m_bIsOpen = bShow;
		m_ItemPanel.SetActiveRecursively(bShow);
		UpdateItemList(nMoney == -1 ? m_nMoney : nMoney, As, nStockMask);
	}

	public void SetItemBlinking(ShopItemList Si)
	{
		m_ItemBtnArray[(int)Si].SetControlState(UIButton.CONTROL_STATE.ACTIVE);
	}

	/// <summary>
	/// Buys the item if its button is enabled: the map spends the price, then the shop's callback
	/// runs. False when it was not bought.
	/// </summary>
	public bool BuyItem(ShopItemList Si)
	{
		if (!m_ItemBtnArray[(int)Si].controlIsEnabled || !m_MapSpec.BuyItem(Si, GameSingleton.Instance.gameConfig.MapBonusInfoArray[(int)Si].nPrice))
		{
			return false;
		}
		if (m_ShopDoneDlg != null)
		{
			m_ShopDoneDlg(Si);
		}
		return true;
	}

	void OnShopButton()
	{
		m_MapSpec.ManageShopButtonPress(!m_bIsOpen);
	}

	void OnItemButton(IUIObject obj)
	{
		BuyItem((ShopItemList)(int)obj.Data);
	}

	void OnInfoButton(IUIObject obj)
	{
		m_MapSpec.ShowItemHelp((ShopItemList)(int)obj.Data);
	}
}
