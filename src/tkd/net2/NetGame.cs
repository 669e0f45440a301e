/*
 * Runs a two-player networked game over a UdpKit socket and wraps a GameRunner that simulates
 * confirmed and predicted frames. Update first drains socket events, which drive a status machine:
 * Starting, Started, Connecting and Connected, with failure and Disconnected statuses. Frames are
 * stepped only once the status is Connected. Each simulated frame appends the local input to a
 * buffer and sends every input the peer has not acknowledged. Received packets acknowledge local
 * inputs, queue new remote inputs, and report the peer's predicted-frame count, which feeds the
 * simulation time scale. The gaps between arriving packets feed a QoS rating.
 */
using System;
using System.Diagnostics;
using UdpKit;
using ProtoBuf;
using ProtoBuf.Meta;

namespace tkd.net2
{
	public class NetGame : IGame, IDisposable
	{
		public const int PACKET_RATE = 60;
		/// <summary>
		/// At 60 packets per second this is about 0.01667 seconds; PingFrames uses it to turn ping
		/// into a number of frames.
		/// </summary>
		public const double PACKET_INTERVAL = 1.0/PACKET_RATE;
		
		public static TypeModel TypeModelSerializer;

		// Network	
		private double netSendAcc = 0.0;
		private UdpConfig netConfig;
		private UdpSocket netSocket;
		private UdpConnection netConnection;
		private Stopwatch netStopwatch;
		/// <summary>
		/// Stores the milliseconds between successive remote input packets, up to PACKET_RATE
		/// entries, and CalculateQoS averages them.
		/// </summary>
		private RingBuffer<int> netPacketTimes;
		/// <summary>
		/// Each entry is the stream position of one sent packet, and the entries are summed into
		/// BytesPerSecond when the buffer fills.
		/// </summary>
		private RingBuffer<int> netPacketSizes;
		StatePacket[] localState = new StatePacket[ 20000 ];
		StatePacket[] remoteState = new StatePacket[ 20000 ];
		/// <summary>
		/// Tracks the highest remote input frame accepted so far. RecvRemoteInput drops any frame
		/// that is not above it, so remote frames at or below 59 are never queued, and this value
		/// is sent back to the peer as an acknowledgement.
		/// </summary>
		int remoteInputMaxFrameReceived = 59;
		/// <summary>
		/// Takes the frame of each local input that is removed after the peer acknowledges it.
		/// </summary>
		int localInputMaxFrameConfirmed = 59;
		public StateEventsCallback StateSimulatedCallback
		{
			get { return gameRunner.StateSimulated; }
			set { gameRunner.StateSimulated = value; }
		}
		public Action<World> StateConfirmedCallback { get; set; }
		public Action<NetGameStatus> StateChanged { get; set; }
		public NetGameStatus NetworkStatus { get; private set; }
		public NetGameQoS NetworkQoS { get; private set; }
		/// <summary>
		/// Holds the value the peer reports in every input packet; UpdateTimeScale compares it with
		/// the local prediction depth.
		/// </summary>
		public int RemotePredictedFrames { get; private set; }
		public int LocalPredictedFrames { get { return gameRunner.PredictedFrameCount; } }
		public World ConfirmedState { get { return gameRunner.ConfirmedState; } }
		public World PredictedState { get { return gameRunner.PredictedState; } }
		public UdpSession[] Sessions { get { return netSocket == null ? new UdpSession[0] : netSocket.GetSessions(); } }
		public int LocalPlayerIndex
		{
			get
			{
				Assert.True(NetworkStatus == NetGameStatus.Connected);
				Assert.NotNull(netConnection);
				// The server is player 0 and the client is player 1. Both peers derive opposite
				// indices from the same connection role, and a read before Connected fails the
				// asserts.
				return netConnection.IsServer ? 0 : 1;
			}
		}
		public int RemotePlayerIndex
		{
			get
			{
				Assert.True(NetworkStatus == NetGameStatus.Connected);
				Assert.NotNull(netConnection);
				return netConnection.IsServer ? 1 : 0;
			}
		}

