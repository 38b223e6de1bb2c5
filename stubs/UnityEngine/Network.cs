// Part of the stand-in for the Unity engine: legacy networking (Network, NetworkView, [RPC] and their types), with local meaning only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }
	public enum NetworkConnectionError
	{
		NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
		ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2,
		IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
	}

	[AttributeUsage(AttributeTargets.Method)]
	public partial class RPCAttribute : Attribute { }

	public partial struct NetworkPlayer
	{
		internal int m_index;
		internal NetworkPlayer(int index) { m_index = index; }

		public string ipAddress { get { return "127.0.0.1"; } }
		public int port { get { return Network.s_port; } }
		public string externalIP { get { return ipAddress; } }

		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.m_index == b.m_index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.m_index != b.m_index; }
		public override bool Equals(object other) { return other is NetworkPlayer && ((NetworkPlayer)other).m_index == m_index; }
		public override int GetHashCode() { return m_index; }
		public override string ToString() { return m_index.ToString(CultureInfo.InvariantCulture); }
	}

	public partial struct NetworkViewID
	{
		internal int m_id;
		internal int m_owner;
		internal NetworkViewID(int id, int owner) { m_id = id; m_owner = owner; }

		public static NetworkViewID unassigned { get { return new NetworkViewID(0, 0); } }
		public bool isMine { get { return m_owner == Network.player.m_index; } }
		public NetworkPlayer owner { get { return new NetworkPlayer(m_owner); } }

		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.m_id == b.m_id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.m_id != b.m_id; }
		public override bool Equals(object other) { return other is NetworkViewID && ((NetworkViewID)other).m_id == m_id; }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return "AllocatedID: " + m_id.ToString(CultureInfo.InvariantCulture); }
	}

	public partial struct NetworkMessageInfo
	{
		internal double m_timestamp;
		internal NetworkPlayer m_sender;
		internal NetworkView m_view;
		public double timestamp { get { return m_timestamp; } }
		public NetworkPlayer sender { get { return m_sender; } }
		public NetworkView networkView { get { return m_view; } }
	}

	// Every view gets a fresh viewID when it is created (AddComponent, Instantiate).
	public partial class NetworkView : Behaviour
	{
		[NonSerialized] NetworkViewID m_viewID;
		int m_Group;
		public Component observed;
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;

		public NetworkViewID viewID { get { return m_viewID; } set { m_viewID = value; } }
		public int group { get { return m_Group; } set { m_Group = value; } }
		public NetworkPlayer owner { get { return m_viewID.owner; } }
		public bool isMine { get { return m_viewID.isMine; } }

		internal override void OnCreated() { m_viewID = Network.AllocateViewID(); }

		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(this, name, mode, args ?? new object[0]); }

		public static NetworkView Find(NetworkViewID viewID)
		{
			foreach (NetworkView view in Resources.FindObjectsOfTypeAll(typeof(NetworkView)))
				if (view.m_viewID == viewID && Engine.InScene(view.gameObject)) return view;
			Debug.LogError("View ID " + viewID + " not found");
			return null;
		}
	}

	// Local meaning only: there is no transport yet, so no peer ever connects. An RPC whose mode includes this
	// machine runs here; what would go to other machines is handed to SendToPeers, which has nowhere to send it.
	public partial class Network
	{
		internal class BufferedRPC
		{
			internal NetworkViewID view;
			internal int group;
			internal NetworkPlayer sender;
			internal string name;
			internal object[] args;
		}

		static NetworkPeerType s_peerType = NetworkPeerType.Disconnected;
		internal static int s_port;
		static int s_maxConnections;
		static int s_nextViewID;
		static int s_levelPrefix;
		static bool s_queueRunning = true;
		static readonly List<NetworkPlayer> s_connections = new List<NetworkPlayer>();
		static readonly HashSet<int> s_sendingDisabled = new HashSet<int>();
		static readonly List<BufferedRPC> s_buffer = new List<BufferedRPC>();
		static readonly List<Action> s_pendingEvents = new List<Action>();	// run at the start of the next frame

		public static NetworkPeerType peerType { get { return s_peerType; } }
		public static bool isServer { get { return s_peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return s_peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(isClient ? 1 : 0); } }
		public static NetworkPlayer[] connections { get { return s_connections.ToArray(); } }
		public static int maxConnections { get { return s_maxConnections; } set { s_maxConnections = value; } }
		public static bool isMessageQueueRunning { get { return s_queueRunning; } set { s_queueRunning = value; } }
		public static double time { get { return Engine.s_time; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort) { return InitializeServer(connections, listenPort, false); }
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (s_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			s_peerType = NetworkPeerType.Server;
			s_maxConnections = connections;
			s_port = listenPort;
			s_pendingEvents.Add(delegate { if (isServer) Engine.Broadcast("OnServerInitialized", false, null); });
			return NetworkConnectionError.NoError;
		}

		// The attempt starts (NoError); with no transport nobody answers, so OnFailedToConnect(ConnectionFailed) follows next frame.
		public static NetworkConnectionError Connect(string IP, int remotePort) { return Connect(IP, remotePort, ""); }
		public static NetworkConnectionError Connect(string IP, int remotePort, string password)
		{
			if (s_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			if (string.IsNullOrEmpty(IP)) return NetworkConnectionError.EmptyConnectTarget;
			s_peerType = NetworkPeerType.Connecting;
			s_port = remotePort;
			s_pendingEvents.Add(delegate
			{
				if (s_peerType != NetworkPeerType.Connecting) return;
				s_peerType = NetworkPeerType.Disconnected;
				Engine.Broadcast("OnFailedToConnect", true, NetworkConnectionError.ConnectionFailed);
			});
			return NetworkConnectionError.NoError;
		}

		// OnDisconnectedFromServer goes to every MonoBehaviour at once, while isServer/isClient still hold; then all is cleared.
		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout)
		{
			if (s_peerType == NetworkPeerType.Disconnected) return;
			if (s_peerType != NetworkPeerType.Connecting)
				Engine.Broadcast("OnDisconnectedFromServer", true, NetworkDisconnection.Disconnected);
			ClearSession();
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object clone = Object.Instantiate(prefab, position, rotation);
			GameObject go = clone as GameObject ?? (clone is Component ? ((Component)clone).gameObject : null);
			if (go != null) foreach (NetworkView view in go.GetComponentsInChildren<NetworkView>(true)) view.group = group;
			return clone;
		}

		public static void Destroy(GameObject gameObject)
		{
			if (gameObject == null) return;
			foreach (NetworkView view in gameObject.GetComponentsInChildren<NetworkView>(true)) RemoveRPCs(view.viewID);
			Object.Destroy(gameObject);
		}
		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView view = NetworkView.Find(viewID);
			if (view != null) Destroy(view.gameObject);
		}
		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (NetworkView view in Object.FindObjectsOfType(typeof(NetworkView)))
				if (view.owner == playerID && view.gameObject != null) Object.Destroy(view.gameObject);
		}

		public static void RemoveRPCs(NetworkPlayer playerID) { s_buffer.RemoveAll(b => b.sender == playerID); }
		public static void RemoveRPCs(NetworkPlayer playerID, int group) { s_buffer.RemoveAll(b => b.sender == playerID && b.group == group); }
		public static void RemoveRPCs(NetworkViewID viewID) { s_buffer.RemoveAll(b => b.view == viewID); }
		public static void RemoveRPCsInGroup(int group) { s_buffer.RemoveAll(b => b.group == group); }

		public static void SetSendingEnabled(int group, bool enabled) { if (enabled) s_sendingDisabled.Remove(group); else s_sendingDisabled.Add(group); }
		public static void SetLevelPrefix(int prefix) { s_levelPrefix = prefix; }

		public static NetworkViewID AllocateViewID() { return new NetworkViewID(++s_nextViewID, player.m_index); }

		// ---- RPCs

		internal static void SendRPC(NetworkView view, string name, RPCMode mode, object[] args)
		{
			bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer);
			bool peers = !(mode == RPCMode.Server && isServer);
			if (peers && s_peerType != NetworkPeerType.Disconnected && !s_sendingDisabled.Contains(view.group))
			{
				if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)
					s_buffer.Add(new BufferedRPC { view = view.viewID, group = view.group, sender = player, name = name, args = args });
				SendToPeers(view.viewID, name, mode, args);
			}
			if (here) InvokeRPC(view, name, args, player);
		}

		// No transport yet: nothing leaves this machine.
		static void SendToPeers(NetworkViewID view, string name, RPCMode mode, object[] args) { }

		static readonly Dictionary<(Type, string), MethodInfo[]> s_rpcMethods = new Dictionary<(Type, string), MethodInfo[]>();

		// Runs the [RPC] method of that name (public or private) on every MonoBehaviour of the view's object.
		internal static void InvokeRPC(NetworkView view, string name, object[] args, NetworkPlayer sender)
		{
			GameObject go = view.gameObject;
			bool found = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				foreach (MethodInfo m in RPCMethods(mb.GetType(), name))
				{
					object[] call = ConvertArgs(m.GetParameters(), args, view, sender);
					if (call == null) continue;
					found = true;
					try
					{
						IEnumerator routine = m.Invoke(mb, call) as IEnumerator;
						if (routine != null) mb.StartCoroutine(routine);
					}
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
					break;
				}
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + go.name + "' with matching arguments");
		}

		static MethodInfo[] RPCMethods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] methods;
			if (s_rpcMethods.TryGetValue(key, out methods)) return methods;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.IsDefined(typeof(RPCAttribute), true)) list.Add(m);
			methods = list.ToArray();
			s_rpcMethods[key] = methods;
			return methods;
		}

		// The arguments in the parameters' types (an optional last NetworkMessageInfo is filled in); null if they do not fit.
		static object[] ConvertArgs(ParameterInfo[] ps, object[] args, NetworkView view, NetworkPlayer sender)
		{
			bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo);
			if (ps.Length != args.Length && !withInfo) return null;
			object[] call = new object[ps.Length];
			try
			{
				for (int i = 0; i < args.Length; i++) call[i] = ConvertArg(args[i], ps[i].ParameterType);
			}
			catch (Exception) { return null; }
			if (withInfo) call[ps.Length - 1] = new NetworkMessageInfo { m_timestamp = Engine.s_time, m_sender = sender, m_view = view };
			return call;
		}

		static object ConvertArg(object v, Type t)
		{
			if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(v)) return v;
			if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt32(v, CultureInfo.InvariantCulture));
			if (t == typeof(Vector2) && v is Vector3) return (Vector2)(Vector3)v;
			if (t == typeof(Vector3) && v is Vector2) return (Vector3)(Vector2)v;
			return Convert.ChangeType(v is Enum ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : v, t, CultureInfo.InvariantCulture);
		}

		// ---- state

		internal static void RunPendingEvents()
		{
			Action[] events = s_pendingEvents.ToArray();
			s_pendingEvents.Clear();
			foreach (Action e in events)
			{
				try { e(); }
				catch (Exception ex) { Debug.LogException(ex); }
			}
		}

		static void ClearSession()
		{
			s_peerType = NetworkPeerType.Disconnected;
			s_connections.Clear();
			s_buffer.Clear();
			s_sendingDisabled.Clear();
			s_queueRunning = true;
		}

		internal static void ResetState()
		{
			ClearSession();
			s_pendingEvents.Clear();
			s_port = 0;
			s_maxConnections = 0;
			s_nextViewID = 0;
			s_levelPrefix = 0;
		}
	}
}
