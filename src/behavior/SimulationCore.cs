/*
 * Declares behavior-tree types (an interface enumerating nodes, a Fail/Success/Running result and
 * a four-word random state) and the protobuf-contracted animation structs for bones, frames and
 * avatar colliders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UdpKit;
using behavior;
using ProtoBuf;
using ProtoBuf.Meta;
#region BEHAVIOR
namespace behavior
{
	public interface ITreeIterable<T>
	{
		IEnumerable<Node<T>> Nodes { get; }
	}
	public enum Result
	{
		Fail,
		Success,
		Running
	}
	public struct PseudoRandomState
	{
		public uint x;
		public uint y;
		public uint z;
		public uint w;
	}
}
#endregion
namespace tkd
{
	[ProtoContract]public struct AnimBone
	{
		[ProtoMember(1)]public Real3 position;
		[ProtoMember(2)]public Real4 rotation;
		[ProtoMember(3)]public Real3 positionRoot;
	}
	
	[ProtoContract]public struct AnimFrame
	{
		[ProtoMember(1)]public AnimFrameMode mode;
		/// <summary>
		/// Protobuf field numbers are wire tags, so renumbering them makes earlier serialized
		/// frames read wrongly; no member of this struct uses tag 2.
		/// </summary>
		[ProtoMember(3)]public AnimBone[] bones;
		[ProtoMember(4)]public tkd.RectCollider[] colliders;
	}
	
	[ProtoContract]public enum AnimFrameMode
	{
		Startup,
		Active,
		Recovery,
	}

	[ProtoContract]
	public struct AvatarCollider
	{
		[ProtoMember(1)]public String name;
		[ProtoMember(2)]public int bone;
		[ProtoMember(3)]public Real3 offset;
		[ProtoMember(4)]public RealNumber radius;
		[ProtoMember(5)]public AvatarColliderMode mode;
	}
}
