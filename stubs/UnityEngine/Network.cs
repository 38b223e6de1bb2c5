// Part of the stand-in for the Unity engine: legacy networking (Network, NetworkView, [RPC] and their types), carried
// over TCP between two game processes: the server listens on the port the game names, a client connects to it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's legacy networking over plain TCP between a server and its clients. Each
	/// connection has a reader thread that turns every length-prefixed message into an action on a
	/// concurrent queue. RunPendingEvents then runs those actions on the main thread at the start
	/// of a frame, and SendStates sends the changed Transforms at its end. Session state lives in
	/// static fields until ClearSession or ResetState empties them.
	/// </summary>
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

	// The server is player 0, the client player 1.
	public partial struct NetworkPlayer
	{
		internal int m_index;
		internal NetworkPlayer(int index) { m_index = index; }

		// This machine's LAN address (the first IPv4 address of an interface that is up, not loopback).
		public string ipAddress { get { return Network.LocalAddress(); } }
		public int port { get { return Network.s_port; } }
		/// <summary>
		/// externalIP here is the same LAN address as ipAddress, so the two never differ. Unity
		/// reports the address seen from outside through its facilitator, which differs behind NAT.
		/// </summary>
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

	// The viewID is the same in both processes: a scene view is numbered in its scene (with the level prefix), a view
	// made at run time in creation order, a network-instantiated one by its owner. It observes its Transform (as
	// the editor sets it).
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

		internal override void OnCreated()
		{
			m_viewID = Engine.s_building > 0 ? new NetworkViewID(Network.SCENE_IDS + Network.s_levelPrefix * 10000 + ++Network.s_sceneViewID, 0)
				: new NetworkViewID(++Network.s_runtimeViewID, 0);
			observed = transform;
		}

		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(this, name, mode, args ?? new object[0]); }

		public static NetworkView Find(NetworkViewID viewID)
		{
			foreach (NetworkView view in Resources.FindObjectsOfTypeAll(typeof(NetworkView)))
				if (view.m_viewID == viewID && Engine.InScene(view.gameObject)) return view;
			Debug.LogError("View ID " + viewID + " not found");
			return null;
		}
	}

	// The server listens on TCP; a client connects. Each connection has a reader thread that queues what arrives;
	// the queue is run at the start of each frame (held while isMessageQueueRunning is false). A message is an RPC,
	// a network instantiate or destroy, the state of an observed Transform, or a goodbye; a closed connection
	// without a goodbye is a lost connection.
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

		// One connection: to the server (on a client) or to a client (on the server).
		internal class Peer
		{
			internal TcpClient tcp;
			internal NetworkPlayer player;
			internal bool bye;

			internal void Send(byte[] msg)
			{
				try
				{
					lock (this)
					{
						Stream s = tcp.GetStream();
						s.Write(BitConverter.GetBytes(msg.Length), 0, 4);
						s.Write(msg, 0, msg.Length);
					}
				}
				catch (Exception) { }	// the reader sees the connection close
			}

			// Queues each message, then null when the connection closes.
			internal void Read()
			{
				Stream s = tcp.GetStream();
				try
				{
					for (;;)
					{
						int n = BitConverter.ToInt32(ReadBytes(s, 4), 0);
						byte[] msg = ReadBytes(s, n);
						s_inbox.Enqueue(delegate { Receive(this, msg); });
					}
				}
				catch (Exception) { }
				s_inbox.Enqueue(delegate { Closed(this); });
			}

			static byte[] ReadBytes(Stream s, int n)
			{
				byte[] b = new byte[n];
				for (int got = 0; got < n; )
				{
					int r = s.Read(b, got, n - got);
					if (r <= 0) throw new EndOfStreamException();
					got += r;
				}
				return b;
			}
		}

		internal const int SCENE_IDS = 100000000, ALLOCATED_IDS = 1000000000;

		static NetworkPeerType s_peerType = NetworkPeerType.Disconnected;
		internal static int s_port;
		static int s_maxConnections;
		static int s_nextViewID;
		internal static int s_sceneViewID, s_runtimeViewID;
		internal static int s_levelPrefix;
		static bool s_queueRunning = true;
		static string s_localAddress;
		static TcpListener s_listener;
		static Peer s_connecting;
		static readonly List<Peer> s_peers = new List<Peer>();
		static readonly List<NetworkView> s_instantiated = new List<NetworkView>();	// this process's network instantiations
		static readonly Dictionary<int, string> s_sentStates = new Dictionary<int, string>();
		static readonly HashSet<int> s_sendingDisabled = new HashSet<int>();
		static readonly List<BufferedRPC> s_buffer = new List<BufferedRPC>();	// on the server
		static readonly List<Action> s_pendingEvents = new List<Action>();	// run at the start of the next frame
		static readonly ConcurrentQueue<Action> s_inbox = new ConcurrentQueue<Action>();	// from the network threads

		public static NetworkPeerType peerType { get { return s_peerType; } }
		public static bool isServer { get { return s_peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return s_peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(isClient ? 1 : 0); } }
		public static NetworkPlayer[] connections { get { return s_peers.ConvertAll(p => p.player).ToArray(); } }
		public static int maxConnections { get { return s_maxConnections; } set { s_maxConnections = value; } }
		public static bool isMessageQueueRunning { get { return s_queueRunning; } set { s_queueRunning = value; } }
		public static double time { get { return Engine.s_time; } }

		internal static string LocalAddress()
		{
			if (s_localAddress != null) return s_localAddress;
			s_localAddress = "127.0.0.1";
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
				foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
					if (a.Address.AddressFamily == AddressFamily.InterNetwork) return s_localAddress = a.Address.ToString();
			}
			return s_localAddress;
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort) { return InitializeServer(connections, listenPort, false); }
		/// <summary>
		/// useNat is ignored in this stub. Unity sets up NAT punchthrough when it is true.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (s_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			TcpListener listener = new TcpListener(IPAddress.Any, listenPort);
			try { listener.Start(); }
			catch (SocketException e)
			{
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use? " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			s_listener = listener;
			s_peerType = NetworkPeerType.Server;
			s_maxConnections = connections;
			s_port = listenPort;
			Background(delegate
			{
				try
				{
					for (;;)
					{
						TcpClient tcp = listener.AcceptTcpClient();
						s_inbox.Enqueue(delegate { Accepted(listener, tcp); });
					}
				}
				catch (Exception) { }
			});
			s_pendingEvents.Add(delegate { if (isServer) Engine.Broadcast("OnServerInitialized", false, null); });
			return NetworkConnectionError.NoError;
		}

		// The attempt starts (NoError); OnConnectedToServer or OnFailedToConnect follows in a later frame.
		public static NetworkConnectionError Connect(string IP, int remotePort) { return Connect(IP, remotePort, ""); }
		/// <summary>
		/// password is ignored here, so a connect never fails with InvalidPassword. Unity checks it
		/// against Network.incomingPassword.
		/// </summary>
		public static NetworkConnectionError Connect(string IP, int remotePort, string password)
		{
			if (s_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			if (string.IsNullOrEmpty(IP)) return NetworkConnectionError.EmptyConnectTarget;
			s_peerType = NetworkPeerType.Connecting;
			s_port = remotePort;
			Peer peer = new Peer { tcp = new TcpClient(), player = new NetworkPlayer(0) };
			s_connecting = peer;
			Background(delegate
			{
				try
				{
					if (!peer.tcp.ConnectAsync(IP, remotePort).Wait(5000)) throw new TimeoutException();
				}
				catch (Exception)
				{
					s_inbox.Enqueue(delegate
					{
						if (s_connecting != peer) return;
						ClearSession();
						Engine.Broadcast("OnFailedToConnect", true, NetworkConnectionError.ConnectionFailed);
					});
					return;
				}
				s_inbox.Enqueue(delegate
				{
					if (s_connecting != peer) return;
					s_connecting = null;
					s_peerType = NetworkPeerType.Client;
					s_peers.Add(peer);
					Engine.Broadcast("OnConnectedToServer", false, null);
				});
				peer.Read();
			});
			return NetworkConnectionError.NoError;
		}

		// OnDisconnectedFromServer goes to every MonoBehaviour at once, while isServer/isClient still hold; then all is cleared.
		public static void Disconnect() { Disconnect(200); }
		/// <summary>
		/// timeout is ignored here: the goodbye is written once and the sockets close at once.
		/// Unity waits up to timeout milliseconds for the disconnect notice to be delivered.
		/// </summary>
		public static void Disconnect(int timeout)
		{
			if (s_peerType == NetworkPeerType.Disconnected) return;
			foreach (Peer p in s_peers) p.Send(new byte[] { (byte)'Q' });
			if (s_peerType != NetworkPeerType.Connecting)
				Engine.Broadcast("OnDisconnectedFromServer", true, NetworkDisconnection.Disconnected);
			ClearSession();
		}

		// The clone gets viewIDs of this player; the peers make the same clone from their prefab of that name.
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object clone = Object.Instantiate(prefab, position, rotation);
			GameObject go = clone as GameObject ?? (clone is Component ? ((Component)clone).gameObject : null);
			if (go == null) return clone;
			NetworkView[] views = go.GetComponentsInChildren<NetworkView>(true);
			Message m = new Message('I');
			m.w.Write((prefab as GameObject ?? ((Component)prefab).gameObject).transform.root.name);
			Write(m.w, position);
			Write(m.w, rotation);
			m.w.Write(group);
			m.w.Write(views.Length);
			foreach (NetworkView view in views)
			{
				view.viewID = AllocateViewID();
				view.group = group;
				m.w.Write(view.viewID.m_id);
				s_instantiated.Add(view);
			}
			m.w.Write(player.m_index);
			Send(m, -1);	// not held by SetSendingEnabled: the map instantiates its transition popup while it loads
			return clone;
		}

		public static void Destroy(GameObject gameObject)
		{
			if (gameObject == null) return;
			NetworkView[] views = gameObject.GetComponentsInChildren<NetworkView>(true);
			foreach (NetworkView view in views) RemoveRPCs(view.viewID);
			if (views.Length > 0)
			{
				Message m = new Message('D');
				m.w.Write(views[0].viewID.m_id);
				Send(m, -1);
			}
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

		public static NetworkViewID AllocateViewID() { return new NetworkViewID(ALLOCATED_IDS + player.m_index * 500000000 + ++s_nextViewID, player.m_index); }

		// ---- RPCs

		internal static void SendRPC(NetworkView view, string name, RPCMode mode, object[] args)
		{
			bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer);
			bool peers = !(mode == RPCMode.Server && isServer);
			if (peers && (isServer || isClient) && !s_sendingDisabled.Contains(view.group))
			{
				if (isServer && (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered))
					s_buffer.Add(new BufferedRPC { view = view.viewID, group = view.group, sender = player, name = name, args = args });
				Send(RPCMessage(view.viewID, view.group, name, mode, args), -1);
			}
			if (here) InvokeRPC(view, name, args, player);
		}

		static Message RPCMessage(NetworkViewID view, int group, string name, RPCMode mode, object[] args)
		{
			Message m = new Message('R');
			m.w.Write(view.m_id);
			m.w.Write(view.m_owner);
			m.w.Write(group);
			m.w.Write(name);
			m.w.Write((int)mode);
			m.w.Write(args.Length);
			foreach (object a in args) WriteArg(m.w, a);
			return m;
		}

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
			// timestamp is the receiver's local time when the call runs, not the time the sender
			// sent the message as in Unity.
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


		// ---- messages

		internal class Message
		{
			internal readonly MemoryStream ms = new MemoryStream();
			internal readonly BinaryWriter w;
			internal Message(char kind) { w = new BinaryWriter(ms); w.Write((byte)kind); }
		}

		// To the server (on a client) or to every client (on the server); a group whose sending is off sends nothing.
		static void Send(Message m, int group)
		{
			if (s_sendingDisabled.Contains(group)) return;
			byte[] bytes = m.ms.ToArray();
			foreach (Peer p in s_peers) p.Send(bytes);
		}

		static void Background(ThreadStart run) { new Thread(run) { IsBackground = true }.Start(); }

		static void Accepted(TcpListener listener, TcpClient tcp)
		{
			if (listener != s_listener || s_peers.Count >= s_maxConnections) { tcp.Close(); return; }
			// Every accepted client is player 1, so two clients cannot be told apart. Unity gives
			// each connection its own index.
			Peer peer = new Peer { tcp = tcp, player = new NetworkPlayer(1) };
			s_peers.Add(peer);
			Background(peer.Read);
			foreach (BufferedRPC b in s_buffer)
				peer.Send(RPCMessage(b.view, b.group, b.name, RPCMode.OthersBuffered, b.args).ms.ToArray());
			Engine.Broadcast("OnPlayerConnected", true, peer.player);
		}

		static void Closed(Peer peer)
		{
			if (!s_peers.Contains(peer)) return;
			if (isServer)
			{
				s_peers.Remove(peer);
				peer.tcp.Close();
				Engine.Broadcast("OnPlayerDisconnected", true, peer.player);
				return;
			}
			Engine.Broadcast("OnDisconnectedFromServer", true, peer.bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
			ClearSession();
		}

		static void Receive(Peer peer, byte[] msg)
		{
			if (!s_peers.Contains(peer)) return;
			BinaryReader r = new BinaryReader(new MemoryStream(msg));
			char kind = (char)r.ReadByte();
			if (kind == 'Q') peer.bye = true;
			else if (kind == 'R')
			{
				NetworkViewID id = new NetworkViewID(r.ReadInt32(), r.ReadInt32());
				int group = r.ReadInt32();
				string name = r.ReadString();
				RPCMode mode = (RPCMode)r.ReadInt32();
				object[] args = new object[r.ReadInt32()];
				for (int i = 0; i < args.Length; i++) args[i] = ReadArg(r);
				// The server runs a client's RPC itself but never relays it to other clients. In
				// Unity, Others and All from a client also reach the other clients through the
				// server.
				if (isServer && (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered))
					s_buffer.Add(new BufferedRPC { view = id, group = group, sender = peer.player, name = name, args = args });
				NetworkView view = NetworkView.Find(id);
				if (view != null) InvokeRPC(view, name, args, peer.player);
			}
			else if (kind == 'I')
			{
				string prefabName = r.ReadString();
				Vector3 pos = ReadVector3(r);
				Quaternion rot = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				int group = r.ReadInt32();
				int[] ids = new int[r.ReadInt32()];
				for (int i = 0; i < ids.Length; i++) ids[i] = r.ReadInt32();
				int owner = r.ReadInt32();
				GameObject prefab = null;
				foreach (GameObject go in Engine.s_objects)
					if (go.m_asset && go.transform.m_parent == null && go.m_name == prefabName) { prefab = go; break; }
				if (prefab == null) { Debug.LogError("Network.Instantiate: no prefab named " + prefabName); return; }
				GameObject clone = (GameObject)Object.Instantiate(prefab, pos, rot);
				NetworkView[] views = clone.GetComponentsInChildren<NetworkView>(true);
				for (int i = 0; i < views.Length && i < ids.Length; i++)
				{
					views[i].viewID = new NetworkViewID(ids[i], owner);
					views[i].group = group;
				}
			}
			else if (kind == 'D')
			{
				NetworkView view = NetworkView.Find(new NetworkViewID(r.ReadInt32(), 0));
				if (view != null) { RemoveRPCs(view.viewID); Object.Destroy(view.gameObject); }
			}
			else if (kind == 'S')
			{
				NetworkView view = NetworkView.Find(new NetworkViewID(r.ReadInt32(), 0));
				Transform t = view != null ? view.observed as Transform : null;
				if (t == null) return;
				t.localPosition = ReadVector3(r);
				t.localScale = ReadVector3(r);
				t.localRotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			}
		}

		// At the end of each frame, the owner sends the observed Transforms of its network instantiations that changed.
		internal static void SendStates()
		{
			s_instantiated.RemoveAll(v => v.m_destroyed);
			if (s_peers.Count == 0) return;
			foreach (NetworkView view in s_instantiated)
			{
				Transform t = view.observed as Transform;
				// Only a Transform observed by this process's network instantiations is
				// synchronized, and Unreliable is sent like ReliableDeltaCompressed, only when the
				// state changed. Unity also synchronizes scene views, sends Unreliable state every
				// tick and calls OnSerializeNetworkView for an observed script.
				if (t == null || view.stateSynchronization == NetworkStateSynchronization.Off) continue;
				Message m = new Message('S');
				m.w.Write(view.viewID.m_id);
				Write(m.w, t.localPosition);
				Write(m.w, t.localScale);
				Write(m.w, t.localRotation);
				string state = Convert.ToBase64String(m.ms.ToArray());
				string last;
				if (s_sentStates.TryGetValue(view.viewID.m_id, out last) && last == state) continue;
				s_sentStates[view.viewID.m_id] = state;
				Send(m, view.group);
			}
		}

		static void Write(BinaryWriter w, Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
		static void Write(BinaryWriter w, Quaternion q) { w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
		static Vector3 ReadVector3(BinaryReader r) { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }

		// The argument types an RPC carries: int (and enums), float, bool, string, Vector3 (and Vector2), NetworkViewID.
		static void WriteArg(BinaryWriter w, object a)
		{
			// Quaternion and NetworkPlayer arguments, which Unity's RPCs can carry, throw
			// ArgumentException here.
			if (a is Enum) a = Convert.ToInt32(a, CultureInfo.InvariantCulture);
			if (a is Vector2) a = (Vector3)(Vector2)a;
			if (a is int) { w.Write('i'); w.Write((int)a); }
			else if (a is float) { w.Write('f'); w.Write((float)a); }
			else if (a is bool) { w.Write('b'); w.Write((bool)a); }
			else if (a is string) { w.Write('s'); w.Write((string)a); }
			else if (a is Vector3) { w.Write('v'); Write(w, (Vector3)a); }
			else if (a is NetworkViewID) { w.Write('n'); w.Write(((NetworkViewID)a).m_id); w.Write(((NetworkViewID)a).m_owner); }
			else throw new ArgumentException("RPC argument of type " + (a == null ? "null" : a.GetType().Name) + " can't be sent");
		}

		static object ReadArg(BinaryReader r)
		{
			switch (r.ReadChar())
			{
				case 'i': return r.ReadInt32();
				case 'f': return r.ReadSingle();
				case 'b': return r.ReadBoolean();
				case 's': return r.ReadString();
				case 'v': return ReadVector3(r);
				default: return new NetworkViewID(r.ReadInt32(), r.ReadInt32());
			}
		}

		// ---- state

		// The events of this machine, then what arrived from the network while the message queue runs.
		internal static void RunPendingEvents()
		{
			Action[] events = s_pendingEvents.ToArray();
			s_pendingEvents.Clear();
			foreach (Action e in events) Run(e);
			Action a;
			while (s_queueRunning && s_inbox.TryDequeue(out a)) Run(a);
		}

		static void Run(Action a)
		{
			try { a(); }
			catch (Exception ex) { Debug.LogException(ex); }
		}

		static void ClearSession()
		{
			s_peerType = NetworkPeerType.Disconnected;
			if (s_listener != null) s_listener.Stop();
			s_listener = null;
			s_connecting = null;
			foreach (Peer p in s_peers) p.tcp.Close();
			s_peers.Clear();
			s_buffer.Clear();
			s_sendingDisabled.Clear();
			s_sentStates.Clear();
			s_queueRunning = true;
		}

		internal static void ResetState()
		{
			ClearSession();
			s_pendingEvents.Clear();
			s_instantiated.Clear();
			s_port = 0;
			s_maxConnections = 0;
			s_nextViewID = 0;
			s_sceneViewID = 0;
			s_runtimeViewID = 0;
			s_levelPrefix = 0;
		}
	}
}
