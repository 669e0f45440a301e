// Stand-in for UdpKit's UdpConnection: one connected peer, carried by a LiteNetLib peer.
using System;
using System.Diagnostics;
using LiteNetLib;

namespace UdpKit {
	/// <summary>
	/// Streams go out reliable but unordered; the sender gets ObjectDelivered with the stream once
	/// the peer acknowledges it.
	/// </summary>
	public class UdpConnection {
		// First byte of every message between two sockets.
		internal const byte KindObject = 0;
		internal const byte KindPing = 1;
		internal const byte KindPong = 2;

		internal readonly LiteNetPeer peer;
		internal bool connected;
		internal long nextPing;
		readonly bool isServer;
		float aliasedPing;

		internal UdpConnection(LiteNetPeer peer, bool isServer) {
			this.peer = peer;
			this.isServer = isServer;
		}

		/// <summary>
		/// True on the side that accepted the connection.
		/// </summary>
		public bool IsServer {
			get { return isServer; }
		}

		/// <summary>
		/// Round trip in seconds as LiteNetLib measures it on its own thread (whole milliseconds,
		/// so it can read 0 on loopback).
		/// </summary>
		public float NetworkPing {
			get { return peer.RoundTripTime / 1000f; }
		}

		/// <summary>
		/// Round trip in seconds of a ping that each side answers only when its game polls, so it
		/// includes the wait for the peer's next Poll. 0 until the first answer.
		/// </summary>
		public float AliasedPing {
			get { return aliasedPing; }
		}

		/// <summary>
		/// Nothing here tells the peer that the app went to the background (no caller has a
		/// member for it), so this stays false.
		/// </summary>
		public bool RemoteHasAppInBackground {
			get { return false; }
		}

		public void Send(UdpStream stream) {
			ArraySegment<byte> bytes = stream.Bytes;
			byte[] message = new byte[5 + bytes.Count];
			message[0] = KindObject;
			BitConverter.TryWriteBytes(new Span<byte>(message, 1, 4), stream.Length);
			bytes.CopyTo(message, 5);
			peer.SendWithDeliveryEvent(message, DeliveryMethod.ReliableUnordered, stream);
			// LiteNetLib sends on its next update tick; wake it now rather than up to a tick late.
			peer.NetManager.TriggerUpdate();
		}

		internal void SendPing(long now) {
			byte[] message = new byte[9];
			message[0] = KindPing;
			BitConverter.TryWriteBytes(new Span<byte>(message, 1, 8), now);
			peer.Send(message, DeliveryMethod.Unreliable);
			peer.NetManager.TriggerUpdate();
		}

		internal void Receive(ReadOnlySpan<byte> message, UdpStreamPool pool, Action<UdpStream> received) {
			if( message.Length < 1 ) {
				return;
			}
			switch( message[0] ) {
			case KindObject:
				int bits = message.Length >= 5 ? BitConverter.ToInt32(message.Slice(1, 4)) : -1;
				if( bits >= 0 && bits <= (message.Length - 5) * 8 ) {
					UdpStream s = pool.Acquire();
					s.Load(message.Slice(5), bits);
					received(s);
				}
				break;
			case KindPing:
				byte[] pong = message.ToArray();
				pong[0] = KindPong;
				peer.Send(pong, DeliveryMethod.Unreliable);
				peer.NetManager.TriggerUpdate();
				break;
			case KindPong:
				if( message.Length >= 9 ) {
					long sent = BitConverter.ToInt64(message.Slice(1, 8));
					aliasedPing = (float)((double)(Stopwatch.GetTimestamp() - sent) / Stopwatch.Frequency);
				}
				break;
			}
		}
	}
}
