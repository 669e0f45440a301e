/*
 * Throws SimulationSanityException when a condition is false. Each overload is conditional, so
 * calls and their arguments are dropped unless the calling code defines EnableSanityCheck.
 */
namespace tkd
{
	public static class Sanity
	{
		[System.Diagnostics.Conditional("EnableSanityCheck")]
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				throw new SimulationSanityException();
			}
		}

		[System.Diagnostics.Conditional("EnableSanityCheck")]
		public static void Assert(bool condition, string error) 
		{
			if (!condition)
			{
				throw new SimulationSanityException(error);
			}
		}

		[System.Diagnostics.Conditional("EnableSanityCheck")]
		public static void Assert(bool condition, string expression, string error, params object[] args)
		{
			if (!condition)
			{
				// Formats args into error, then prefixes the expression, e.g. "SOURCE: x > 0,
				// EVAL: x was -1".
				throw new SimulationSanityException(string.Format("SOURCE: {0}, EVAL: {1}", expression, string.Format(error, args)));
			}
		}
	}
}
