/*
 * True when the opponent's sensed mode is Stunned.
 */
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class OpponentIsStunned : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      return state.opponent.mode == AvatarState.Mode.Stunned;
    }
  }
}
