/*
 * True when my mode is IdleClosePosition, SensorySystem's fallback mode.
 */
namespace tkd_ai_brain
{
  public class IAmClosePosition : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      return state.me.mode == AvatarState.Mode.IdleClosePosition;
    }
  }
}
