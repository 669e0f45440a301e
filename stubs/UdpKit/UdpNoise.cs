// Stand-in for UdpKit's UdpNoise: NetConfig only holds a field of this type.
namespace UdpKit {
	public class UdpNoise {
	}
}
