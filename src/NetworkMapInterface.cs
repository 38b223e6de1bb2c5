/*
 * Each public sender calls networkView.RPC with its receiver's method name as a string, so a
 * renamed [RPC] method fails only at run time. RPCMode.Server calls carry client requests. Most
 * other calls go to Others with Buffered, which makes Unity replay them in sending order to a peer
 * that joins later. Unbuffered calls reach only the peers present at that moment. Most receivers
 * look objects up again with NetworkView.Find or GameObject.Find and skip the work when nothing is
 * found.
 */
using UnityEngine;

/// <summary>
/// Relays the map between the two peers: the server runs the game and sends what the client must
/// show; the client sends its requests (ready, listener, skip, shop) to the server. Values that an
/// RPC can't carry go as ints, strings or view ids.
/// </summary>
public class NetworkMapInterface : MonoBehaviour {
	public MapSpec m_mapSpec;

	private bool m_bClientInitialized = false;

	#region INIT
	public void SendServeurImReady()
	{
		// Sent every frame until the server answers, so it is not buffered.
		networkView.RPC("SendServeurImReadyRPC", RPCMode.Server);
	}

	[RPC]
	void SendServeurImReadyRPC()
	{
		m_mapSpec.InitMapScene();
		networkView.RPC("SetNetInitializedRPC", RPCMode.Others);
	}

	[RPC]
	void SetNetInitializedRPC()
	{
		// The server answers every repeated ready message, so the client acts on the first answer
		// only and ignores the rest.
		if(m_bClientInitialized) { return; }
		m_bClientInitialized = true;
		m_mapSpec.SetNetInitialized();
	}

	public void SetMapClientListener(MapClientListener lst)
	{
		// A listener object can't be an RPC argument, so its view id is sent and looked up again
		// on the server.
		networkView.RPC("SetMapClientListenerRPC", RPCMode.Server, lst.networkView.viewID);
	}

	[RPC]
	void SetMapClientListenerRPC(NetworkViewID id)
	{
		NetworkView view = NetworkView.Find(id);
		// If the server can't find the id, the request is dropped and InitController is not
		// called.
		if(view != null) {
			m_mapSpec.SetClientListener(view.GetComponent<MapClientListener>());
			// The controllers were made before the listener came: the online one gets it now.
			m_mapSpec.InitController();
		}
	}
	#endregion

	#region OBJECTS
	public void SetParentCamera(NetworkViewID id)
	{
		// Sent by view id; a peer that can't find that view does nothing.
		networkView.RPC("SetParentCameraRPC", RPCMode.OthersBuffered, id);
	}

	[RPC]
	void SetParentCameraRPC(NetworkViewID id)
	{
		NetworkView view = NetworkView.Find(id);
		if(view != null) { m_mapSpec.SetParentCamera(view.gameObject); }
	}

	public void SetParentMap(NetworkViewID id)
	{
		networkView.RPC("SetParentMapRPC", RPCMode.OthersBuffered, id);
	}

	[RPC]
	void SetParentMapRPC(NetworkViewID id)
	{
		NetworkView view = NetworkView.Find(id);
		if(view != null) { m_mapSpec.SetParentMap(view.gameObject); }
	}

	public void SetObjectActive(GameObject obj, bool bActive)
	{
		// An object without a NetworkView can't be named across the network. Only this peer's
		// renderer changes, and the other peer keeps its old state.
		NetworkView view = obj.GetComponent<NetworkView>();
		if(view == null) {
			obj.renderer.enabled = bActive;
			return;
		}
		// Both peers, this one included.
		networkView.RPC("SetObjectActiveRPC", RPCMode.AllBuffered, view.viewID, bActive);
	}

	[RPC]
	void SetObjectActiveRPC(NetworkViewID id, bool bActive)
	{
		NetworkView view = NetworkView.Find(id);
		// Only the renderer is toggled: the object stays active and its scripts keep running.
		if(view != null) { view.renderer.enabled = bActive; }
	}

	public void PlayPsAnim(GameObject obj, int nAnimId)
	{
		// obj must carry a NetworkView, since there is no local fallback here. This peer's own
		// sprite is not touched because the call goes to Others only.
		networkView.RPC("PlayPsAnimRPC", RPCMode.OthersBuffered, obj.networkView.viewID, nAnimId);
	}

