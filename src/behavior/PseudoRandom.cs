namespace behavior
{
	/// <summary>
	/// Xorshift128 generator: the same seed always gives the same sequence.
	/// </summary>
	public class PseudoRandom
	{
		private PseudoRandomState state;

		public PseudoRandom(uint seed)
		{
			// Spreads the seed over all four words, so near seeds give unrelated sequences and the
			// state is never all zero.
			state.x = seed;
			state.y = 1812433253u * (state.x ^ (state.x >> 30)) + 1;
			state.z = 1812433253u * (state.y ^ (state.y >> 30)) + 2;
			state.w = 1812433253u * (state.z ^ (state.z >> 30)) + 3;
		}

		/// <summary>
		/// A number from 0 to max - 1; 0 when max is 0.
		/// </summary>
		public uint Next(uint max)
		{
			if (max == 0)
				return 0;
			return NextWord() % max;
		}

		/// <summary>
		/// True with the chance's percentage: 0 never, 100 always.
		/// </summary>
		public bool Chance(tkd_ai_brain.Chance chance)
		{
			return Next(100) < chance.Value;
		}

		private uint NextWord()
		{
			uint t = state.x ^ (state.x << 11);
			state.x = state.y;
			state.y = state.z;
			state.z = state.w;
			state.w = state.w ^ (state.w >> 19) ^ t ^ (t >> 8);
			return state.w;
		}
	}
}
