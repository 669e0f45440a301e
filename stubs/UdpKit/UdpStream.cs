// Stand-in for UdpKit's UdpStream and UdpStreamPool: a bit-packed buffer, pooled per socket.
using System;
using System.Collections.Generic;

namespace UdpKit {
	/// <summary>
	/// Bits are packed low bit first. Position is the cursor in bits, for writing and for reading
	/// alike; a received stream starts at 0 and can be read while bits remain.
	/// </summary>
	public class UdpStream : IDisposable {
		readonly UdpStreamPool pool;
		byte[] data = new byte[64];
		int length;
		int position;
		internal bool pooled;

		public object UserToken { get; set; }

		public int Position {
			get { return position; }
			set { position = value; }
		}

		internal int Length {
			get { return length; }
		}

		internal UdpStream(UdpStreamPool pool) {
			this.pool = pool;
		}

		public bool CanRead() {
			return position < length;
		}

		public void WriteBool(bool value) {
			WriteBits(value ? 1u : 0u, 1);
		}

		public bool ReadBool() {
			return ReadBits(1) != 0;
		}

		public void WriteInt(int value) {
			WriteBits((uint)value, 32);
		}

		public int ReadInt() {
			return (int)ReadBits(32);
		}

		public void WriteByte(byte value) {
			WriteBits(value, 8);
		}

		/// <summary>
		/// Writes the low <paramref name="bits"/> bits of value; higher bits are lost.
		/// </summary>
		public void WriteByte(byte value, int bits) {
			CheckBits(bits, 8);
			WriteBits(value, bits);
		}

		public byte ReadByte() {
			return (byte)ReadBits(8);
		}

		public byte ReadByte(int bits) {
			CheckBits(bits, 8);
			return (byte)ReadBits(bits);
		}

		/// <summary>
		/// Returns the stream to the pool it came from. Disposing twice returns it once.
		/// </summary>
		public void Dispose() {
			pool.Release(this);
		}

		internal void Reset() {
			length = 0;
			position = 0;
			UserToken = null;
		}

		/// <summary>
		/// The written bytes, the last one padded with zero bits; Length tells the exact bit count.
		/// </summary>
		internal ArraySegment<byte> Bytes {
			get { return new ArraySegment<byte>(data, 0, (length + 7) >> 3); }
		}

		internal void Load(ReadOnlySpan<byte> bytes, int bits) {
			if( bits < 0 || bits > bytes.Length * 8 ) {
				throw new ArgumentOutOfRangeException("bits");
			}
			Reset();
			Reserve(bytes.Length);
			bytes.CopyTo(data);
			length = bits;
		}

		static void CheckBits(int bits, int max) {
			if( bits < 1 || bits > max ) {
				throw new ArgumentOutOfRangeException("bits", bits, "must be 1 to " + max);
			}
		}

		void Reserve(int bytes) {
			if( bytes > data.Length ) {
				Array.Resize(ref data, Math.Max(bytes, data.Length * 2));
			}
		}

		void WriteBits(uint value, int bits) {
			Reserve((position + bits + 7) >> 3);
			for( int i = 0; i < bits; i++ ) {
				int at = position + i;
				byte mask = (byte)(1 << (at & 7));
				if( ((value >> i) & 1) != 0 ) {
					data[at >> 3] |= mask;
				} else {
					data[at >> 3] &= (byte)~mask;
				}
			}
			position += bits;
			if( position > length ) {
				length = position;
			}
		}

		uint ReadBits(int bits) {
			if( position + bits > length ) {
				throw new InvalidOperationException(string.Format("reading {0} bits at {1} passes the end of the stream ({2} bits)", bits, position, length));
			}
			uint value = 0;
			for( int i = 0; i < bits; i++ ) {
				int at = position + i;
				if( (data[at >> 3] & (1 << (at & 7))) != 0 ) {
					value |= 1u << i;
				}
			}
			position += bits;
			return value;
		}
	}

	/// <summary>
	/// Hands out empty streams and takes them back on Dispose.
	/// </summary>
	public class UdpStreamPool {
		readonly Stack<UdpStream> free = new Stack<UdpStream>();

		internal UdpStreamPool() {
		}

		public UdpStream Acquire() {
			UdpStream s = free.Count > 0 ? free.Pop() : new UdpStream(this);
			s.pooled = false;
			s.Reset();
			return s;
		}

		internal void Release(UdpStream s) {
			if( s.pooled ) {
				return;
			}
			s.pooled = true;
			s.Reset();
			free.Push(s);
		}
	}
}
