// Stand-in for UdpKit's UdpPlatformManaged: the .NET sockets platform, which is the only one here.
namespace UdpKit {
	public class UdpPlatformManaged {
	}
}