		// Game
		GameRunner gameRunner;
		GameConfig gameConfig;
		/// <summary>
		/// Holds local inputs not yet acknowledged by the peer, oldest first. Every send includes
		/// all of them, so one lost packet is covered by the next.
		/// </summary>
		BoltDoubleList<InputFrame> localInputBuffer;
		/// <summary>
		/// Holds received remote inputs that are not yet simulated, in ascending frame order,
		/// because only frames above remoteInputMaxFrameReceived are appended.
		/// </summary>
		BoltDoubleList<InputFrame> remoteInputBuffer;

		// Packet info
		public static int LocalPacketInterval = 0;
		/// <summary>
		/// Static, so it is shared by all instances; it holds the input count of the most recent
		/// outgoing packet.
		/// </summary>
		public static int LocalPacketInputCount = 0;

		public NetGame(GameConfig config, NetConfig netCfg)
		{
			gameConfig = config;
			gameRunner = new GameRunner(config);
			// Goes through StateConfirmed, so StateConfirmedCallback can be replaced at any time
			// without touching the runner.
			gameRunner.StateConfirmed = StateConfirmed;
			localInputBuffer = new BoltDoubleList<InputFrame>();
			remoteInputBuffer = new BoltDoubleList<InputFrame>();

			// Create netConfig
			netConfig = new UdpConfig();
			netConfig.ConnectionLimit = 1;
			netConfig.ConnectionTimeout = 30000;
			netConfig.ConnectRequestAttempts = 50;
			netConfig.ConnectRequestTimeout = 250;
			netConfig.PacketWindow = 1024;
			// With auto-accept off, a peer's request arrives as SessionConnectRequest.
			// HandleNetworkEvent accepts it only while Started with no connection, which keeps the
			// game to a single peer.
			netConfig.AutoAcceptIncommingConnections = false;

			// Create the socket
			netSocket = UdpSocket.Create(new UdpPlatformManaged(), netConfig);
			// The SocketStarted event arrives later through PollNetwork and moves the status from
			// Starting to Started.
			netSocket.Start(UdpEndPoint.Any);

			// Create a netStopwatch
			netStopwatch = new Stopwatch();
			// Stays stopped, so ElapsedMilliseconds reads 0 and CalculateQoS reports Smooth until
			// the first remote input starts it.
			netStopwatch.Stop();
			netPacketTimes = new RingBuffer<int>(PACKET_RATE);
			netPacketTimes.autofree = true;
			netPacketSizes = new RingBuffer<int>(PACKET_RATE);
			netPacketSizes.autofree = false;

			// Update state
			NetworkStatus = NetGameStatus.Starting;
		}

		public void Update(double time, Input2 localInput)
		{
			// Poll network
			PollNetwork();
			
			// Before a connection exists only network events are handled; no frame is simulated
			// and no input is sent.
			if( NetworkStatus == NetGameStatus.Connected )
			{
				// Update game
				UpdateGame(time,localInput);

				// Send states (or batch) when time comes
				SendStatePacket();
			}
		}

		public void Update(double time, Input2 player0, Input2 player1)
		{
			throw new NotSupportedException("multiplayer does not support input from both players");
		}

		public void Dispose()
		{
			netSocket.Close();
		}

		[Conditional("EnableVerifyStates")]
		private void VerifyStates()
		{
			for( int ss = 0; ss < localState.Length; ss++ )
			{
				if( localState[ss] != null && remoteState[ss] != null )
				{
					StatePacket local = localState[ss];
					StatePacket remote = remoteState[ss];
					if( !local.verified )
					{
						int index = 0;
						while( index < State.Size )
						{
							index++;
						}
						local.verified = true;
						remote.verified = true;
					}
				}
			}
		}

		/// <summary>
		/// Passes only the World of the confirmed simulation state to the public callback.
		/// </summary>
		private void StateConfirmed(GameRunner.SimulationState s)
		{
			if( StateConfirmedCallback != null )
			{
				StateConfirmedCallback(s.GameState);
			}
		}

