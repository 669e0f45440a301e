using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class EvadeAction : Action<GameState>
  {
    public override Result Update(GameState state)
    {
      var playingFrame = ArenaSim.GetPlayingFrame( state.arenaState.State, state.opponent.player.Id );
      if (EvalHit(state))
      {
        return Result.Fail;
      } else if (state.me.isCornered == false) {
        // backstep if not in a corner
        base.Update(state);
        return Result.Running;

      } else if (state.opponent.mode == AvatarState.Mode.Attacking
         && (playingFrame.mode == AnimFrameMode.Startup || playingFrame.mode == AnimFrameMode.Active)
         && state.me.isCornered == false) {
        // sidestep if avatar is being attacked and is not in a corner
        base.Update(state);
        return Result.Running;
      }

      return Result.Success;
    }

    private unsafe bool EvalHit(GameState state)
    {
      // Advances a simulation one step with both players' current inputs, so the events scanned
      // below belong to the predicted next frame rather than the current one.
      var simulatedEphemeral = state.arenaState.SimulateNext(
                                 *state.arenaState.State.Input( 0 ),
                                 *state.arenaState.State.Input( 1 ) );

      // grab all events that occured
      for (int processedEventCounter = 0; processedEventCounter < simulatedEphemeral.State.Arena()->EventCount; processedEventCounter ++)
      {
        var arenaEvent = simulatedEphemeral.State.Event( processedEventCounter );

        // we got hit
        if (arenaEvent->EventType == State.Arena.EventType.Hit && arenaEvent->Player == state.me.player.Id)
        {
          // The first Hit event aimed at my player id ends the scan.
          return true;
        }
      }

      return false;
    }
  }
}
