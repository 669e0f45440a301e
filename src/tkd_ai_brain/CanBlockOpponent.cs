/*
 * True when the opponent's current attack has canBeBlockedByOpponent set.
 */
using tkd;
using behavior;

namespace tkd_ai_brain
 {
  public class CanBlockOpponent : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      return state.opponent.attack.canBeBlockedByOpponent;
    }
  }
}
