/*
 * True when my own attack state has canCounterAttack set.
 */
using behavior;


namespace tkd_ai_brain
{
  public class CanICounterAttack : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      return state.me.attack.canCounterAttack;
    }
  }
}
