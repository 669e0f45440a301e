/*
 * Overwrites shared AIDataHelper.LastOpponentHitMove with a move named FreeFocusPoint, then
 * succeeds immediately.
 */
using tkd;

namespace tkd_ai_brain
{
  public class LowerFakeAttackChance : behavior.Action<GameState>
  {
    public override behavior.Result Update(GameState state)
    {
      AIDataHelper.LastOpponentHitMove = new Move() { name = "FreeFocusPoint" };

      return behavior.Result.Success;
    }
  }
}
