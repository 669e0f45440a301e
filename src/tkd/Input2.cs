/*
 * Packs one player's input for a frame into thirteen bytes. Byte0 holds the action code, and the
 * bytes after it mean different things per action, so Avatar, Arena, Dance, Power0, Name and
 * ButtonForward all share Byte1. Explicit layout fixes each byte's offset. Equality compares Byte0
 * through Byte8 only.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace tkd
{
	[StructLayout(LayoutKind.Explicit)]
	public struct Input2
	{
		public const byte ACTION_NONE         = 0;
    
		public const byte ACTION_PAUSE        = 1;
    
		public const byte ACTION_SELECT_NAME  = 50;
		public const byte ACTION_SELECT_AVATAR= 51;
		public const byte ACTION_SELECT_POWERS= 52;
		public const byte ACTION_SELECT_ARENA = 53;
		public const byte ACTION_SELECT_DANCE = 54;
    
		public const byte ACTION_GOTO_SELECT  = 100;
		public const byte ACTION_GOTO_LOAD    = 101;
		public const byte ACTION_GOTO_INTRO   = 102;
    
		public const byte ACTION_GOTO_SCORE    = 104;
    
    
		[FieldOffset(0)] public byte Byte0;
		[FieldOffset(1)] public byte Byte1;
		[FieldOffset(2)] public byte Byte2;
		[FieldOffset(3)] public byte Byte3;
		[FieldOffset(4)] public byte Byte4;
		[FieldOffset(5)] public byte Byte5;
		[FieldOffset(6)] public byte Byte6;
		[FieldOffset(7)] public byte Byte7;
		[FieldOffset(8)] public byte Byte8;
		[FieldOffset(9)] public byte Byte9;
		[FieldOffset(10)] public byte Byte10;
		[FieldOffset(11)] public byte Byte11;
		[FieldOffset(12)] public byte Byte12;


		public byte Action
		{
			get { return Byte0; }
			set { Byte0 = value; }
		}
    
		public byte Avatar
		{
			get { return Byte1; }
			set { Byte1 = value; }
		}
    
		public byte Arena
		{
			get { return Byte1; }
			set { Byte1 = value; }
		}
    
		public byte Dance
		{
			get { return Byte1; }
			set { Byte1 = value; }
		}
    
		public string Name
		{
			get 
			{ 
				// Reads all twelve name bytes, so a name shorter than twelve comes back with
				// trailing spaces, and bytes above 127 decode as '?'.
				return Encoding.ASCII.GetString(new byte[]{Byte1, Byte2, Byte3, Byte4, Byte5, Byte6, Byte7, Byte8, Byte9, Byte10, Byte11, Byte12});
			}

			set
			{
            
				// Characters outside ASCII encode as '?', and a null value throws.
				var blob = Encoding.ASCII.GetBytes(value);
         
				int orgLen = blob.Length;
           
				// Short names are padded with spaces to twelve bytes, e.g. "Kim" plus nine spaces;
				// an empty name gives twelve spaces. Longer names keep only their first twelve
				// bytes.
				if (orgLen < 12)
				{
					System.Array.Resize<byte>(ref blob, 12);
					for (int i = orgLen; i < 12; ++i)
					{
						blob[i] = 32;
					}
				}
                
				Byte1 = blob[0];
				Byte2 = blob[1];
				Byte3 = blob[2];
				Byte4 = blob[3];
				Byte5 = blob[4];
				Byte6 = blob[5];
				Byte7 = blob[6];
				Byte8 = blob[7];
				Byte9 = blob[8];
				Byte10= blob[9];
				Byte11= blob[10];
				Byte12= blob[11];
			}
		}


		public byte Power0
		{
			get { return Byte1; }
			set { Byte1 = value; }
		}

		public byte Power1
		{
			get { return Byte2; }
			set { Byte2 = value; }
		}

		public byte Power2
		{
			get { return Byte3; }
			set { Byte3 = value; }
		}

		public bool ButtonForward
		{
			// Reads true only when the byte is exactly 1, so any other nonzero value reads false;
			// the setters always write 0 or 1.
			get { return Byte1 == 1; }
			set { Byte1 = (byte)(value ? 1 : 0); }
		}

		public bool ButtonBackward
		{
			get { return Byte2 == 1; }
			set { Byte2 = (byte)(value ? 1 : 0); }
		}

		public bool ButtonBlock
		{
			get { return Byte3 == 1; }
			set { Byte3 = (byte)(value ? 1 : 0); }
		}

		public bool ButtonLow
		{
			get { return Byte4 == 1; }
			set { Byte4 = (byte)(value ? 1 : 0); }
		}

		public bool ButtonHigh
		{
			get { return Byte5 == 1; }
			set { Byte5 = (byte)(value ? 1 : 0); }
		}

		public bool ButtonPower 
		{
			get { return Byte6 == 1; }
			set { Byte6 = (byte)(value ? 1 : 0); }
		}

		/// <summary>
		/// Compare inputs
		/// </summary>
		public static bool operator == (Input2 a, Input2 b)
		{
			return AreEqual(a, b);
		}

		/// <summary>
		/// Compare inputs
		/// </summary>
		public static bool operator != (Input2 a, Input2 b)
		{
			return !AreEqual(a, b);
		}

		/// <summary>
		/// Compare inputs
		/// </summary>
		private static bool AreEqual(Input2 a, Input2 b)
		{
			// Byte9 through Byte12 are not compared, so two inputs that differ only in the last
			// four name bytes count as equal.
			return a.Byte0 == b.Byte0 &&
				   a.Byte1 == b.Byte1 &&
				   a.Byte2 == b.Byte2 &&
				   a.Byte3 == b.Byte3 &&
				   a.Byte4 == b.Byte4 &&
				   a.Byte5 == b.Byte5 &&
				   a.Byte6 == b.Byte6 &&
				   a.Byte7 == b.Byte7 &&
				   a.Byte8 == b.Byte8;
		}
	}
}