	[RPC]
	void PlayPsAnimRPC(NetworkViewID id, int nAnimId)
	{
		NetworkView view = NetworkView.Find(id);
		if(view != null) { view.GetComponent<PackedSprite>().PlayAnim(nAnimId); }
	}

	public void SetArmyPlayed(GameObject obj, bool bPlayed)
	{
		networkView.RPC("SetArmyPlayedRPC", RPCMode.OthersBuffered, obj.networkView.viewID, bPlayed);
	}

	[RPC]
	void SetArmyPlayedRPC(NetworkViewID id, bool bPlayed)
	{
		NetworkView view = NetworkView.Find(id);
		// The played marker is a child named "PlayedArmy". A missing view or a missing child is
		// ignored.
		Transform child = view != null ? view.transform.Find("PlayedArmy") : null;
		if(child != null) { child.gameObject.SetActiveRecursively(bPlayed); }
	}
	#endregion

	#region TURN
	public void SetTurnAnimation(ARMY_SIDE As)
	{
		networkView.RPC("SetTurnAnimationRPC", RPCMode.OthersBuffered, (int)As);
	}

	[RPC]
	void SetTurnAnimationRPC(int nSide)
	{
		m_mapSpec.SetTurn((ARMY_SIDE)nSide);
	}

	public void UpdateDate(int nDate, bool bIsInit)
	{
		networkView.RPC("UpdateDateRPC", RPCMode.OthersBuffered, nDate, bIsInit);
	}

	[RPC]
	void UpdateDateRPC(int nDate, bool bIsInit)
	{
		m_mapSpec.UpdateDate(nDate, bIsInit);
	}

	public void EnableButtons(bool bEnable, bool bMenuEnable)
	{
		networkView.RPC("EnableButtonsRPC", RPCMode.OthersBuffered, bEnable, bMenuEnable);
	}

	[RPC]
	void EnableButtonsRPC(bool bEnable, bool bMenuEnable)
	{
		// bEnable drives both the skip button and the shop; the menu button has its own flag.
		m_mapSpec.EnableSkipButton(bEnable);
		m_mapSpec.EnableMenuButton(bMenuEnable);
		m_mapSpec.GetShopPopup().EnableShop(bEnable);
	}

	public void AddBlinkButton(string sBtnName)
	{
		// Buttons are sent by GameObject name, and GameObject.Find returns just one match. The
		// name must therefore be unique in the client scene.
		networkView.RPC("AddBlinkButtonRPC", RPCMode.OthersBuffered, sBtnName);
	}

	[RPC]
	void AddBlinkButtonRPC(string sBtnName)
	{
		GameObject obj = GameObject.Find(sBtnName);
		if(obj != null) { m_mapSpec.AddBlinkButton(obj.GetComponent<UIButton>()); }
	}

	public void RemoveBlinkButton(string sBtnName)
	{
		networkView.RPC("RemoveBlinkButtonRPC", RPCMode.OthersBuffered, sBtnName);
	}

	[RPC]
	void RemoveBlinkButtonRPC(string sBtnName)
	{
		GameObject obj = GameObject.Find(sBtnName);
		if(obj != null) { m_mapSpec.RemoveBlinkButton(obj.GetComponent<UIButton>()); }
	}

	public void OnSkipButtonPress()
	{
		// Goes from client to server only; the server's MapSpec decides what the skip does.
		networkView.RPC("OnSkipButtonPressRPC", RPCMode.Server);
	}

	[RPC]
	void OnSkipButtonPressRPC()
	{
		m_mapSpec.OnClientSkipButtonPress();
	}

	public void OpenMenu()
	{
		// Not buffered, so a menu opened before the other peer arrives is not replayed to it.
		networkView.RPC("OpenMenuRPC", RPCMode.Others);
	}

	[RPC]
	void OpenMenuRPC()
	{
		m_mapSpec.OpenMenu(false);
	}

	// The menu's options, opened by one player, are the other's too.
	public void OpenOptions()
	{
		networkView.RPC("OpenOptionsRPC", RPCMode.Others);
	}

	[RPC]
	void OpenOptionsRPC()
	{
		// Only marks the context as coming from Options; no options screen is opened here.
		GameSingleton.Instance.gameContext.m_FromScene = SceneFrom.From_Options;
	}

	public void SendPinchValues(Vector3 vScale, Vector3 vRegion)
	{
		// Sends the map's zoom and pan; the receiver writes them straight onto BackGroundMap, with
		// no easing.
		networkView.RPC("SendPinchValuesRPC", RPCMode.OthersBuffered, vScale, vRegion);
	}

