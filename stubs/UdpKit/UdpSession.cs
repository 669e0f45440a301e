// Stand-in for UdpKit's UdpSession: a session heard on the LAN broadcast port.
using System;

namespace UdpKit {
	/// <summary>
	/// Name and Data are what the advertiser gave SetSessionData; EndPoint is its game socket,
	/// the one to Connect to.
	/// </summary>
	public class UdpSession {
		public UdpEndPoint EndPoint { get; internal set; }
		public string Name { get; internal set; }
		public string Data { get; internal set; }

		internal Guid id;
		internal long lastHeard;
	}
}
