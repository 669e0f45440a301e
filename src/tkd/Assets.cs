using ProtoBuf;

namespace tkd
{
	[ProtoContract]
	public class StaminaConfig
	{
		[ProtoMember(1)] public int maxAmount;
		[ProtoMember(2)] public int recoverAmountPerFrame;
		[ProtoMember(3)] public int cooldownFrames;
	}

	/// <summary>
	/// What a contact (or a miss) does to one fighter: stamina added, negative to take.
	/// </summary>
	[ProtoContract]
	public struct MoveModifiers
	{
		[ProtoMember(1)] public int stamina;
	}

	/// <summary>
	/// One animation clip: its frames, each Startup, Active or Recovery.
	/// </summary>
	[ProtoContract]
	public class Anim
	{
		[ProtoMember(1)] public string name;
		[ProtoMember(2)] public AnimFrame[] frames = new AnimFrame[0];
		/// <summary>
		/// Index of the first Active frame; the frame count when there is none.
		/// </summary>
		[ProtoMember(3)] public int firstActiveFrame;
	}

	public static class Assert
	{
		public static void True(bool condition)
		{
			if (!condition) {
				throw new SimulationSanityException("Assert.True failed");
			}
		}

		public static void NotNull(object o)
		{
			True(o != null);
		}

		public static void Null(object o)
		{
			True(o == null);
		}
	}

	public static class Version
	{
		public static string AssemblyVersion { get { return typeof(Version).Assembly.GetName().Version.ToString(); } }
		public static string BundleVersion { get { return typeof(Version).Assembly.GetName().Version.ToString(3); } }
	}
}