	[RPC]
	void SendPinchValuesRPC(Vector3 vScale, Vector3 vRegion)
	{
		m_mapSpec.BackGroundMap.transform.localScale = vScale;
		m_mapSpec.BackGroundMap.transform.localPosition = vRegion;
	}
	#endregion

	#region MAP EVENTS
	public void DisableMapEvent()
	{
		networkView.RPC("DisableMapEventRPC", RPCMode.OthersBuffered);
	}

	[RPC]
	void DisableMapEventRPC()
	{
		m_mapSpec.DisableMapEvent();
	}

	public void InitMapEvent(ARMY_SIDE As, int nEventId, int nMapId, Vector2 vPos)
	{
		// Vector2 is not an RPC argument type. The position is widened to a Vector3 with z = 0 and
		// narrowed back on arrival, dropping z.
		networkView.RPC("InitMapEventRPC", RPCMode.OthersBuffered, (int)As, nEventId, nMapId, (Vector3)vPos);
	}

	[RPC]
	void InitMapEventRPC(int nSide, int nEventId, int nMapId, Vector3 vPos)
	{
		m_mapSpec.InitMapEvent((ARMY_SIDE)nSide, nEventId, nMapId, (Vector2)vPos);
	}

	public void PlayMapEvent(bool bLoop)
	{
		networkView.RPC("PlayMapEventRPC", RPCMode.OthersBuffered, bLoop);
	}

	[RPC]
	void PlayMapEventRPC(bool bLoop)
	{
		m_mapSpec.PlayMapEvent(bLoop);
	}

	public void StopMapEvent()
	{
		networkView.RPC("StopMapEventRPC", RPCMode.OthersBuffered);
	}

	[RPC]
	void StopMapEventRPC()
	{
		m_mapSpec.StopMapEvent();
	}
	#endregion

	#region COUNTRIES
	public void SetCountrySide(int nId, ARMY_SIDE As, bool bShow)
	{
		networkView.RPC("SetCountrySideRPC", RPCMode.OthersBuffered, nId, (int)As, bShow);
	}

	[RPC]
	void SetCountrySideRPC(int nId, int nSide, bool bShow)
	{
		// Only the sight: the save and the end of the game are the server's.
		Country country = m_mapSpec.GetCountry(nId);
		// GetCountry's result is used unchecked, so nId must name a country on the client.
		country.m_Infos.m_ArmySide = (ARMY_SIDE)nSide;
		country.UpdateCountrySide();
		country.ShowHide(bShow);
	}

	public void HideAllCountry()
	{
		networkView.RPC("HideAllCountryRPC", RPCMode.OthersBuffered);
	}

	[RPC]
	void HideAllCountryRPC()
	{
		m_mapSpec.HideAllCountry();
	}

	public void SetHLCountry(int[] CtryArray)
	{
		// int[] is not an RPC type, so the ids go as one string; for example, {3, 7} becomes
		// "3;7".
		networkView.RPC("SetHLCountryRPC", RPCMode.OthersBuffered, string.Join(";", System.Array.ConvertAll(CtryArray, n => n.ToString())));
	}

