/*
 * Relays game events between networked peers through Unity's legacy NetworkView RPCs and hands
 * each one to a CAP_Engine. Each public sender returns at once unless GameSingleton reports an
 * online game. Otherwise it invokes the method of the same name with an RPC suffix on the other
 * peers, and that receiver calls the matching engine method only when m_Cap is assigned. RPC names
 * are plain strings, so renaming a receiver without updating its string breaks the link with no
 * compile error. Enums travel as ints and Vector2 travels as Vector3, and each is cast back on
 * arrival.
 */
using UnityEngine;

public class NetworkCapInterface : MonoBehaviour
{
    /// <summary>
    /// Engine that every receiver forwards to; while it is unassigned, each incoming message is
    /// ignored rather than queued.
    /// </summary>
    public CAP_Engine m_Cap;

    #region INIT
    public void SendServeurImReady()
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // AllBuffered also runs the receiver on this peer, so the sender takes part in the
        // handshake too. Buffering replays the message to a peer that connects later.
        networkView.RPC("SendServeurImReadyRPC", RPCMode.AllBuffered);
    }

    [RPC]
    public void SendServeurImReadyRPC()
    {
        // The server starts the engine with InitCap, while a client only marks itself initialized.
        // Because every peer receives the RPC, the server runs InitCap once for each ready message
        // sent by any peer.
        if (GameSingleton.Instance.m_UDPServer.IsServer())
        {
            if (m_Cap != null)
                m_Cap.InitCap();
        }
        else
        {
            if (m_Cap != null)
                m_Cap.SetNetInitialized();
        }
    }

    public void SendCapEnnemies(string sTxt)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // Only the other peers receive the text, so the sender's own engine is not set up by this
        // call; InitEnemys defines how the text is read.
        networkView.RPC("SendCapEnnemiesRPC", RPCMode.OthersBuffered, sTxt);
    }

    [RPC]
    public void SendCapEnnemiesRPC(string sTxt)
    {
        if (m_Cap != null)
            m_Cap.InitEnemys(sTxt);
    }
    #endregion

    #region CAP
    public void SetClientEnemyAction(int nId, CapEnemyAction action, bool bForceAnim)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The action enum is sent as an int and reaches SetEnemyAction still as an int; no range
        // check happens on either side.
        networkView.RPC("SetClientEnemyActionRPC", RPCMode.OthersBuffered, nId, (int)action, bForceAnim);
    }

    [RPC]
    public void SetClientEnemyActionRPC(int nId, int action, bool bForceAnim)
    {
        if (m_Cap != null)
            m_Cap.SetEnemyAction(nId, action, bForceAnim);
    }

    public void SetClientPlayerAction(CapPlayerAction action, bool bForceAnim)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // Pairs with SetClientPlayerActionRPC, which calls the two-argument SetPlayerAction
        // overload.
        networkView.RPC("SetClientPlayerActionRPC", RPCMode.OthersBuffered, (int)action, bForceAnim);
    }

    [RPC]
    public void SetClientPlayerActionRPC(int action, bool bForceAnim)
    {
        if (m_Cap != null)
            m_Cap.SetPlayerAction(action, bForceAnim);
    }

    public void SendbulletsCounts(int nBulletCount)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SendbulletsCountsRPC", RPCMode.OthersBuffered, nBulletCount);
    }

    [RPC]
    public void SendbulletsCountsRPC(int nBulletCount)
    {
        if (m_Cap != null)
            m_Cap.SetBulletsCounts(nBulletCount);
    }

    public void ChangeEnemyPlace(int nEnId, int nPlaceFound)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("ChangeEnemyPlaceRPC", RPCMode.OthersBuffered, nEnId, nPlaceFound);
    }

    [RPC]
    public void ChangeEnemyPlaceRPC(int nEnId, int nPlaceFound)
    {
        if (m_Cap != null)
            m_Cap.ChangeEnemyPlace(nEnId, nPlaceFound);
    }

    public void SetEnemyCount(int nEnemyCount)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetEnemyCountRPC", RPCMode.OthersBuffered, nEnemyCount);
    }

    [RPC]
    public void SetEnemyCountRPC(int nEnemyCount)
    {
        if (m_Cap != null)
            m_Cap.SetEnemyCount(nEnemyCount);
    }

    public void SetPlayerLife(int nLife)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetPlayerLifeRPC", RPCMode.OthersBuffered, nLife);
    }

    [RPC]
    public void SetPlayerLifeRPC(int nLife)
    {
        if (m_Cap != null)
            m_Cap.SetPlayerLife(nLife);
    }

    public void ShootAtPosition(Vector2 vPos, bool bDefender)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The Vector2 is widened to a Vector3 with z of 0 for the RPC; for example, (3, 5) arrives
        // as (3, 5, 0) and is handed to ShootAtPosition as a Vector3.
        networkView.RPC("ShootAtPositionRPC", RPCMode.OthersBuffered, new Vector3(vPos.x, vPos.y, 0), bDefender);
    }

    [RPC]
    public void ShootAtPositionRPC(Vector3 v3MousePos, bool bDefender)
    {
        if (m_Cap != null)
            m_Cap.ShootAtPosition(v3MousePos, bDefender);
    }

    public void ChangeState(int nState)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("ChangeStateRPC", RPCMode.OthersBuffered, nState);
    }

    [RPC]
    public void ChangeStateRPC(int nState)
    {
        if (m_Cap != null)
            m_Cap.ChangeState((Engine.GAME_STATE)nState, true);
    }

    public void SetNetworkPlayerAction(int nAction)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetNetworkPlayerActionRPC", RPCMode.OthersBuffered, nAction);
    }

    [RPC]
    public void SetNetworkPlayerActionRPC(int nAction)
    {
        // Calls the one-argument SetPlayerAction overload, unlike SetClientPlayerActionRPC, which
        // also passes bForceAnim.
        if (m_Cap != null)
            m_Cap.SetPlayerAction(nAction);
    }

    public void SetPause(bool bPause)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // Because the call is buffered, a peer that joins later replays every pause toggle in the
        // order sent, ending with the latest state.
        networkView.RPC("SetPauseRPC", RPCMode.OthersBuffered, bPause);
    }

    [RPC]
    public void SetPauseRPC(bool bPause)
    {
        if (m_Cap != null)
            m_Cap.SetPause(bPause);
    }

    public void PlaySound(int nSndId)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("PlaySoundRPC", RPCMode.OthersBuffered, nSndId);
    }

    [RPC]
    public void PlaySoundRPC(int nSndId)
    {
        if (m_Cap != null)
            m_Cap.PlaySfx(nSndId);
    }

    public void SetLifeCount(int nCount)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetLifeCountRPC", RPCMode.OthersBuffered, nCount);
    }

    [RPC]
    public void SetLifeCountRPC(int nCount)
    {
        // The count goes to InitHeartLifes, which is separate from the SetPlayerLife path used by
        // SetPlayerLifeRPC.
        if (m_Cap != null)
            m_Cap.InitHeartLifes(nCount);
    }

    public void SetShootBonusCount(int nCount)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetShootBonusCountRPC", RPCMode.OthersBuffered, nCount);
    }

    [RPC]
    public void SetShootBonusCountRPC(int nCount)
    {
        if (m_Cap != null)
            m_Cap.InitPlayerBonus(nCount);
    }

    public void UpdateShootSprite(Vector2 v2ShootPos, bool bIsOwner, bool bHasTouched, bool bDefender)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The cast to Vector3 sets z to 0, and the receiver's cast back to Vector2 drops it; for
        // example, (3, 5) goes out as (3, 5, 0) and returns as (3, 5).
        networkView.RPC("UpdateShootSpriteRPC", RPCMode.OthersBuffered, (Vector3)v2ShootPos, bIsOwner, bHasTouched, bDefender);
    }

    [RPC]
    public void UpdateShootSpriteRPC(Vector3 v3ShootPos, bool bIsOwner, bool bHasTouched, bool bDefender)
    {
        if (m_Cap != null)
            m_Cap.UpdateShootSprite((Vector2)v3ShootPos, bIsOwner, bHasTouched, bDefender);
    }

    public void ShowHideWarningPs(int nId, bool bShow)
    {
        if (!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("ShowHideWarningPsRPC", RPCMode.OthersBuffered, nId, bShow);
    }

    [RPC]
    public void ShowHideWarningPsRPC(int nId, bool bShow)
    {
        if (m_Cap != null)
            m_Cap.ShowHideWarningPs(nId, bShow);
    }
    #endregion
}
