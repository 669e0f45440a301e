using tkd;
using behavior;

/*
 * GENERAL HINTS FOR EMBODIED(ish) AGENTS
 * FOR MAKING THEM REALLY HUMAN
 * 
 * Human beings need to have a distribution of reaction speeds. Impossibly fast response is inhuman.
 * (think around 50ms to 1 sec) Near-zero response to high-danger situations is also seen. We would 
 * call s-path external stimulus in humans. 
 * https://en.wikipedia.org/wiki/S-path_(nervous_system)
 */
namespace tkd_ai_brain
{
  public class CanIEvade : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      // At 1.2 or closer, evading is never chosen; otherwise being hit allows it even when
      // cornered.
      if ( state.avatarDistance <= 1.2f )
        return false;

      if ( evalHit.Update( state ) == Result.Success )
        return true;

      return !state.me.isCornered;
    }

    IAmHit evalHit = new IAmHit();
  }
}
