// Stand-in for UdpKit's UdpLog: only Info is called; it writes to the console.
using System;

namespace UdpKit {
	public static class UdpLog {
		public static void Info(string format, params object[] args) {
			Console.WriteLine("[UdpKit] " + string.Format(format, args));
		}
	}
}
