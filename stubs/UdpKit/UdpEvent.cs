// Stand-in for UdpKit's UdpEvent and UdpEventType: what UdpSocket.Poll hands out.
namespace UdpKit {
	/// <summary>
	/// Every kind NetGame's switch names. This stand-in raises SocketStarted,
	/// SessionConnectRequest, Connected, SessionConnectTimeout, SessionConnectDenied,
	/// SessionConnectFailed, ObjectReceived, ObjectDelivered and Disconnected.
	/// </summary>
	public enum UdpEventType {
		SocketStarted,
		SocketConnectPending,
		SocketReused,
		SessionListReceived,
		SessionConnectRequest,
		SessionConnectFailed,
		SessionConnectTimeout,
		SessionConnectResolveFailed,
		SessionConnectDenied,
		ConnectionLimitReached,
		Connected,
		Disconnected,
		DisconnectDenied,
		CloseTimeout,
		ObjectReceived,
		ObjectDelivered,
		ObjectNotDelivered,
		ObjectNotDeliveredCompressionError,
		ObjectSendFailed,
		ObjectNotSendBadRoute,
		ObjectReliableOverflow,
		ObjectUnreliableOverflow,
		SendBadRouteCloningFail,
		SendBadRouteCloningSuccess,
		SendBadRouteMaxSend
	}

	/// <summary>
	/// EndPoint is the remote side (for SocketStarted, the socket's own bound end point);
	/// Connection and Stream are set for the kinds that have them.
	/// </summary>
	public struct UdpEvent {
		public UdpEventType EventType { get; }
		public UdpEndPoint EndPoint { get; }
		public UdpConnection Connection { get; }
		public UdpStream Stream { get; }

		internal UdpEvent(UdpEventType eventType, UdpEndPoint endPoint, UdpConnection connection, UdpStream stream) {
			EventType = eventType;
			EndPoint = endPoint;
			Connection = connection;
			Stream = stream;
		}
	}
}
