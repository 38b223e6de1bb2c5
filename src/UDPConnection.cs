/*
 * Handles local-network game discovery and the connection that follows. A host starts a one-player
 * Unity Network server and, unless local connect is on, a background thread broadcasts its
 * ServerInfo over UDP every 100 ms. A joiner's background thread receives those broadcasts into a
 * list of available servers, and Update drops entries not heard from for more than
 * TIME_BEFORE_ABORTSERVER seconds. Both loops end once a player connects, the connection is
 * aborted, or their socket is closed. The server list is shared between the receive thread and the
 * main thread, and both methods here touch it only under m_ServersLock.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Soldat;

/// <summary>
/// Obtient les datas de partie multi
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class UDPConnection : MonoBehaviour
{
    UdpClient server;
    UdpClient client;
    IPEndPoint receivePoint;
    bool youServer = false;
    bool connected = false;
    ServerInfo m_MyInfo;

    /// <summary>
    /// UDP discovery port, used by both the broadcaster and the listener; listenPort is the Unity
    /// Network game port.
    /// </summary>
    string port = "6767";
    int listenPort = 25001;
    string ip = "0.0.0.0";
    public string ip_broadcast = "255.255.255.255";

    string server_name = string.Empty;

    private AvailableServer[] m_AvailableServers = new AvailableServer[0];
    private object m_ServersLock = new object();

    /// <summary>
    /// Starts true, so neither loop runs until Host or Join clears it. AbordConnection, Reset and
    /// Disconnect set it again to end both loops.
    /// </summary>
    private bool m_bAbordConnection = true;

    private const float TIME_BEFORE_ABORTSERVER = 1f;

	public void Reset() 
	{
        youServer = false;
        connected = false;
        server_name = string.Empty;
        m_bAbordConnection = true;

        if (server != null)
        {
            server.Close();
        }

        if (client != null)
        {
            client.Close();
        }
	}


	void Update()
	{
        if (client != null)
        {
            // Pruning runs only while a discovery socket exists, under the same lock the receive
            // thread uses.
            lock (m_ServersLock)
            {
                CleanAbortServer();
            }
        }

	}
    
    void OnDestroy()
    {
        Disconnect();
    }
    
    public void AbordConnection()
    {
        m_bAbordConnection = true;
    }
    
    
    public void Host(ServerInfo info)
    {
        if (!youServer)
        {
            GameSingleton.Instance.m_bIsOnlineGame = true;
            GameSingleton.Instance.m_bDirtyGame = false;

            m_MyInfo = info;
            youServer = true;
            m_bAbordConnection = false;

            int numberOfPlayers = 1;
            Network.InitializeServer(numberOfPlayers, listenPort, false);
            if (!GameContext.NET_USE_LOCALCONNECT)
            {
                ip = Network.player.ipAddress.ToString();

                // The discovery listener is closed first because the broadcaster binds the same
                // UDP port.
                if (client != null)
                {
                    client.Close();
                }

                server = new UdpClient(Convert.ToInt32(port));
                server.EnableBroadcast = true;
                Thread t = new Thread(new ThreadStart(start_server));
                t.Start();
            }
        }
    }

    public void Join()
    {
        GameSingleton.Instance.m_bIsOnlineGame = true;
        GameSingleton.Instance.m_bDirtyGame = false;

        m_bAbordConnection = false;
        if (GameContext.NET_USE_LOCALCONNECT)
        {
            // With local connect, the joiner connects straight to its own address instead of
            // listening for broadcasts.
            Network.Connect(Network.player.ipAddress.ToString(), listenPort);
        }
        else
        {
            LoadClient();
        }
    }

    public void Disconnect()
    {
        GameSingleton.Instance.m_bIsOnlineGame = false;

        AbordConnection();
        Network.Disconnect();
        youServer = false;
        if (server != null)
        {
            server.Close();
        }

        if (client != null)
        {
            client.Close();
        }
    }

    private void LoadClient()
    {
        client = new UdpClient(Convert.ToInt32(port));
        receivePoint = new IPEndPoint(IPAddress.Parse(ip), Convert.ToInt32(port));
        Thread t = new Thread(new ThreadStart(start_client));
        t.Start();
    }

    private void start_client()
    {
        try
        {
            // Receive blocks until a datagram arrives. Closing the socket makes it throw, and the
            // outer catch turns that into thread exit. A datagram that cannot be decoded yields
            // null, which UpdateAvailableServers ignores.
            while (!connected && !m_bAbordConnection)
            {
                byte[] data = client.Receive(ref receivePoint);
                ASCIIEncoding enc = new ASCIIEncoding();
                string str = enc.GetString(data);

                ServerInfo newInfo = null;
                try
                {
                    newInfo = ServerInfo.DecodeString(str);
                }
                catch { }

                lock (m_ServersLock)
                {
                    UpdateAvailableServers(newInfo);
                }
            }
        }
        catch { }
    }


    public void start_server()
    {
        try
        {
            while (!connected && !m_bAbordConnection)
            {

                ASCIIEncoding enc = new ASCIIEncoding();
                string sendToClientStr = m_MyInfo.GetEncodedString();
                byte[] sendToClientData
                    = enc.GetBytes(sendToClientStr);
                // Sent to ip_broadcast on the discovery port, so listeners on the local network
                // receive it.
                server.Send(sendToClientData, sendToClientData.Length, ip_broadcast, Convert.ToInt32(port));
                Thread.Sleep(100);
            }
        }
        catch { }
    }
    public bool Connect(string sServerName)
    {
        // Refused while hosting or for an empty name; returns true only when Network.Connect
        // reports NoError.
        if (!youServer && sServerName != string.Empty)
        {
            NetworkConnectionError error =  Network.Connect(sServerName, listenPort);
            Debug.Log("#### connect result : " + error);
            if ( error == NetworkConnectionError.NoError)
            {
                server_name = sServerName;
                return true;
            }
            else
            {
                Debug.Log("#### NetworkConnectionError : " + error);
                return false;
            }
        }
        return false;
    }

    public void CloseClient()
    {
        client.Close();
    }

    void OnConnectedToServer()
    {
        connected = true;
    }

    void OnPlayerConnected(NetworkPlayer player)
    {
        connected = true;
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        // After a disconnect, the host hosts again with its previous info, and a client that lost
        // its connection starts discovery again.
        if (Network.isServer)
        {
            Host(m_MyInfo);
        }
        else if (info == NetworkDisconnection.LostConnection)
        {
            Join();
        }
    }

    private void UpdateAvailableServers(ServerInfo info)
    {
        int i = 0;
        int nServers = m_AvailableServers.Length;
        bool bFound = false;

        while (i < nServers && !bFound)
        {
            if (info != null && info.ip == m_AvailableServers[i].info.ip)
            {
                bFound = true;
                // -1 marks a server as just heard from; the next CleanAbortServer replaces it with
                // the current time.
                m_AvailableServers[i].fLastTimeSeen = -1;
            }
            ++i;
        }
        if( !bFound && info != null )
        {
            AvailableServer newServ;
            newServ = new AvailableServer();
            newServ.info = info;
            newServ.fLastTimeSeen = -1;

            nServers++;
            Array.Resize(ref m_AvailableServers, nServers);
            m_AvailableServers[nServers-1] = newServ;
        }
    }

    private void CleanAbortServer()
    {
        int i = 0;
        int currentSize = m_AvailableServers.Length;

        float fTime = Time.time;
        while (i < currentSize)
        {
            // An entry stamped at t=10 that gets no new broadcast is removed on the first Update
            // after t=11. The removed slot is filled with the last entry, and i stays put so that
            // moved entry is checked too.
            if (m_AvailableServers[i].fLastTimeSeen == -1)
            {
                m_AvailableServers[i].fLastTimeSeen = fTime;
                i++;
            }
            else if ( (fTime - m_AvailableServers[i].fLastTimeSeen) > TIME_BEFORE_ABORTSERVER )
            {
                currentSize--;
                m_AvailableServers[i] = m_AvailableServers[currentSize];
                Array.Resize(ref m_AvailableServers, currentSize);
            }
            else
            {
                i++;
            }
        }
    }

    public AvailableServer[] GetAvailableServer()
    {
        lock (m_ServersLock)
        {
            return m_AvailableServers;
        }
    }
    public bool IsPlayerConnected()
    {
        return connected;
    }
    public bool IsServer()
    {
        return youServer;
    }

}
