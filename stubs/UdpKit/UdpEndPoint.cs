// Stand-in for UdpKit's UdpIPv4Address and UdpEndPoint: an IPv4 address and a port.
using System;
using System.Net;
using System.Net.Sockets;

namespace UdpKit {
	public struct UdpIPv4Address {
		public static readonly UdpIPv4Address Any = new UdpIPv4Address(0);

		// a.b.c.d is held as a << 24 | b << 16 | c << 8 | d.
		readonly uint packed;

		UdpIPv4Address(uint packed) {
			this.packed = packed;
		}

		/// <summary>
		/// Reads dotted IPv4 text such as "127.255.255.255"; anything else throws FormatException.
		/// </summary>
		public static UdpIPv4Address Parse(string text) {
			IPAddress ip = IPAddress.Parse(text);
			if( ip.AddressFamily != AddressFamily.InterNetwork ) {
				throw new FormatException("not an IPv4 address: " + text);
			}
			return From(ip);
		}

		internal static UdpIPv4Address From(IPAddress ip) {
			if( ip.IsIPv4MappedToIPv6 ) {
				ip = ip.MapToIPv4();
			}
			byte[] b = ip.GetAddressBytes();
			return new UdpIPv4Address((uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]));
		}

		internal IPAddress ToIPAddress() {
			return new IPAddress(new byte[] { (byte)(packed >> 24), (byte)(packed >> 16), (byte)(packed >> 8), (byte)packed });
		}

		public override string ToString() {
			return string.Format("{0}.{1}.{2}.{3}", (byte)(packed >> 24), (byte)(packed >> 16), (byte)(packed >> 8), (byte)packed);
		}
	}

	public struct UdpEndPoint {
		public static readonly UdpEndPoint Any = new UdpEndPoint(UdpIPv4Address.Any, 0);

		public readonly UdpIPv4Address Address;
		public readonly ushort Port;

		public UdpEndPoint(UdpIPv4Address address, ushort port) {
			Address = address;
			Port = port;
		}

		internal static UdpEndPoint From(IPEndPoint ep) {
			return new UdpEndPoint(UdpIPv4Address.From(ep.Address), (ushort)ep.Port);
		}

		internal IPEndPoint ToIPEndPoint() {
			return new IPEndPoint(Address.ToIPAddress(), Port);
		}

		public override string ToString() {
			return Address + ":" + Port;
		}
	}
}
