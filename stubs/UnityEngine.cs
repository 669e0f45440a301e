// Stand-in for the engine's UnityEngine namespace: only Keyframe is used (a Move field).
using ProtoBuf;

namespace UnityEngine
{
	/// <summary>
	/// One key of an animation curve.
	/// </summary>
	[ProtoContract]
	public struct Keyframe
	{
		[ProtoMember(1)] public float time;
		[ProtoMember(2)] public float value;
	}
}
