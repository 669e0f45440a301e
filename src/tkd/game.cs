/*
 * Declares the game interface, with predicted and confirmed World states, callbacks and Update
 * overloads for one or two inputs, plus protobuf-serialized move, collider, button and phase
 * types.
 */
using System;
using ProtoBuf;

using State=tkd.State;

namespace tkd
{
public delegate void DrawSphere(Real3 center, RealNumber origin);

public interface IGame : IDisposable
{
   World PredictedState {get;}
   World ConfirmedState {get;}
   Action<World> StateConfirmedCallback {get;set;}
   StateEventsCallback StateSimulatedCallback {get;set;}
   void Update(double time, Input2 localInput);
   void Update(double time, Input2 p0, Input2 p1);
}

public delegate void StateEventsCallback(World s, State.Arena.Event[] oldEvents);

/// <summary>
/// ProtoMember numbers are the serialized field tags, so they must stay unchanged for stored or
/// sent data to keep reading.
/// </summary>
[ProtoContract]
public struct MoveModifiersGroup
{
   [ProtoMember(1)] public MoveModifiers attacker;
   [ProtoMember(2)] public MoveModifiers target;
}

[ProtoContract]
public struct MoveRef
{
   [ProtoMember(1)] public string name;
}

[ProtoContract]
public enum MoveType
{
   Idle=0,Attack=1,Tech=2,TechAttack=3,
   DodgeIdle=4,DodgeBack=5,DodgeForward=6,
   DodgeAttack=7,Hit=8,Forward=9,Backward=10,
   Block=12,
   IdleNoStamina=14, IntroBow=15, AttackStaminaFail = 16,
   ClinchPush = 17, ClinchPushed = 18,
   PowerAttack = 19,
   Dance = 20,
}

[ProtoContract]
public enum ColliderType
{
   Body=0,
   HitBox=1,
   AttackBox=2,
}

[ProtoContract]
public enum MoveButton
{
   None=0,Low=1,High=2
}

[ProtoContract]
public enum SimulationPhase
{
   /// <summary>
   /// Later members take implicit values one above the previous, so inserting a member shifts every
   /// later serialized number.
   /// </summary>
   None=0,
   NetworkLobby,
   SelectArena,
   Loading,
   Countdown,
   Arena,
   Scoreboard,
   Idle
}

[ProtoContract]
public enum AvatarColliderMode {Attack,Target}
}