		private bool HasRemoteInputForFrame(int frameNumber, out Input2 input)
		{
			// Returns the oldest buffered remote input whenever one exists; the buffer is filled
			// in ascending frame order.
			if (this.remoteInputBuffer.count > 0) {
				input = this.remoteInputBuffer.first.input;
				return true;
			} else {
				input = default(Input2);
				return false;
			}
		}

		private void UpdateTimeScale()
		{
			double origTimeScale = gameRunner.TimeScale;
			int predFrames = gameRunner.PredictedFrameCount;

			// Checks run from deepest prediction down. At 25 or more frames time freezes, at 16–24
			// the scale is 0.9 and at 11–15 it is 0.95. Below 2 frames the scale is 1.5 while more
			// than one remote input waits, so the backlog drains. Otherwise the scale is 0.95 when
			// running at least 4 frames ahead of the peer (for example 6 local against 2 remote),
			// else 1.0.
			if( predFrames >= 25 )
			{
				// Emergency mode
				gameRunner.TimeScale = 0.0;
			}
			else if( predFrames > 15 )
			{
				gameRunner.TimeScale = 0.9;
			}
			else if( predFrames > 10 )
			{
				gameRunner.TimeScale = 0.95;
			}
			else if( predFrames < 2 )
			{
				if( remoteInputBuffer.count > 1 )
				{
					gameRunner.TimeScale = 1.5;
				}
				else
				{
					gameRunner.TimeScale = 1.0;
				}
			}
			else if( predFrames >= RemotePredictedFrames + 4 )
			{
				gameRunner.TimeScale = 0.95;
			}
			else
			{
				gameRunner.TimeScale = 1.0;
			}
			
			// Logs only on a change, so the log shows transitions instead of one line per update.
			if( gameRunner.TimeScale != origTimeScale )
			{
				UdpLog.Info("TimeScale is now {0} / Predicted Frames: {1}",gameRunner.TimeScale,predFrames);
			}
		}

		private void PushLocalInput(Input2 localInput)
		{
			// Tags the input with the runner's SimulationFrame at push time; the peer uses that
			// frame to skip inputs it has already received.
			localInputBuffer.AddLast(new InputFrame()
			                         {
				frame = gameRunner.SimulationFrame,
				input = localInput
			});

			// Each simulated frame therefore sends one input packet carrying every unacknowledged
			// local input.
			SendLocalInput();
		}

		private void UpdateGame(double time, Input2 localInput)
		{
			// Increase send acc
			netSendAcc += time;

			// Update time scale given predicted frames
			UpdateTimeScale();

			// Let game runner adjust acc and step
			gameRunner.AccumulateTime(time);
			
			// Execute Updates
			while(gameRunner.CanSimulate)
			{				
				Input2 remoteInput;
				// With a remote input, the frame is simulated for both players and that input is
				// consumed. Otherwise the remote side is predicted and the frame stays
				// unconfirmed.
				if( HasRemoteInputForFrame( gameRunner.NextSimulationFrame, out remoteInput ) )
				{
					// We simulate always the last state, predicted included
					if( gameRunner.SimulateNextFrame( localInput, remoteInput, LocalPlayerIndex, RemotePlayerIndex ) )
					{
						// Push local input
						PushLocalInput (localInput);

						// Remove remote input
						remoteInputBuffer.RemoveFirst ();
					}
					else
					{
						break;
					}
				}
				else
				{
					if( gameRunner.SimulateNextFramePredicted( localInput, LocalPlayerIndex ) )
					{
						// Push local input
						PushLocalInput (localInput);
					}
					else
					{
						break;
					}
				}
			}
		}

		// -----------------------------------

		public int PingFrames
		{
			get
			{
				// Needs a live connection. For example, a NetworkPing of 0.05 gives 0.05 / 0.01667
				// = 3, plus one is 4, and the result is capped at 10.
				int predFrames = (int)(netConnection.NetworkPing/PACKET_INTERVAL);
				predFrames ++;
				predFrames = Math.Min(predFrames, 10);
				return predFrames;
			}
		}

		public int BytesPerSecond { get; private set; }

