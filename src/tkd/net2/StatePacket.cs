/*
 * Holds one frame's serialized state together with delivered and verified flags.
 */
using UdpKit;

namespace tkd.net2 {
	public class StatePacket {
		public int frame;
		public byte[] state;
		public bool delivered;
		public bool verified;
	}
}
