/*
 * Forwards the local client's clicks and pinch gestures to the other peers over Unity networking
 * RPCs. The receiving side stores them in public fields. Update sends only when GameSingleton
 * marks this instance as the client game. The send helpers do nothing unless the game is online.
 * The receiving RPCs store a value only when no MapSpec is attached or MapSpec.IsValidInput allows
 * it.
 */
using UnityEngine;

public class MapClientListener : MonoBehaviour
{
    /// <summary>
    /// Minimum seconds between two sent presses.
    /// </summary>
    public  const float     TIME_TO_CLICK = 0.3f;

    /// <summary>
    /// Set true by the press RPC and never cleared in this class.
    /// </summary>
    public  bool            m_bPress = false;
    public  Vector2         m_vPos = Vector2.zero;
    public  MapSpec           m_mapSpec = null;

    public  bool            m_bPinch = false;
    public  Vector2         m_vPinchMove = Vector2.zero;
    public  float           m_fZoom = 1.0f;

    public  float           m_fLastClickTime;

    void Start()
    {

    }

    void Update()
    {
        bool bPress = false;
        Vector2 vPos = Vector2.zero;

        if( GameSingleton.Instance.m_bClientGame )
        {
            float fCurTime = Time.time;

            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On iPhone any held touch counts as a press, so holding a finger resends about
                // every 0.3 seconds. On other platforms only the frame the mouse goes down counts.
                bPress = (Input.touchCount >= 1);
                if(Input.touchCount > 0)
                    vPos = Tools.GetTouchPosition(Input.touches[0].position, true);
            }
            else
            {
                if(Input.GetMouseButtonDown(0))
                    bPress = true;

                vPos = Tools.GetTouchPosition(Input.mousePosition, true);
            }

            // Time.time is compared with the last send. A press 0.2 seconds after the previous one
            // is dropped.
            if(bPress && fCurTime - m_fLastClickTime > TIME_TO_CLICK)
            {
                m_fLastClickTime = fCurTime;
                SendPressAndPos(bPress, vPos);
            }

            Vector2 vMove = Vector2.zero;
            float fZoom = 1;

            // Pinch data is sent on every frame that MapControllerPlayer reports one, with no
            // throttle.
            if(MapControllerPlayer.GetPinchValue_static(ref vMove, ref fZoom))
            {
                SendPinchValue(vMove, fZoom);
            }
        }
    }

    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log("Clean up after player " + player);
        // Clears the disconnected player's buffered RPCs and network-instantiated objects.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
    }

    void SendPressAndPos(bool bPress, Vector2 vPos)
    {
        if( !GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // Vector2 is widened to Vector3 for the RPC.
        this.networkView.RPC("SendPressAndPosRPC",RPCMode.Others, bPress, (Vector3)vPos);
    }

    [RPC]
    void SendPressAndPosRPC(bool bPress, Vector3 vPos)
    {
        bool bValidInput = true;

        if(m_mapSpec != null)
            bValidInput = m_mapSpec.IsValidInput();

        if(bValidInput)
        {
            m_bPress = bPress;
            // Only x and y are kept, because the field is a Vector2.
            m_vPos = vPos;
        }
    }

    void SendPinchValue(Vector2 vMove, float fZoom)
    {
        if( !GameSingleton.Instance.m_bIsOnlineGame)
            return;

        this.networkView.RPC("SendPinchValueRPC", RPCMode.Others, (Vector3)vMove, fZoom);
    }

    [RPC]
    void SendPinchValueRPC(Vector3 vMove, float fZoom)
    {
        bool bValidInput = true;

        if(m_mapSpec != null)
            bValidInput = m_mapSpec.IsValidInput();

        Debug.Log("#### SendPinchValueRPC : " + m_bPinch + " ## " + vMove + " ## " + fZoom + " ## " + bValidInput);

        if(bValidInput)
        {
            m_bPinch = true;
            m_vPinchMove = vMove;
            m_fZoom = fZoom;
        }
    }


}