		public float NetworkPing { get { return netConnection != null? netConnection.NetworkPing : 0.0f; } }
		public float AliasedPing { get { return netConnection != null? netConnection.AliasedPing : 0.0f; } }
		public bool IsHost { get { return netConnection != null && netConnection.IsServer; } }

		public void ForgetSessions()
		{
			netSocket.ForgetAllSessions ();
		}
		
		/// <summary>
		/// Tries a connection to the given session
		/// NetGameStatus.Connecting will be sent in this function
		/// </summary>
		public void JoinSession(UdpSession session)
		{
			// Signal connecting
			ChangeStatus(NetGameStatus.Connecting);

			// Connect
			netSocket.Connect(session.EndPoint);
		}

		/// <summary>
		/// Enables LAN broadcasting and publishes the session data of this device
		/// </summary>
		public void FindSessions(string deviceName, bool hasPremium, int playedGames, UdpIPv4Address broadcastAddress)
		{
			// enable broadcasting
			netSocket.EnableLanBroadcast(new UdpEndPoint(broadcastAddress,45000), true);

			// set session data
			netSocket.SetSessionData(deviceName,
			                         string.Format("{0}##{1}##{2}##{3}", Version.AssemblyVersion, Version.BundleVersion, hasPremium, playedGames));
		}

		/// <summary>
		/// Update all network events available, and process them
		/// </summary>
		private void PollNetwork()
		{
			// Relies on NetGameStatus declaration order: every state up to and including Connected
			// is polled; only Disconnected, after it, is not.
			if( NetworkStatus <= NetGameStatus.Connected )
			{
				UdpEvent udpEvent;
				// Drains every queued event before QoS is computed, so QoS sees the packet gaps
				// recorded in this update.
				while(netSocket.Poll(out udpEvent))
				{
					HandleNetworkEvent( udpEvent );
				}
				CalculateQoS();
			}
			else
			{
				// Once the status is Disconnected, events are no longer read and QoS is forced to
				// Unknown.
				NetworkQoS = NetGameQoS.Unknown;
			}
		}

		private void HandleNetworkEvent( UdpEvent ev )
		{
			switch(ev.EventType)
			{
			case UdpEventType.Disconnected: OnDisconnected( ev ); break;
			case UdpEventType.ObjectReceived: 
				// The first bool marks the packet kind and matches the true that SendLocalInput
				// writes first; false goes to RecvStatePacket.
				bool isInput = ev.Stream.ReadBool();
				if( isInput )
				{
					RecvRemoteInput(ev.Stream,ev.Connection);
				}
				else
				{
					RecvStatePacket(ev.Stream,ev.Connection);
				}
				break;
			case UdpEventType.Connected: OnConnected( ev ); break;
			case UdpEventType.SessionConnectRequest: // when a client send a Connect
				// Ignores requests that arrive before the socket has started, while connecting or
				// connected, or from a second peer.
				if( NetworkStatus == NetGameStatus.Started && netConnection == null )
				{
					// Signal that is connecting
					ChangeStatus(NetGameStatus.Connecting);

					// Accept the connection, so the we'll get a Connected event
					netSocket.Accept(ev.EndPoint);
				}
				break;
			case UdpEventType.SessionConnectFailed: // this is client
			case UdpEventType.SessionConnectTimeout: // this is client
				// Signal that the client failed to connect (handshake failed)
				ChangeStatus(NetGameStatus.ConnectingFailed);
				break;
			case UdpEventType.SessionConnectResolveFailed: // sent to the client
			case UdpEventType.SessionConnectDenied: // sent to the client
				// Signal that the server denied the client (handshake failed)
				ChangeStatus(NetGameStatus.HandshakeFailed);
				break;
			case UdpEventType.SocketStarted: OnSocketStarted( ev ); break;

			// cleanup
			case UdpEventType.ObjectNotDelivered:
			case UdpEventType.ObjectNotDeliveredCompressionError:
			case UdpEventType.ObjectSendFailed:
				// cleanup
				ev.Stream.UserToken = null;
				// Streams acquired from StreamPool in SendLocalInput are disposed here when
				// delivery fails, after their UserToken is cleared.
				ev.Stream.Dispose();
				break;
			case UdpEventType.ObjectDelivered: 
				// Only streams tagged with a StatePacket get marked delivered; SendLocalInput sets
				// no token on input streams.
				if( ev.Stream.UserToken != null )
				{
					(ev.Stream.UserToken as StatePacket).delivered = true;
				}
				ev.Stream.UserToken = null;
				ev.Stream.Dispose();
				break;

			// These shouldn't never happend
			case UdpEventType.ObjectNotSendBadRoute: break;
			case UdpEventType.SendBadRouteCloningFail: break;
			case UdpEventType.SendBadRouteCloningSuccess: break;
			case UdpEventType.DisconnectDenied: break;
			case UdpEventType.ObjectReliableOverflow: break;
			case UdpEventType.ObjectUnreliableOverflow: break;
			case UdpEventType.SendBadRouteMaxSend: break;
			case UdpEventType.ConnectionLimitReached: break;
			case UdpEventType.SocketConnectPending: break;
			case UdpEventType.SocketReused: break;
			case UdpEventType.CloseTimeout: break;  // we can ignore this
			case UdpEventType.SessionListReceived: break;
			}
		}

