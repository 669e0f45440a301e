/*
 * True only when the opponent is idle at close position or stunned; every other mode gives false.
 */
using behavior;

namespace tkd_ai_brain
{
  public class CanOpponentBeAttacked : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      return state.opponent.mode == AvatarState.Mode.IdleClosePosition ||
        state.opponent.mode == AvatarState.Mode.Stunned;
    }
  }
}
