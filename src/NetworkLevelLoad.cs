/*
 * Handles networked scene changes and connection events, and mirrors popup, sound, sprite and
 * achievement actions between peers over Unity's legacy NetworkView RPCs. StartLevel and
 * StartMultiGame first clear buffered RPCs in groups 0 and 1, then send LoadLevel to every peer
 * with the next level prefix. LoadLevel holds incoming messages while the scene loads, then
 * broadcasts OnNetworkLoadedLevel. Popup senders push display state to the other peers, while
 * button presses go only to the server, which counts them through GameSingleton. Unity's
 * disconnect and connection-failure callbacks reset GameSingleton flags and show an info popup
 * whose callback either returns to the title scene or retries the join.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class NetworkLevelLoad : MonoBehaviour
{
    /// <summary>
    /// Prefix of the most recent LoadLevel. Each start sends this value plus one, so successive
    /// loads use 1, 2, 3 and so on, and every peer stores the value when the RPC runs.
    /// </summary>
    private int lastLevelPrefix = 0;
    //SAVE DATA
    private string m_sPlayerInfos;

    void Awake()
    {
        //default group for everything that doesn't need to be loaded via the NetworkLevelLoad script:
        networkView.group = 1;
        m_sPlayerInfos = "";
    }

    //******************************
    //MULTI PLAYER HUB/CLIENT FUNCS

    public void StartLevel(string sLevelName)
    {
        // Clearing both groups before sending drops buffered RPCs from the previous scene. That
        // includes the previous LoadLevel, which sits in group 1 with this view, so a peer joining
        // later replays only the newest load.
        Network.RemoveRPCsInGroup(0);
        Network.RemoveRPCsInGroup(1);

        networkView.RPC("LoadLevel", RPCMode.AllBuffered, sLevelName, lastLevelPrefix + 1);
    }

    public void StartMultiGame()
    {
        Network.RemoveRPCsInGroup(0);
        Network.RemoveRPCsInGroup(1);

        // Same sequence as StartLevel, with the scene fixed to Map.
        networkView.RPC("LoadLevel", RPCMode.AllBuffered, "Map", lastLevelPrefix + 1);
    }

    //Load a new level, grabs the level prefix so the network instantiate calls work with the correct levelprefix.
    [RPC]
    IEnumerator LoadLevel(string level, int levelPrefix)
    {
        Debug.Log("Loading level " + level + " with prefix " + levelPrefix);
        // Stored on every peer, since the RPC is AllBuffered, so the next start from any peer
        // continues the same count.
        lastLevelPrefix = levelPrefix;

        //There is no proper for a game to know that all players are done loading the new level
        //This will make sure that no RPCs arrive while loading a new level.
        Network.SetSendingEnabled(0, false);
        // SetSendingEnabled above covers group 0 only. Stopping the message queue holds every
        // incoming message until it is restarted after the wait below.
        Network.isMessageQueueRunning = false;

        //Allows the game to instantiate networked objects with the correct level prefix.
        Network.SetLevelPrefix(levelPrefix);

        //Load the new scene
        GameSingleton.Instance.LoadScene(level);

        //Wait to make sure everything is loaded correctly
        yield return null;
        yield return null;
        yield return new WaitForSeconds(0.2f);

        //allow communication again and allow game to run OnNetworkLoadedLevel scripts
        Network.isMessageQueueRunning = true;

        //Allow receiving data again
        Network.SetSendingEnabled(0, true);

        //Send OnNetworkLoadedLevel to all scripts that are loaded in this scene, netword or not.
        foreach (Transform go in (Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
            go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
    }

    //******************************
    // NETWORK CONNECT EVENTS

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        GameSingleton _GS = GameSingleton.Instance;

        // Network.isServer picks the branch: the host clears its save with
        // CleanSaveWithDisconnect, while a client only logs whether the link was lost or closed
        // normally.
        if (Network.isServer)
        {
            _GS.CleanSaveWithDisconnect();

            Debug.Log("Local server connection disconnected");
        }
        else
        {
            if (info == NetworkDisconnection.LostConnection)
            {
                Debug.Log("Lost connection to the server");
            }
            else
            {
                Debug.Log("Successfully diconnected from the server"+info);
            }
        }

        // Both roles then leave client mode and mark the game dirty; OnBackToMainMenu clears the
        // dirty flag again when the popup calls it back.
        _GS.m_bClientGame = false;
        _GS.m_bDirtyGame = true;
                
        _GS.CleanOnlineDisconnect();

        Debug.Log("## OnDisconnectedFromServer : " + _GS.m_bIsOnlineGame);

        // The popup's callback is OnBackToMainMenu, which hides the popup and loads the Title
        // scene.
        _GS.ShowInfoText(true, OnBackToMainMenu, "Multi_ConnectLoose", true);
    }

    void OnBackToMainMenu()
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.m_bDirtyGame = false;

        _GS.ShowInfoText(false, null, "", false);
        // Loaded locally with Application.LoadLevel rather than through the LoadLevel RPC, so no
        // level prefix is changed.
        Application.LoadLevel("Title");
    }

    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log("Clean up after player " + player);
        // Runs on the server when a client leaves. Removing that player's buffered RPCs keeps them
        // from replaying to a later client before the UDP server is disconnected.
        Network.RemoveRPCs(player);

        GameSingleton _GS = GameSingleton.Instance;
        _GS.m_UDPServer.Disconnect();

        _GS.ShowInfoText(true, OnBackToMainMenu, "Multi_ConnectLoose", true);
    }

    void OnServerInitialized()
    {
        Debug.Log("Server initialized and ready");
    }

    public void ShowInfoText(bool bIsShow, string sTxtId, bool bIsTxtId)
    {
        // These popup senders do not check m_bIsOnlineGame, unlike the sound and animation senders
        // further down. Receivers show the popup with a null callback.
        networkView.RPC("ShowInfoTextRPC", RPCMode.OthersBuffered, bIsShow, sTxtId, bIsTxtId);
    }

    [RPC]
    public void ShowInfoTextRPC(bool bIsShow, string sTxtId, bool bIsTxtId)
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.ShowInfoText(bIsShow, null, sTxtId, bIsTxtId);
    }

    public void SetInfoTextAlignement(int nAlign)
    {
        // The alignment enum travels as an int and is cast back to SpriteText.Alignment_Type by
        // the receiver.
        networkView.RPC("SetInfoTextAlignementRPC", RPCMode.OthersBuffered, nAlign );
    }

    [RPC]
    public void SetInfoTextAlignementRPC(int nAlign)
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.infoPopup.SetTextAlignement((SpriteText.Alignment_Type)nAlign);
    }

    public void ChangeInfoPopupBtnText(string sTxtId)
    {
        networkView.RPC("ChangeInfoPopupBtnTextRPC", RPCMode.OthersBuffered, sTxtId);
    }

    [RPC]
    public void ChangeInfoPopupBtnTextRPC(string sTxtId)
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.infoPopup.ChangeBtnText(sTxtId);
    }

    public void ShowInfoText(bool bIsShow, string sTxtId, bool bIsTxtId, bool bOnlyOwner, bool bServerOwner)
    {
        networkView.RPC("ShowInfoText2RPC", RPCMode.OthersBuffered, bIsShow, sTxtId, bIsTxtId, bOnlyOwner, bServerOwner);
    }
    [RPC]
    public void ShowInfoText2RPC(bool bIsShow, string sTxtId, bool bIsTxtId, bool bOnlyOwner, bool bServerOwner)
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.ShowInfoText(bIsShow, null, sTxtId, bIsTxtId, bOnlyOwner, bServerOwner);
    }

    public void ShowYesNoPopup(bool bIsShow, string sTxt, bool bIsTxtId)
    {
        networkView.RPC("ShowYesNoPopupRPC", RPCMode.OthersBuffered, bIsShow, sTxt, bIsTxtId );
    }

    [RPC]
    public void ShowYesNoPopupRPC(bool bIsShow, string sTxt, bool bIsTxtId)
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.ShowYesNoPopup(bIsShow, sTxt, null, null, bIsTxtId);
    }

    public void ShowYesNoPopup(bool bIsShow, string sTxt, bool bOnlyOwner, bool bServerOwner, bool bIsTxtId)
    {
        // This argument order must match ShowYesNoPopup2RPC's parameters. The receiver then
        // reorders them for GameSingleton.ShowYesNoPopup, moving bIsTxtId ahead of the two owner
        // flags.
        networkView.RPC("ShowYesNoPopup2RPC", RPCMode.OthersBuffered, bIsShow, sTxt, bOnlyOwner, bServerOwner, bIsTxtId);
    }

    [RPC]
    public void ShowYesNoPopup2RPC(bool bIsShow, string sTxt, bool bOnlyOwner, bool bServerOwner, bool bIsTxtId)
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.ShowYesNoPopup(bIsShow, sTxt, null, null, bIsTxtId, bOnlyOwner, bServerOwner);
    }

    public void AddOnePopupPress(bool bConfirm)
    {
        // RPCMode.Server delivers only to the host and is not buffered, so each press reaches the
        // server's counter once and is never replayed to later peers.
        networkView.RPC("AddOnePopupPressRPC", RPCMode.Server, bConfirm);
    }

    [RPC]
    public void AddOnePopupPressRPC(bool bConfirm)
    {
        GameSingleton _GS = GameSingleton.Instance;
        // Hands the remote press to the server's tally; the network path always passes false as
        // the second argument.
        _GS.ServerCheckOnePressOnInfoPopup(bConfirm, false);
    }

    public void ShowHelpPopup(bool bIsShow, SceneFrom Sce, bool bQuitEnable)
    {
        networkView.RPC("ShowHelpPopupRPC", RPCMode.OthersBuffered, bIsShow, (int)Sce, bQuitEnable);
    }

    [RPC]
    public void ShowHelpPopupRPC(bool bIsShow, int sce, bool bQuitEnable)
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.ShowHelp(bIsShow, (SceneFrom)sce, null, bQuitEnable);
    }

    public void AddOneHelpPopupPress(bool bConfirm)
    {
        networkView.RPC("AddOneHelpPopupPressRPC", RPCMode.Server, bConfirm);
    }

    [RPC]
    public void AddOneHelpPopupPressRPC(bool bConfirm)
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.ServerCheckOnePressOnHelpPopup(bConfirm, false);
    }

    public void PlayPsAnim(GameObject obj, int nAnim)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;
        
        // The target object must own a NetworkView, or nothing is sent, not even to this peer. The
        // RPC goes through this component's view and carries the target's viewID.
        NetworkView view = obj.GetComponent<NetworkView>();
        if (view != null)
        {
            // AllBuffered also plays the animation on this peer, so callers do not play it
            // locally.
            networkView.RPC("PlayPsAnimRPC", RPCMode.AllBuffered, view.viewID, nAnim);
        }
    }

    [RPC]
    private void PlayPsAnimRPC(NetworkViewID ID, int nAnim)
    {
        // The ID is resolved separately on each peer; if no view is found, or the view has no
        // PackedSprite, the call does nothing.
        NetworkView viewObject = NetworkView.Find(ID);

        if (viewObject)
        {
            PackedSprite ps = viewObject.gameObject.GetComponent<PackedSprite>();
            if (ps != null)
            {
                ps.PlayAnim(nAnim);
            }
        }
    }

    public void SetInfoMultiClick(bool bHelpPopup)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetInfoMultiClickRPC", RPCMode.OthersBuffered, bHelpPopup);
    }

    [RPC]
    public void SetInfoMultiClickRPC(bool bHelpPopup)
    {
        GameSingleton _GS = GameSingleton.Instance;

        // bHelpPopup selects which popup to update; both branches pass false to ShowMultiInfo.
        if (bHelpPopup)
            _GS.helpPopup.ShowMultiInfo(false);
        else
            _GS.infoPopup.ShowMultiInfo(false);
    }

    public void SendAchievement(GameCenterAchievement Ach, int nCount)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SendAchievementRPC", RPCMode.OthersBuffered, (int)Ach, nCount);
    }

    [RPC]
    private void SendAchievementRPC(int nAch, int nCount)
    {
        GameSingleton _GS = GameSingleton.Instance;

        _GS.AddAchievement((GameCenterAchievement)nAch, nCount);
    }

    public void StopMapSfx(int nChannel)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("StopMapSfxRPC", RPCMode.OthersBuffered, nChannel);
    }

    [RPC]
    private void StopMapSfxRPC(int nChannel)
    {
        MapSpec.StopSfx(nChannel);
    }

    public void PlayMapSfx(int nId, bool bLoop, int nChannel)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("PlayMapSfxRPC", RPCMode.OthersBuffered, nId, bLoop, nChannel);
    }

    [RPC]
    private void PlayMapSfxRPC(int nId, bool bLoop, int nChannel)
    {
        // The int is cast back to MapAudio without validation, so both peers must share that
        // enum's numbering.
        MapSpec.PlaySfx((MapAudio)nId, bLoop, nChannel);
    }

    public void SetChildrenToMainCamera(NetworkViewID ID)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetChildrenToMainCameraRPC", RPCMode.OthersBuffered, ID);
    }

    [RPC]
    private void SetChildrenToMainCameraRPC(NetworkViewID ID)
    {
        // Only other peers reparent, since the RPC is OthersBuffered. If either the view lookup or
        // the camera lookup fails, the object keeps its current parent.
        NetworkView viewObject = NetworkView.Find(ID);
        if (viewObject != null)
        {
            // The camera is found by its object name, so renaming that object in the scene stops
            // the reparenting.
            GameObject objCam = GameObject.Find("Main Camera");
            if (objCam != null)
            {
                viewObject.gameObject.transform.parent = objCam.transform;
            }
        }
    }

    void OnFailedToConnect(NetworkConnectionError error)
    {
        // Runs on a client whose connection attempt failed; it leaves client mode and disconnects
        // the UDP server before showing the popup.
        Debug.Log("Could not connect to server: " + error);

        GameSingleton _GS = GameSingleton.Instance;
        _GS.m_bClientGame = false;
        _GS.m_UDPServer.Disconnect();

        _GS.ShowInfoText(true, OnConnectionFailPress, "str_ConnectionFail", true);
    }

    public void OnConnectionFailPress()
    {
        GameSingleton _GS = GameSingleton.Instance;
        _GS.ShowInfoText(false, null, "", false);

        // Pressing the popup retries the join. Another failure runs OnFailedToConnect again and
        // shows the same popup, so the user can retry as often as needed.
        _GS.m_UDPServer.Join();
    }
}