		private void OnSocketStarted( UdpEvent ev )
		{
			// Change state
			ChangeStatus(NetGameStatus.Started);
		}

		private void OnConnected( UdpEvent ev )
		{
			// A Connected event while a connection is held fails this assert, so at most one
			// connection is kept.
			Assert.Null(netConnection);
			netConnection = ev.Connection;

			// Change state
			ChangeStatus(NetGameStatus.Connected);
		}

		private void OnDisconnected( UdpEvent ev )
		{
			Assert.NotNull(netConnection);
			netConnection = null;
			// The status then becomes Disconnected, which stops PollNetwork from reading the
			// closed socket.
			netSocket.Close();

			// Change state
			ChangeStatus(NetGameStatus.Disconnected);
		}

		private void ChangeStatus(NetGameStatus state)
		{
			// verify
			switch(state)
			{
			// Each target status asserts its single allowed predecessor; any status not listed
			// here is set without a check.
			case NetGameStatus.Started: Assert.True(NetworkStatus == NetGameStatus.Starting); break;
			case NetGameStatus.StartFailed: Assert.True(NetworkStatus == NetGameStatus.Starting); break;
			case NetGameStatus.Connecting: Assert.True(NetworkStatus == NetGameStatus.Started); break;
			case NetGameStatus.HandshakeFailed: Assert.True(NetworkStatus == NetGameStatus.Connecting); break;
			case NetGameStatus.ConnectingFailed: Assert.True(NetworkStatus == NetGameStatus.Connecting); break;
			case NetGameStatus.Connected: Assert.True(NetworkStatus == NetGameStatus.Connecting); break;
			case NetGameStatus.Disconnected: Assert.True(NetworkStatus == NetGameStatus.Connected);  break;
			}

			// log
			UdpLog.Info("NETWORK STATE: {0}",state);

			// Update status
			NetworkStatus = state;

			if( StateChanged != null )
			{
				StateChanged(NetworkStatus);
			}
		}
		
		
		private void CalculateQoS()
		{
			// Accumulate packet times
			NetGameQoS qos = NetGameQoS.Unknown;
			if( NetworkStatus == NetGameStatus.Connected )
			{
				// A peer reporting its app in the background overrides the timing-based ratings.
				if( netConnection.RemoteHasAppInBackground )
				{
					qos = NetGameQoS.Background;
				}
				else
				{
					int measurePacketTime = (int)netStopwatch.ElapsedMilliseconds;
					// Integer division gives 1000/60 = 16 ms, so the Jittery threshold is 16 *
					// 1.25 = 20 ms.
					int intendedFrameTime = 1000/PACKET_RATE;
					if( measurePacketTime > 2000 ) // 2 second delay will always be unstable!
					{
						qos = NetGameQoS.Unstable;
					}
					else
					{
						// average the current delay with the last 
						// few packet times
						int avgPacketTime = (int)netStopwatch.ElapsedMilliseconds;
						if( netPacketTimes.count > 0 )
						{
							for( int ss = 0; ss < Math.Min(3, netPacketTimes.count); ss++ )
							{
								avgPacketTime += netPacketTimes[ss];
							}
							avgPacketTime /= Math.Min(3,netPacketTimes.count) + 1;
						}
						if( avgPacketTime > intendedFrameTime * 1.25f )
						{
							qos = NetGameQoS.Jittery;
						} 
						else 
						{
							qos = NetGameQoS.Smooth;
						}
					}
				}
			}
			NetworkQoS = qos;
		}

