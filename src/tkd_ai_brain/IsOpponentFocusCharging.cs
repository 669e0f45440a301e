using tkd;

namespace tkd_ai_brain
{
  /// <summary>
  /// True while the opponent plays a PowerAttack, except the one named animation excluded below.
  /// </summary>
  public class IsOpponentFocusCharging : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      var playingMove = ArenaSim.GetPlayingMove( state.arenaState.State, state.opponent.player.Id );
      if (playingMove.type == MoveType.PowerAttack)
      {
        var playingAnim = ArenaSim.GetPlayingAnim( state.arenaState.State, state.opponent.player.Id );

        // if power attack is a backward guided attack
        // then do not evade it
        if (playingAnim.name == "AvatarMale01@JumpingSpinningBackKick")
          return false; // we shouldn't evade it

        return true;
      }

      return false;
    }
  }
}
