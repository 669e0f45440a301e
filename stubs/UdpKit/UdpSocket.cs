// Stand-in for UdpKit's UdpSocket: game traffic over a LiteNetLib NetManager, LAN sessions on a shared broadcast port.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LiteNetLib;

namespace UdpKit {
	/// <summary>
	/// Everything happens on the caller's thread inside Poll: LiteNetLib's events are pumped
	/// there, LAN adverts are sent and read there, and each side's pings are answered there.
	/// </summary>
	public class UdpSocket {
		const string ConnectKey = "UdpKit";
		const uint AdvertMagic = 0x4B504455;
		const double PingInterval = 0.5;
		const double AdvertInterval = 1.0;
		// A session not heard again within this many seconds leaves the list.
		const double SessionLifetime = 5.0;

		readonly UdpConfig config;
		readonly EventBasedLiteNetListener listener = new EventBasedLiteNetListener();
		readonly Queue<UdpEvent> events = new Queue<UdpEvent>();
		readonly Dictionary<IPEndPoint, LiteConnectionRequest> requests = new Dictionary<IPEndPoint, LiteConnectionRequest>();
		readonly List<UdpConnection> connections = new List<UdpConnection>();
		readonly List<UdpSession> sessions = new List<UdpSession>();
		readonly Guid id = Guid.NewGuid();
		readonly byte[] lanBuffer = new byte[2048];
		LiteNetManager manager;
		Socket lan;
		IPEndPoint lanTarget;
		string sessionName;
		string sessionData;
		long nextAdvert;

		public UdpStreamPool StreamPool { get; }

		UdpSocket(UdpConfig config) {
			this.config = config;
			StreamPool = new UdpStreamPool();
			listener.ConnectionRequestEvent += OnConnectionRequest;
			listener.PeerConnectedEvent += OnPeerConnected;
			listener.PeerDisconnectedEvent += OnPeerDisconnected;
			listener.NetworkReceiveEvent += OnNetworkReceive;
			listener.DeliveryEvent += OnDelivered;
		}

		public static UdpSocket Create(UdpPlatformManaged platform, UdpConfig config) {
			return new UdpSocket(config);
		}

		/// <summary>
		/// Binds the game socket (port 0 picks a free one) and queues SocketStarted with the
		/// bound end point. Throws when the port cannot be bound.
		/// </summary>
		public void Start(UdpEndPoint endPoint) {
			if( manager != null ) {
				throw new InvalidOperationException("the socket was started already");
			}
			manager = new LiteNetManager(listener, null);
			manager.IPv6Enabled = false;
			manager.AutoRecycle = true;
			manager.DisconnectTimeout = config.ConnectionTimeout;
			manager.MaxConnectAttempts = config.ConnectRequestAttempts;
			manager.ReconnectDelay = config.ConnectRequestTimeout;
			if( !manager.Start(endPoint.Address.ToIPAddress(), IPAddress.IPv6Any, endPoint.Port) ) {
				manager = null;
				throw new InvalidOperationException("could not bind the game socket to " + endPoint);
			}
			Queue(UdpEventType.SocketStarted, new UdpEndPoint(endPoint.Address, (ushort)manager.LocalPort), null, null);
		}

		/// <summary>
		/// Stops the game socket (connected peers are told) and the LAN port. Events not yet
		/// polled are dropped; Poll returns false from then on.
		/// </summary>
		public void Close() {
			if( manager != null ) {
				manager.Stop();
			}
			CloseLan();
			events.Clear();
			requests.Clear();
			connections.Clear();
			sessions.Clear();
		}

		public bool Poll(out UdpEvent ev) {
			if( manager != null && manager.IsRunning ) {
				long now = Stopwatch.GetTimestamp();
				manager.PollEvents();
				foreach( UdpConnection c in connections ) {
					if( c.connected && now >= c.nextPing ) {
						c.SendPing(now);
						c.nextPing = now + Ticks(PingInterval);
					}
				}
				PumpLan(now);
			}
			if( events.Count > 0 ) {
				ev = events.Dequeue();
				return true;
			}
			ev = default(UdpEvent);
			return false;
		}

