/*
 * True when the current frame's event list holds a Hit event for my player id. Unlike EvadeAction,
 * which simulates the next step, it reads only events already recorded.
 */
using tkd;

namespace tkd_ai_brain
{
  public class IAmHit : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      unsafe {
        for (int processedEventCounter = 0; processedEventCounter < state.arenaState.State.Arena()->EventCount; processedEventCounter ++)
        {
          var arenaEvent = state.arenaState.State.Event( processedEventCounter );

          if ( arenaEvent->EventType == State.Arena.EventType.Hit && arenaEvent->Player == state.me.player.Id ) return true;
        }
      }
      return false;
    }
  }
}
