/*
 * Groups ping mean, ping jitter, packet loss and UdpKit noise settings.
 */
#define USE_JSON

using UdpKit;

namespace tkd.net2
{
   public struct NetConfig
   {
      public int pingMean;
      public int pingJitter;
      public float packetLoss;
      public UdpNoise noise;
   }
}
