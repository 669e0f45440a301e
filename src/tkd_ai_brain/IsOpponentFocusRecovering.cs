/*
 * True when the opponent's playing move is a PowerAttack and its current animation frame is in
 * recovery. The frame is looked up only for power attacks; other move types return false.
 */
using tkd;

namespace tkd_ai_brain
{
  public class IsOpponentFocusRecovering : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      var playingMoveType = ArenaSim.GetPlayingMoveType( state.arenaState.State, state.opponent.player.Id );
      if (playingMoveType == MoveType.PowerAttack)
      {
        var playingFrame = ArenaSim.GetPlayingFrame( state.arenaState.State, state.opponent.player.Id );
        return playingFrame.mode == AnimFrameMode.Recovery;
      }

      return false;
    }
  }
}
