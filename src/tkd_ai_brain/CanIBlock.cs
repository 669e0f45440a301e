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
  /// <summary>
  /// Blocking is allowed only from the close idle position, not from the far one.
  /// </summary>
  public class CanIBlock : BoolNode<GameState>
  {

    public override bool EvaluateBool(GameState state)
    {
      return state.me.mode == AvatarState.Mode.IdleClosePosition;
    }
    
  }
}
