/*
 * Condition node that returns true for every game state.
 */
namespace tkd_ai_brain
{
  public class IHaveBeenCountered : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      return true;
    }
  }
}
