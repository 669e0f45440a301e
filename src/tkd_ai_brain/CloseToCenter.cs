using tkd;
using behavior;

namespace tkd_ai_brain
{
  public class CloseToCenter : BoolNode<GameState>
  {

    public override bool EvaluateBool(GameState state)
    {
      // 0.687 is the middle of section 2, perfect center = .5 between left and right corner
      return ( state.me.normalizedArenaPosition <= .687f );
    }

  }
}
