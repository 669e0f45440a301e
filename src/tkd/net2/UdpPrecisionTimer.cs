/*
 * Returns the milliseconds elapsed since the class's static fields were initialized, computed from
 * Stopwatch ticks and truncated to uint.
 */
using System.Diagnostics;

namespace tkd.net2
{
	class UdpPrecisionTimer
	{
		static readonly long start = Stopwatch.GetTimestamp();
		static readonly double freq = 1.0 / Stopwatch.Frequency;
		internal static uint GetCurrentTime() {
			var now = Stopwatch.GetTimestamp() - start;
			var seconds = now * freq;
			return (uint)( seconds * 1000 );
		}
	}
}
