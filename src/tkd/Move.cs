using System;
using UnityEngine;

namespace tkd
{
    /// <summary>
    /// Protobuf contract for one move's data; field numbers are the wire format, so they must never
    /// be renumbered or reused.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class Move
    {
        [ProtoBuf.ProtoMember(1)]
        public string name = "NewMove";
        
        /// <summary>
        /// Names of animations, resolved into anims by ArenaConfig.InitAvatar.
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public string[] animRefs = new string[0];


        /// <summary>
        /// Not serialized; stays null until the owning avatar is initialised.
        /// </summary>
        public Anim[] anims;


        //Move Type. Each type has a specific purpose, parameters and configurations
        [ProtoBuf.ProtoMember(2)]
        public MoveType type;

        //Move Button.
        //The User Input Button connected to the move
        [ProtoBuf.ProtoMember(3)]
        public MoveButton button;

        [ProtoBuf.ProtoMember(5)]
        public int framesFeint;


        [ProtoBuf.ProtoMember(6)]
        public int framesTech;

        [ProtoBuf.ProtoMember(7)]
        public int framesContinue;

        //Cost a temporary amount of Stamina to perform a move
        [ProtoBuf.ProtoMember(8)]
        public int staminaTemporary;

        //Cost a "permanent" (or semipermanent) amount of Stamina to perform a move
        [ProtoBuf.ProtoMember(9)]
        public int staminaPermanent;

        [ProtoBuf.ProtoMember(10)]
        public int points;


        /// <summary>
        /// IsRequired = false fields may be absent in older assets and then keep their field
        /// initialisers.
        /// </summary>
        [ProtoBuf.ProtoMember(11, IsRequired = false)]
        public bool forward;

        [ProtoBuf.ProtoMember(12, IsRequired = false)]
        public bool backward;


        [ProtoBuf.ProtoMember(13, IsRequired = false)]
        public int movement;

        [ProtoBuf.ProtoMember(14, IsRequired = false)]
        public RealNumber[] movementCurve;


        [ProtoBuf.ProtoMember(15, IsRequired = false)]
        public Keyframe[] movementKeyframes;



        /// <summary>
        /// Absent in an asset means 250, not zero.
        /// </summary>
        [ProtoBuf.ProtoMember(16, IsRequired = false), System.ComponentModel.DefaultValue(250)]
        public int pushback = 250;


        [ProtoBuf.ProtoMember(17, IsRequired = false)]
        public MoveModifiersGroup onHit;


        [ProtoBuf.ProtoMember(18, IsRequired = false)]
        public MoveModifiersGroup onBlockCorrect;

        [ProtoBuf.ProtoMember(19, IsRequired = false)]
        public MoveModifiersGroup onBlockWrong;

        /// <summary>
        /// Tag 21 sits out of order after 19 on purpose in effect: the number, not the position,
        /// identifies the field.
        /// </summary>
        [ProtoBuf.ProtoMember(21, IsRequired = false)]
        public MoveModifiersGroup onBlockNeutral;


        [ProtoBuf.ProtoMember(20, IsRequired = false)]
        public MoveModifiersGroup onMiss;

        // EXTRA

        [ProtoBuf.ProtoMember(30)]
        public int powerId = 0;

        /// <summary>
        /// Tags 30 and up are kept apart from the core move fields.
        /// </summary>
        [ProtoBuf.ProtoMember(31)]
        public int powerCost = 0;
    }
}
