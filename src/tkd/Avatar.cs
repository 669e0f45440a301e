/*
 * Describes a fighter stored with protobuf-net: the numbered members round-trip, while moves and
 * userToken are runtime-only and must be filled after loading. FindMove scans the loaded moves for
 * the first one of a given type.
 */
using System;
using UnityEngine;


namespace tkd
{
    [ProtoBuf.ProtoContract]
    public class Avatar
    {
        public object userToken = null;

        public Move[] moves = new Move[0];


        [ProtoBuf.ProtoMember(1)]
        public MoveRef[] moveRefs = new MoveRef[0];

        [ProtoBuf.ProtoMember(2)]
        public AvatarCollider[] colliders = new AvatarCollider[0];
        
        [ProtoBuf.ProtoMember(3)]
        public string name = null;
        
        [ProtoBuf.ProtoMember(4)]
        public string[] bones = null;
        
        [ProtoBuf.ProtoMember(5)]
        public int forwardSpeed;
        
        [ProtoBuf.ProtoMember(6)]
        public int backwardSpeed;
        
        /// <summary>
        /// Field initializers give these stamina values whenever the serialized data leaves member
        /// 7 out.
        /// </summary>
        [ProtoBuf.ProtoMember(7)]
        public StaminaConfig staminaConfig = new StaminaConfig {
            maxAmount = 1000,
            recoverAmountPerFrame = 10,
            cooldownFrames = 60
        };
        
        /// <summary>
        /// A centre at (0, 750) with size 500 by 1500 spans y from 0 to 1500 and x from -250 to
        /// 250.
        /// </summary>
        [ProtoBuf.ProtoMember(10)]
        public RectCollider defaultBodyCollider = new RectCollider {
            rect = new Rect {
                center = new Real2(0, 750),
                size = new Real2(500, 1500),
            },
            rotation = 0,
            type = ColliderType.Body
        };
        
        public Move FindMove(MoveType moveType)
        {
            // Returns the first match, so a duplicate type later in the array is never found.
            for (int i = 0; i < moves.Length; i++) {
                if (moves[i].type == moveType) {
                    return moves[i];
                }
            }
            // With no move of that type this throws with the type name as message; an empty moves
            // array always throws.
            throw new Exception(moveType.ToString());
        }
    }
}
