/*
 * True when my sensed mode equals AvatarState.Mode.IdleFarPosition.
 */
using tkd;

namespace tkd_ai_brain
{
  public class IAmFarPosition : BoolNode<GameState>
  {
    public override bool EvaluateBool (GameState state)
    {
      return state.me.mode == AvatarState.Mode.IdleFarPosition;
    }
  }
}
