/*
 * True when my normalized position lies within 0.02 of either arena end.
 */
namespace tkd_ai_brain
{
  public class IAmCornered : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      return state.me.normalizedArenaPosition >= 0.98f || state.me.normalizedArenaPosition <= 0.02f;
    }
  }
}
