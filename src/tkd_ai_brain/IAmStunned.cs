/*
 * True when my mode is Stunned, which SensorySystem checks before attacking.
 */
namespace tkd_ai_brain
{
  public class IAmStunned : BoolNode<GameState>
  {
    public override bool EvaluateBool(GameState state)
    {
      return state.me.mode == AvatarState.Mode.Stunned;
    }
  }
}