		/// <summary>
		/// Asks the socket at endPoint for a connection: Connected when it accepts,
		/// SessionConnectTimeout when it has not answered after ConnectRequestAttempts requests
		/// ConnectRequestTimeout apart, SessionConnectDenied when it refuses.
		/// </summary>
		public void Connect(UdpEndPoint endPoint) {
			LiteNetPeer peer = manager.Connect(endPoint.ToIPEndPoint(), ConnectKey);
			if( peer != null && peer.Tag == null ) {
				peer.Tag = new UdpConnection(peer, false);
			}
		}

		/// <summary>
		/// Accepts the request a SessionConnectRequest reported from endPoint.
		/// </summary>
		public void Accept(UdpEndPoint endPoint) {
			IPEndPoint key = endPoint.ToIPEndPoint();
			LiteConnectionRequest request;
			if( requests.TryGetValue(key, out request) ) {
				requests.Remove(key);
				AcceptRequest(request);
			}
		}

		/// <summary>
		/// While enabled, this socket's session (once SetSessionData is called) is sent to
		/// endPoint every second, and sessions sent there by other sockets are listed. The port of
		/// endPoint is bound shared, so every socket on the machine can listen on it.
		/// </summary>
		public void EnableLanBroadcast(UdpEndPoint endPoint, bool enabled) {
			CloseLan();
			if( !enabled ) {
				return;
			}
			lanTarget = endPoint.ToIPEndPoint();
			lan = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			lan.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			lan.EnableBroadcast = true;
			lan.Blocking = false;
			lan.Bind(new IPEndPoint(IPAddress.Any, endPoint.Port));
			nextAdvert = Stopwatch.GetTimestamp();
		}

		public void SetSessionData(string serverName, string userData) {
			sessionName = serverName;
			sessionData = userData;
			nextAdvert = Stopwatch.GetTimestamp();
		}

		/// <summary>
		/// The sessions heard on the LAN port in the last few seconds, this socket's own left out.
		/// </summary>
		public UdpSession[] GetSessions() {
			return sessions.ToArray();
		}

		public void ForgetAllSessions() {
			sessions.Clear();
		}

		void Queue(UdpEventType type, UdpEndPoint endPoint, UdpConnection connection, UdpStream stream) {
			events.Enqueue(new UdpEvent(type, endPoint, connection, stream));
		}

		static long Ticks(double seconds) {
			return (long)(seconds * Stopwatch.Frequency);
		}

		void AcceptRequest(LiteConnectionRequest request) {
			LiteNetPeer peer = request.Accept();
			if( peer != null ) {
				peer.Tag = new UdpConnection(peer, true);
			}
		}

		void OnConnectionRequest(LiteConnectionRequest request) {
			if( manager.ConnectedPeersCount >= config.ConnectionLimit ) {
				request.Reject();
				return;
			}
			if( config.AutoAcceptIncommingConnections ) {
				AcceptRequest(request);
				return;
			}
			bool known = requests.ContainsKey(request.RemoteEndPoint);
			requests[request.RemoteEndPoint] = request;
			if( !known ) {
				Queue(UdpEventType.SessionConnectRequest, UdpEndPoint.From(request.RemoteEndPoint), null, null);
			}
		}

		void OnPeerConnected(LiteNetPeer peer) {
			UdpConnection c = peer.Tag as UdpConnection;
			if( c == null ) {
				return;
			}
			c.connected = true;
			c.nextPing = Stopwatch.GetTimestamp();
			connections.Add(c);
			Queue(UdpEventType.Connected, UdpEndPoint.From(peer), c, null);
		}

