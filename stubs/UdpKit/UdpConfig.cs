// Stand-in for UdpKit's UdpConfig: the settings NetGame gives a socket.
namespace UdpKit {
	/// <summary>
	/// Times are in milliseconds. PacketWindow is kept for callers only: LiteNetLib, which carries
	/// the traffic, has a fixed reliable window.
	/// </summary>
	public class UdpConfig {
		public int ConnectionLimit = 64;
		/// <summary>
		/// A connection that hears nothing from its peer for this long is closed.
		/// </summary>
		public int ConnectionTimeout = 10000;
		public int ConnectRequestAttempts = 10;
		/// <summary>
		/// Time between two connect requests; attempts times this is how long Connect waits.
		/// </summary>
		public int ConnectRequestTimeout = 500;
		public int PacketWindow = 256;
		/// <summary>
		/// When false, a request is reported as SessionConnectRequest and waits for Accept.
		/// </summary>
		public bool AutoAcceptIncommingConnections = true;
	}
}
