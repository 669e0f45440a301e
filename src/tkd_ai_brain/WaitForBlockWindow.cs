/*
 * Stays Running until the opponent's attack is flagged blockable, which SensorySystem sets
 * whenever it senses the opponent attacking.
 */
using behavior;

namespace tkd_ai_brain
{
  public class WaitForBlockWindow : behavior.Node<GameState>
  {
    public override void Reset()
    {
    }

    public override void ClearLock(GameState state)
    {
    }

    public override Result Update(GameState state)
    {
      if (state.opponent.attack.canBeBlockedByOpponent) return Result.Success;
      return Result.Running;
    }
  }
}
