/*
 * Relays options-menu actions to the other player over the network view and applies incoming ones
 * to the assigned options menu. Every send does nothing outside an online game, and every receiver
 * does nothing when no menu is assigned.
 */
using UnityEngine;

using Soldat;

public class NetworkOptInterface : MonoBehaviour {


    public MNU_Options m_MnuOpt;


    public NetworkOptInterface()
    {
    }


    public void SendServeurImReady()
    {
        if( !GameSingleton.Instance.m_bIsOnlineGame )
            return;

        // AllBuffered runs the call locally as well and keeps it for players who connect later.
        // The other sends use OthersBuffered, which skips the sender.
        networkView.RPC("SendServeurImReadyRPC", RPCMode.AllBuffered);
    }

    [RPC]
    public void SendServeurImReadyRPC()
    {
        if (m_MnuOpt != null)
            m_MnuOpt.InitNetInfos();
    }

    public void SendBackPress()
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SendBackPressRPC", RPCMode.OthersBuffered);
    }
    [RPC]
    public void SendBackPressRPC()
    {
        if (m_MnuOpt != null)
            m_MnuOpt.SendBackPress(false);
    }

    public void ShowHelp(bool bShowHelp)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("ShowHelpRPC", RPCMode.OthersBuffered, bShowHelp);
    }
    [RPC]
    public void ShowHelpRPC(bool bShowHelp)
    {
        if (m_MnuOpt != null)
        {
            m_MnuOpt.UpdateShowHelp(bShowHelp);
        }
    }



    public void TellClientIPress()
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("TellClientIPressRPC", RPCMode.OthersBuffered);
    }
    [RPC]
    public void TellClientIPressRPC()
    {
        if (m_MnuOpt != null)
            m_MnuOpt.ShowMultiInfo(false);
    }


}