	[RPC]
	void SetHLCountryRPC(string sList)
	{
		// For an empty array, RemoveEmptyEntries turns the sent "" into zero ids instead of a
		// failed int.Parse("").
		string[] sIds = sList.Split(new char[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);
		m_mapSpec.SetHLList(System.Array.ConvertAll(sIds, s => int.Parse(s)));
	}

	public void ShowRailway(int nRailId, bool bShow, ARMY_SIDE As)
	{
		networkView.RPC("ShowRailwayRPC", RPCMode.OthersBuffered, nRailId, bShow, (int)As);
	}

	[RPC]
	void ShowRailwayRPC(int nRailId, bool bShow, int nSide)
	{
		// nRailId indexes HighLightRailArray directly, so it must be in range on the client.
		PackedSprite rail = m_mapSpec.HighLightRailArray[nRailId];
		if(bShow) {
			// The colour is set only when showing. North uses MapSpec's rail colour; any other
			// side uses Country.COLORSOUTH.
			rail.SetColor((ARMY_SIDE)nSide == ARMY_SIDE.AS_North ? MapSpec.COLORNORTHRAIL : Country.COLORSOUTH);
		}
		rail.gameObject.SetActiveRecursively(bShow);
	}
	#endregion

	#region GOLD AND SHOP
	public void SetArmyGoldInfos(int nSide, int nMoney)
	{
		networkView.RPC("SetArmyGoldInfosRPC", RPCMode.OthersBuffered, nSide, nMoney);
	}

	[RPC]
	void SetArmyGoldInfosRPC(int nSide, int nMoney)
	{
		m_mapSpec.GetGoldPopup().SetInfos(nSide, nMoney);
	}

	public void SetItemInfos(int nMask)
	{
		networkView.RPC("SetItemInfosRPC", RPCMode.OthersBuffered, nMask);
	}

	[RPC]
	void SetItemInfosRPC(int nMask)
	{
		m_mapSpec.UpdateItemInfo(nMask);
	}

	public void AddBonusInfo(int nSide, ShopItemList Si)
	{
		networkView.RPC("AddBonusInfoRPC", RPCMode.OthersBuffered, nSide, (int)Si);
	}

	[RPC]
	void AddBonusInfoRPC(int nSide, int nItem)
	{
		m_mapSpec.AddBonusInfo(nSide, (ShopItemList)nItem);
	}

	public void UseBonusInfo(int nSide, ShopItemList Si)
	{
		networkView.RPC("UseBonusInfoRPC", RPCMode.OthersBuffered, nSide, (int)Si);
	}

	[RPC]
	void UseBonusInfoRPC(int nSide, int nItem)
	{
		m_mapSpec.UseBonusInfo(nSide, (ShopItemList)nItem);
	}

	public void ShowHideShop(bool bShow, ARMY_SIDE As)
	{
		// The sender's own money count for As goes along with the request.
		networkView.RPC("ShowHideShopRPC", RPCMode.Others, bShow, (int)As, GameSingleton.Instance.GetArmyMoney(As));
	}

	[RPC]
	void ShowHideShopRPC(bool bShow, int nSide, int nMoney)
	{
		// The server's money is the real one.
		GameSingleton Game = GameSingleton.Instance;
		// On the server, the received amount is replaced by its own count for that side; a client
		// keeps the value it was sent.
		if(Game.m_UDPServer.IsServer()) { nMoney = Game.GetArmyMoney((ARMY_SIDE)nSide); }
		m_mapSpec.GetShopPopup().ShowHide(bShow, false, true, nMoney, (ARMY_SIDE)nSide);
	}

	public void AskServerAboutMyMoney()
	{
		networkView.RPC("AskServerAboutMyMoneyRPC", RPCMode.Server);
	}

	[RPC]
	void AskServerAboutMyMoneyRPC()
	{
		// Runs on the server for a client's request; what is sent back is up to MapSpec.
		m_mapSpec.AskServerAboutMyMoney();
	}

	public void TellClientMoney(int nMoney, ARMY_SIDE As, int nStockMask)
	{
		// Sent to Others without buffering, so only a peer present now receives this shop state.
		networkView.RPC("TellClientMoneyRPC", RPCMode.Others, nMoney, (int)As, nStockMask);
	}

	[RPC]
	void TellClientMoneyRPC(int nMoney, int nSide, int nStockMask)
	{
		m_mapSpec.ShowHideClientShop(nMoney, (ARMY_SIDE)nSide, nStockMask);
	}

	public void AskServerToBuy(ShopItemList Si)
	{
		networkView.RPC("AskServerToBuyRPC", RPCMode.Server, (int)Si);
	}

	[RPC]
	void AskServerToBuyRPC(int nItem)
	{
		ShopItemList Si = (ShopItemList)nItem;
		// The price comes from the server's config, indexed by the item's int, so the enum's order
		// must match MapBonusInfoArray. Shop and gold are refreshed only when BuyItem returns
		// true.
		if(m_mapSpec.BuyItem(Si, GameSingleton.Instance.gameConfig.MapBonusInfoArray[nItem].nPrice)) {
			m_mapSpec.UpdateShopping(Si);
			m_mapSpec.UpdateGoldInfo();
		}
	}

	public void SetItemBlinking(ShopItemList Si)
	{
		networkView.RPC("SetItemBlinkingRPC", RPCMode.Others, (int)Si);
	}

	[RPC]
	void SetItemBlinkingRPC(int nItem)
	{
		m_mapSpec.GetShopPopup().SetItemBlinking((ShopItemList)nItem);
	}

	public void AddScenePlayerMoney(int nMoney)
	{
		networkView.RPC("AddScenePlayerMoneyRPC", RPCMode.OthersBuffered, nMoney);
	}

	[RPC]
	void AddScenePlayerMoneyRPC(int nMoney)
	{
		// The money is added, not set, so the client's total is the sum of every call it receives.
		m_mapSpec.m_ScenePlayer.AddMoney(nMoney);
	}

	public void PlayScene(Sce_Type Sce, ARMY_SIDE As, int nMoney, int nStationCount)
	{
		networkView.RPC("PlaySceneRPC", RPCMode.OthersBuffered, (int)Sce, (int)As, nMoney, nStationCount);
	}

	[RPC]
	void PlaySceneRPC(int nSce, int nSide, int nMoney, int nStationCount)
	{
		m_mapSpec.m_ScenePlayer.PlayScene((Sce_Type)nSce, (ARMY_SIDE)nSide, nMoney, nStationCount);
	}

	public void StopScene()
	{
		networkView.RPC("StopSceneRPC", RPCMode.OthersBuffered);
	}

	[RPC]
	void StopSceneRPC()
	{
		m_mapSpec.StopScene();
	}
	#endregion

	#region POPUPS
	public void SetTransitionText(NetworkViewID id, string sTxt)
	{
		networkView.RPC("SetTransitionTextRPC", RPCMode.OthersBuffered, id, sTxt);
	}

	[RPC]
	void SetTransitionTextRPC(NetworkViewID id, string sTxt)
	{
		m_mapSpec.SetTransitionText(id, sTxt);
	}

	public void ShowArmyInfo(bool bShow, MapSpec.PopupArmyInfoPos PosType, ArmyInfo info)
	{
		// The ArmyInfo goes through EncodeArmy, so a null info arrives as null.
		networkView.RPC("ShowArmyInfoRPC", RPCMode.OthersBuffered, bShow, (int)PosType, EncodeArmy(info));
	}

	[RPC]
	void ShowArmyInfoRPC(bool bShow, int nPosType, string sInfo)
	{
		m_mapSpec.ShowArmyInfo(bShow, (MapSpec.PopupArmyInfoPos)nPosType, DecodeArmy(sInfo));
	}

	public void ShowDefenderPopup(bool bFortAttack, ARMY_SIDE As)
	{
		networkView.RPC("ShowDefenderPopupRPC", RPCMode.OthersBuffered, bFortAttack, (int)As);
	}

	[RPC]
	void ShowDefenderPopupRPC(bool bFortAttack, int nSide)
	{
		m_mapSpec.ShowDefenderPopup(bFortAttack, (ARMY_SIDE)nSide);
	}

	public void ShowAttackPopup(bool bShow, ARMY_SIDE As, float fChance, float fValue)
	{
		// When bShow is false, the receiver ignores side, chance and value and just hides the
		// popup.
		networkView.RPC("ShowAttackPopupRPC", RPCMode.OthersBuffered, bShow, (int)As, fChance, fValue);
	}

	[RPC]
	void ShowAttackPopupRPC(bool bShow, int nSide, float fChance, float fValue)
	{
		if(bShow) {
			m_mapSpec.LaunchAttackPopup((ARMY_SIDE)nSide, fChance, fValue);
		}
		else {
			m_mapSpec.GetAttackPopup().ShowHide(false);
		}
	}

	public void UpdateAttackInfo(float fRatio)
	{
		// Each update is buffered, so a late peer gets every step replayed in order, and the last
		// one wins.
		networkView.RPC("UpdateAttackInfoRPC", RPCMode.OthersBuffered, fRatio);
	}

	[RPC]
	void UpdateAttackInfoRPC(float fRatio)
	{
		m_mapSpec.GetAttackPopup().SetAnimTime(fRatio);
	}

	public void SetEndArmyInfo(int nId, ArmyInfo info)
	{
		networkView.RPC("SetEndArmyInfoRPC", RPCMode.OthersBuffered, nId, EncodeArmy(info));
	}

	[RPC]
	void SetEndArmyInfoRPC(int nId, string sInfo)
	{
		m_mapSpec.SetEndArmyInfo(nId, DecodeArmy(sInfo));
	}

	public void SetArmyInfoResultAnim(int nId, int nResult)
	{
		networkView.RPC("SetArmyInfoResultAnimRPC", RPCMode.OthersBuffered, nId, nResult);
	}

	[RPC]
	void SetArmyInfoResultAnimRPC(int nId, int nResult)
	{
		// nResult is cast to ArmyInfoPopup.BattleResult, the popup's own enum, not the map's
		// BattleResult.
		m_mapSpec.SetArmyInfoResultAnim(nId, (ArmyInfoPopup.BattleResult)nResult);
	}

	public void UpdateArmyInfoAnim(int nId, float fRatio)
	{
		networkView.RPC("UpdateArmyInfoAnimRPC", RPCMode.OthersBuffered, nId, fRatio);
	}

	[RPC]
	void UpdateArmyInfoAnimRPC(int nId, float fRatio)
	{
		m_mapSpec.UpdateArmyInfoAnim(nId, fRatio);
	}

	// An army as "side;map;played;art;cav;inf", or empty for none.
	private static string EncodeArmy(ArmyInfo info)
	{
		if(info == null) { return string.Empty; }
		// For example, side 1, map 12, already played, 3 art, 0 cav and 5 inf give
		// "1;12;true;3;0;5".
		return (int)info.nSide + ";" + info.nMapId + ";" + (info.bAlreadyPlay ? "true" : "false") + ";" + info.nArt + ";" + info.nCav + ";" + info.nInf;
	}

	private static ArmyInfo DecodeArmy(string sInfo)
	{
		// An empty string means no army, mirroring EncodeArmy's null. Any other string must hold
		// all six fields in encoding order.
		if(sInfo == string.Empty) { return null; }
		string[] sSplits = sInfo.Split(';');
		ArmyInfo info = new ArmyInfo();
		info.nSide = (ARMY_SIDE)int.Parse(sSplits[0]);
		info.nMapId = int.Parse(sSplits[1]);
		info.bAlreadyPlay = Tools.ReadBool(sSplits[2]);
		info.nArt = int.Parse(sSplits[3]);
		info.nCav = int.Parse(sSplits[4]);
		info.nInf = int.Parse(sSplits[5]);
		return info;
	}
	#endregion

	#region NEXT SCENES
	public void SetFortInfo(ARMY_SIDE As, bool bIsDebug)
	{
		// The fort's map id goes too: the client's defender popup names the fort.
		networkView.RPC("SetFortInfoRPC", RPCMode.OthersBuffered, (int)As, bIsDebug, GameSingleton.Instance.gameContext.m_FortInfo.nMapId);
	}

	[RPC]
	void SetFortInfoRPC(int nSide, bool bIsDebug, int nMapId)
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_FortInfo.AttackerSide = (ARMY_SIDE)nSide;
		gameContext.m_FortInfo.nMapId = nMapId;
		gameContext.m_bIsDebugLaunch = bIsDebug;
	}

