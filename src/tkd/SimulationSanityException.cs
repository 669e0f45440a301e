using System;

namespace tkd
{
	/// <summary>
	/// Sanity exception for simulation
	/// </summary>
	public class SimulationSanityException : Exception
	{
		/// <summary>
		/// Thrown when the simulation breaks one of its own rules.
		/// </summary>
		public SimulationSanityException() { }
		public SimulationSanityException(string msg) : base(msg) { }
	}
}
