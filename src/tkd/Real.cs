/*
 * Fixed-point value types for positions and colliders, serialized by protobuf. Each value holds an
 * integer raw count, and Distance stays in integers.
 */
using System;
using ProtoBuf;

namespace tkd
{
	/// <summary>
	/// Integer fixed point: 1000 raw units are 1.0 (a metre), so the simulation stays deterministic.
	/// </summary>
	[ProtoContract]
	public struct RealNumber
	{
		public const int ONE = 1000;

		[ProtoMember(1)] public int raw;

		public static explicit operator float(RealNumber r) { return r.raw / (float)ONE; }
		/// <summary>
		/// Rounds to the nearest raw unit, so 1.5f becomes 1500.
		/// </summary>
		public static explicit operator RealNumber(float f) { return new RealNumber { raw = (int)Math.Round(f * ONE) }; }
		/// <summary>
		/// The int is taken as raw units, not metres: 3 becomes 0.003.
		/// </summary>
		public static implicit operator RealNumber(int raw) { return new RealNumber { raw = raw }; }
		public static RealNumber operator +(RealNumber a, RealNumber b) { return a.raw + b.raw; }
	}

	[ProtoContract]
	public struct Real2
	{
		[ProtoMember(1)] public RealNumber x;
		[ProtoMember(2)] public RealNumber y;

		/// <summary>
		/// The arguments are raw units.
		/// </summary>
		public Real2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	[ProtoContract]
	public struct Real3
	{
		[ProtoMember(1)] public RealNumber x;
		[ProtoMember(2)] public RealNumber y;
		[ProtoMember(3)] public RealNumber z;

		/// <summary>
		/// Integer square root of the squared raw distances, so both peers get the same result.
		/// </summary>
		public static RealNumber Distance(Real3 a, Real3 b)
		{
			// Differences are taken in long so their squares fit: a 4000-raw gap squares to
			// 16,000,000.
			long dx = a.x.raw - b.x.raw, dy = a.y.raw - b.y.raw, dz = a.z.raw - b.z.raw;
			long sq = dx * dx + dy * dy + dz * dz, root = 0;
			// Bit-by-bit square root that yields the floor; dx 3000 and dy 4000 give sq 25,000,000
			// and a root of 5000.
			for (long bit = 1L << 62; bit != 0; bit >>= 2) {
				if (sq >= root + bit) {
					sq -= root + bit;
					root = (root >> 1) + bit;
				} else {
					root >>= 1;
				}
			}
			return (int)root;
		}
	}

	[ProtoContract]
	public struct Real4
	{
		[ProtoMember(1)] public RealNumber x;
		[ProtoMember(2)] public RealNumber y;
		[ProtoMember(3)] public RealNumber z;
		[ProtoMember(4)] public RealNumber w;
	}

	[ProtoContract]
	public struct Rect
	{
		[ProtoMember(1)] public Real2 center;
		[ProtoMember(2)] public Real2 size;
	}

	[ProtoContract]
	public struct RectCollider
	{
		[ProtoMember(1)] public Rect rect;
		[ProtoMember(2)] public int rotation;
		[ProtoMember(3)] public ColliderType type;
	}
}
