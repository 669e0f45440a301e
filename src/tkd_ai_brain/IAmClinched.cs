/*
 * True when the current arena state's event list holds a ClinchTarget event for my player id.
 * Events are scanned in order, and the first match ends the search.
 */
using tkd;

namespace tkd_ai_brain
{
  public class IAmClinched : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      unsafe {
        for (int processedEventCounter = 0; processedEventCounter < state.arenaState.State.Arena()->EventCount; processedEventCounter ++)
        {
          var arenaEvent = state.arenaState.State.Event( processedEventCounter );
          if ( arenaEvent->EventType == State.Arena.EventType.ClinchTarget && arenaEvent->Player == state.me.player.Id ) return true;
        }
      }
      return false;
    }
  }
}