	public void SetAttInfo(ARMY_SIDE As, bool bIsDebug)
	{
		// Fills m_TrainInfo's attacker side, not the battle info.
		networkView.RPC("SetAttInfoRPC", RPCMode.OthersBuffered, (int)As, bIsDebug);
	}

	[RPC]
	void SetAttInfoRPC(int nSide, bool bIsDebug)
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_TrainInfo.AttackerSide = (ARMY_SIDE)nSide;
		gameContext.m_bIsDebugLaunch = bIsDebug;
	}

	public void SetBattleMapId(int nBattleMapId)
	{
		networkView.RPC("SetBattleMapIdRPC", RPCMode.OthersBuffered, nBattleMapId);
	}

	[RPC]
	void SetBattleMapIdRPC(int nBattleMapId)
	{
		// Sets only BattleMapId; the rest of the battle context is not sent here.
		GameSingleton.Instance.gameContext.BattleMapId = nBattleMapId;
	}

	public void SetEndParamters(bool bIsWin, ARMY_SIDE As, GameDifficulty Diff, int nMonths)
	{
		// The client's m_EndInfo gets these four values; nRailStationcount is left as it was.
		networkView.RPC("SetEndParamtersRPC", RPCMode.OthersBuffered, bIsWin, (int)As, (int)Diff, nMonths);
	}

	[RPC]
	void SetEndParamtersRPC(bool bIsWin, int nSide, int nDiff, int nMonths)
	{
		GameContext.EndInfo endInfo = GameSingleton.Instance.gameContext.m_EndInfo;
		endInfo.bIsWin = bIsWin;
		endInfo.ArmySide = (ARMY_SIDE)nSide;
		endInfo.Diff = (GameDifficulty)nDiff;
		endInfo.nMonths = nMonths;
	}
	#endregion
}
