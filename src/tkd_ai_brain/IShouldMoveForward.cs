using behavior;
using tkd;

namespace tkd_ai_brain
{
  /// <summary>
  /// Decides whether to advance: low stamina, or an opponent that is idle or stunned.
  /// </summary>
  public class IShouldMoveForward : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      // succeed if stamina is low
      if (state.me.staminaPercentage < 30) return true;

      // Opponent modes not listed here, such as Attacking or Blocking, fall through to false.
      switch (state.opponent.mode)
      {
        // opponent is idle and thus can't be attacking.
        case AvatarState.Mode.IdleClosePosition:
          // opponent is far and thus threat is minimal
        case AvatarState.Mode.IdleFarPosition:
          // opponent is stunned
        case AvatarState.Mode.Stunned:
          return true;
      }

      // do not act on attacks, to make opponent feel super in control and to make that attack by player overpowered
      // thus more clean fun.
      return false;
    }
  }
}
