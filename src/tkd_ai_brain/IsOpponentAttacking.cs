/*
 * True while the opponent is in Attacking mode and its current animation frame is startup or
 * active, so recovery frames report false.
 */
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class IsOpponentAttacking : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      var frame = tkd.ArenaSim.GetPlayingFrame( state.arenaState.State, state.opponent.player.Id );
      return state.opponent.mode == AvatarState.Mode.Attacking
        && (frame.mode == AnimFrameMode.Startup || frame.mode == AnimFrameMode.Active);
    }
  }
}
