/*
 * True whenever the opponent's current animation frame is in recovery, whatever move or mode
 * produced it.
 */
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class IsOpponentRecovering : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      var frame = tkd.ArenaSim.GetPlayingFrame( state.arenaState.State, state.opponent.player.Id );
      return frame.mode == AnimFrameMode.Recovery;
    }
  }
}
