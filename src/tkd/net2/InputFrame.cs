/*
 * Serializes one frame of player input to and from a UdpKit stream, and carries prev, next and
 * list links so it can sit in an IBoltListNode list. Pack and Read pick a short or full layout
 * from input.Action. Read tests Action just after filling Byte0, so both sides take the same
 * branch only when Action is set by Byte0 alone.
 */
using UdpKit;

namespace tkd.net2 {
	internal class InputFrame : IBoltListNode {
		public int frame;
		public Input2 input;

		/// <summary>
		/// Link slots required by IBoltListNode; they are typed as object, so the list code casts
		/// them back.
		/// </summary>
		public object prev { get; set; }

		public object next { get; set; }

		public object list { get; set; }

		/// <summary>
		/// Wire layout is an int frame, the full Byte0, then Byte1 to Byte8, and Byte9 to Byte12
		/// when Action is not zero. Read mirrors this order exactly, so both methods must change
		/// together.
		/// </summary>
		public void Pack(UdpStream s) {
			s.WriteInt(frame);
			s.WriteByte(input.Byte0);
			if (input.Action == Input2.ACTION_NONE) {
				// The second argument is a bit count, so only the lowest bit of each of Byte1 to
				// Byte8 is sent, and Byte9 to Byte12 are not written.
				s.WriteByte(input.Byte1, 1);
				s.WriteByte(input.Byte2, 1);
				s.WriteByte(input.Byte3, 1);
				s.WriteByte(input.Byte4, 1);
				s.WriteByte(input.Byte5, 1);
				s.WriteByte(input.Byte6, 1);
				s.WriteByte(input.Byte7, 1);
				s.WriteByte(input.Byte8, 1);
			} else {
				s.WriteByte(input.Byte1);
				s.WriteByte(input.Byte2);
				s.WriteByte(input.Byte3);
				s.WriteByte(input.Byte4);
				s.WriteByte(input.Byte5);
				s.WriteByte(input.Byte6);
				s.WriteByte(input.Byte7);
				s.WriteByte(input.Byte8);
				s.WriteByte(input.Byte9);
				s.WriteByte(input.Byte10);
				s.WriteByte(input.Byte11);
				s.WriteByte(input.Byte12);
			}
		}

		public void Read(UdpStream s) {
			frame = s.ReadInt();
			input.Byte0 = s.ReadByte();
			// The branch depends on the Byte0 just read; reading it before Byte0 would follow the
			// previous frame's Action.
			if (input.Action == Input2.ACTION_NONE) {
				// Each call reads one bit back; Byte9 to Byte12 keep whatever value input already
				// held.
				input.Byte1 = s.ReadByte(1);
				input.Byte2 = s.ReadByte(1);
				input.Byte3 = s.ReadByte(1);
				input.Byte4 = s.ReadByte(1);
				input.Byte5 = s.ReadByte(1);
				input.Byte6 = s.ReadByte(1);
				input.Byte7 = s.ReadByte(1);
				input.Byte8 = s.ReadByte(1);
			} else {
				input.Byte1 = s.ReadByte();
				input.Byte2 = s.ReadByte();
				input.Byte3 = s.ReadByte();
				input.Byte4 = s.ReadByte();
				input.Byte5 = s.ReadByte();
				input.Byte6 = s.ReadByte();
				input.Byte7 = s.ReadByte();
				input.Byte8 = s.ReadByte();
				input.Byte9 = s.ReadByte();
				input.Byte10 = s.ReadByte();
				input.Byte11 = s.ReadByte();
				input.Byte12 = s.ReadByte();
			}
		}
	}
}
