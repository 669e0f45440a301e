/*
 * True when the shared GotoPoint lies at or beyond either normalized arena end.
 */
namespace tkd_ai_brain
{
  public class MoveToPointIsInCorner : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      return (AIDataHelper.GotoPoint >= 1.0f || AIDataHelper.GotoPoint <= 0.0f);
    }
  }
}