		private void SendLocalInput()
		{
			// Get stream
			UdpStream s = netSocket.StreamPool.Acquire();
			// The layout is the input marker, the local predicted-frame count, the highest remote
			// frame received as an acknowledgement, the input count, then each InputFrame.
			// RecvRemoteInput reads the same order after the marker.
			s.WriteBool(true);
			
			// Frame
			s.WriteInt(this.gameRunner.PredictedFrameCount);
			s.WriteInt(this.remoteInputMaxFrameReceived);
			
			// Number of frames
			s.WriteInt(this.localInputBuffer.count);
			LocalPacketInputCount = this.localInputBuffer.count;
			if (this.localInputBuffer.count > 0) {
				foreach (InputFrame frame in this.localInputBuffer) {
					frame.Pack (s);
				}
			}

			// After PACKET_RATE sends, each size is shifted right by 3 and summed; for example, 60
			// packets at 800 give 60 * 100 = 6000. The buffer then starts over.
			netPacketSizes.Enqueue(s.Position);
			if( netPacketSizes.full )
			{
				this.BytesPerSecond = 0;
				for( int ss = 0; ss < netPacketSizes.count; ss++ )
				{
					this.BytesPerSecond += netPacketSizes[ss]>>3; // to bytes
				}
				netPacketSizes.Clear();
			}

			// Send
			netConnection.Send( s );
		}

		private void RecvRemoteInput(UdpStream s, UdpConnection c)
		{
			// Measures the gap between consecutive input packets; the reset and restart make
			// CalculateQoS read the time since this packet.
			netStopwatch.Stop();
			netPacketTimes.Enqueue((int)netStopwatch.ElapsedMilliseconds);
			netStopwatch.Reset();
			netStopwatch.Start();

			// Parse
			RemotePredictedFrames = s.ReadInt();
			// The peer's acknowledgement drops the confirmed local inputs, so later packets stop
			// resending them.
			ConfirmLocalInputs(s.ReadInt());

			int numFrames = s.ReadInt();
			// CanRead stops reading when the stream runs out, even if fewer frames arrived than
			// were announced.
			for(int ss = 0; ss < numFrames && s.CanRead(); ss++)
			{
				InputFrame frame = new InputFrame();
				frame.Read(s);

				// Inputs resent across packets are accepted once. For example, with a max of 61, a
				// packet holding 60, 61 and 62 appends only 62.
				if( frame.frame > remoteInputMaxFrameReceived )
				{
					remoteInputBuffer.AddLast(frame);
					remoteInputMaxFrameReceived = frame.frame; 
				}
			}

			// Purge current frames from remote input if we already simulated them
			while( remoteInputBuffer.count > 0 && remoteInputBuffer.first.frame <= gameRunner.SimulationFrame )
			{
				InputFrame removed = remoteInputBuffer.RemoveFirst();
				gameRunner.ConfirmInput(removed.frame,RemotePlayerIndex,removed.input);
			}
		}

		private void ConfirmLocalInputs(int remoteReceivedFrame)
		{
			// Removes each buffered local input up to the acknowledged frame. For example, an
			// acknowledgement of 63 with 62, 63 and 64 buffered leaves only 64.
			while( localInputBuffer.count > 0 && localInputBuffer.first.frame <= remoteReceivedFrame) 
			{
				localInputMaxFrameConfirmed = localInputBuffer.RemoveFirst().frame;
			}
		}

		// -----------------------------------

		private void SendStatePacket()
		{
		}

		private void RecvStatePacket(UdpStream s, UdpConnection c)
		{
			throw new NotSupportedException();
		}
	}
}
