/*
 * True only when my sensed mode equals AvatarState.Mode.Dodging.
 */
namespace tkd_ai_brain
{
  public class IAmDodging : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      return state.me.mode == AvatarState.Mode.Dodging;
    }
  }
}