		void OnPeerDisconnected(LiteNetPeer peer, DisconnectInfo info) {
			UdpConnection c = peer.Tag as UdpConnection;
			if( c == null ) {
				return;
			}
			UdpEndPoint ep = UdpEndPoint.From(peer);
			if( c.connected ) {
				c.connected = false;
				connections.Remove(c);
				Queue(UdpEventType.Disconnected, ep, c, null);
			} else if( !c.IsServer ) {
				switch( info.Reason ) {
				case DisconnectReason.ConnectionFailed: Queue(UdpEventType.SessionConnectTimeout, ep, null, null); break;
				case DisconnectReason.ConnectionRejected: Queue(UdpEventType.SessionConnectDenied, ep, null, null); break;
				default: Queue(UdpEventType.SessionConnectFailed, ep, null, null); break;
				}
			}
		}

		void OnNetworkReceive(LiteNetPeer peer, NetPacketReader reader, DeliveryMethod method) {
			UdpConnection c = peer.Tag as UdpConnection;
			if( c == null || !c.connected ) {
				return;
			}
			c.Receive(reader.GetRemainingBytesSpan(), StreamPool, s => Queue(UdpEventType.ObjectReceived, UdpEndPoint.From(peer), c, s));
		}

		void OnDelivered(LiteNetPeer peer, object userData) {
			UdpStream s = userData as UdpStream;
			if( s != null ) {
				Queue(UdpEventType.ObjectDelivered, UdpEndPoint.From(peer), peer.Tag as UdpConnection, s);
			}
		}

		void CloseLan() {
			if( lan != null ) {
				lan.Close();
				lan = null;
			}
		}

		void PumpLan(long now) {
			if( lan == null ) {
				return;
			}
			if( sessionName != null && now >= nextAdvert && manager.ConnectedPeersCount < config.ConnectionLimit ) {
				nextAdvert = now + Ticks(AdvertInterval);
				try {
					lan.SendTo(Advert(), lanTarget);
				} catch( SocketException e ) {
					UdpLog.Info("LAN advert to {0} failed: {1}", lanTarget, e.SocketErrorCode);
				}
			}
			while( lan.Available > 0 ) {
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int n;
				try {
					n = lan.ReceiveFrom(lanBuffer, ref from);
				} catch( SocketException ) {
					break;
				}
				Heard(new MemoryStream(lanBuffer, 0, n), (IPEndPoint)from, now);
			}
			sessions.RemoveAll(s => now - s.lastHeard > Ticks(SessionLifetime));
		}

		// Advert: magic, socket id, game port, name, data.
		byte[] Advert() {
			MemoryStream m = new MemoryStream();
			using( BinaryWriter w = new BinaryWriter(m, Encoding.UTF8) ) {
				w.Write(AdvertMagic);
				w.Write(id.ToByteArray());
				w.Write((ushort)manager.LocalPort);
				w.Write(sessionName);
				w.Write(sessionData ?? "");
			}
			return m.ToArray();
		}

		void Heard(MemoryStream advert, IPEndPoint from, long now) {
			Guid fromId;
			UdpEndPoint ep;
			string name;
			string data;
			try {
				using( BinaryReader r = new BinaryReader(advert, Encoding.UTF8) ) {
					if( r.ReadUInt32() != AdvertMagic ) {
						return;
					}
					fromId = new Guid(r.ReadBytes(16));
					ep = new UdpEndPoint(UdpIPv4Address.From(from.Address), r.ReadUInt16());
					name = r.ReadString();
					data = r.ReadString();
				}
			} catch( IOException ) {
				return;
			} catch( ArgumentException ) {
				return;
			}
			if( fromId == id ) {
				return;
			}
			UdpSession session = sessions.Find(s => s.id == fromId);
			if( session == null ) {
				session = new UdpSession();
				session.id = fromId;
				sessions.Add(session);
			}
			session.EndPoint = ep;
			session.Name = name;
			session.Data = data;
			session.lastHeard = now;
		}
	}
}
