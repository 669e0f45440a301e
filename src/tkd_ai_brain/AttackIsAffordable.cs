namespace tkd_ai_brain
{
  /// <summary>
  /// True when my stamina covers the chosen attack's cost; a choice that is no attack costs nothing.
  /// </summary>
  public class AttackIsAffordable : BoolNode<GameState>
  {
    public override bool EvaluateBool( GameState state )
    {
      var move = NervousSystem.GetMoveFromInput( state.me.avatar, AIDataHelper.AttackType );
      return move == null || move.staminaTemporary <= state.me.player.Stamina;
    }
  }
}
