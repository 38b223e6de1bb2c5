using UnityEngine;

public class NetworkMapInterface : MonoBehaviour {
	public MapSpec m_mapSpec;

	public void SendServeurImReady()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetMapClientListener(MapClientListener lst)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetParentCamera(NetworkViewID id)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetParentMap(NetworkViewID id)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetObjectActive(GameObject obj, bool bActive)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void PlayPsAnim(GameObject obj, int nAnimId)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetArmyPlayed(GameObject obj, bool bPlayed)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetTurnAnimation(ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void UpdateDate(int nDate, bool bIsInit)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void DisableMapEvent()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void InitMapEvent(ARMY_SIDE As, int nEventId, int nMapId, Vector2 vPos)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void PlayMapEvent(bool bLoop)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void StopMapEvent()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetCountrySide(int nId, ARMY_SIDE As, bool bShow)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void HideAllCountry()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetHLCountry(int[] CtryArray)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void ShowRailway(int nRailId, bool bShow, ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetArmyGoldInfos(int nSide, int nMoney)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetItemInfos(int nMask)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void AddBonusInfo(int nSide, ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void UseBonusInfo(int nSide, ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void AddScenePlayerMoney(int nMoney)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void PlayScene(Sce_Type Sce, ARMY_SIDE As, int nMoney, int nStationCount)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void StopScene()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetTransitionText(NetworkViewID id, string sTxt)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void ShowArmyInfo(bool bShow, MapSpec.PopupArmyInfoPos PosType, ArmyInfo info)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void ShowDefenderPopup(bool bFortAttack, ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetFortInfo(ARMY_SIDE As, bool bIsDebug)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetAttInfo(ARMY_SIDE As, bool bIsDebug)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetBattleMapId(int nBattleMapId)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void ShowAttackPopup(bool bShow, ARMY_SIDE As, float fChance, float fValue)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void UpdateAttackInfo(float fRatio)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetEndArmyInfo(int nId, ArmyInfo info)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetArmyInfoResultAnim(int nId, int nResult)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void UpdateArmyInfoAnim(int nId, float fRatio)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetEndParamters(bool bIsWin, ARMY_SIDE As, GameDifficulty Diff, int nMonths)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void EnableButtons(bool bEnable, bool bMenuEnable)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void AddBlinkButton(string sBtnName)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void RemoveBlinkButton(string sBtnName)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void OnSkipButtonPress()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void OpenMenu()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void ShowHideShop(bool bShow, ARMY_SIDE As)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void AskServerAboutMyMoney()
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void TellClientMoney(int nMoney, ARMY_SIDE As, int nStockMask)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void AskServerToBuy(ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SetItemBlinking(ShopItemList Si)
	{
		throw new System.NotImplementedException("issue Online");
	}

	public void SendPinchValues(Vector3 vScale, Vector3 vRegion)
	{
		throw new System.NotImplementedException("issue Online");
	}
}
