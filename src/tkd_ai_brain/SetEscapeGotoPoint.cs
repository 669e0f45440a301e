/*
 * Targets a normalized point 0.4 from the opponent on my side. On the left with the opponent at
 * 0.7 this gives 0.3; with the opponent at 0.2 it gives -0.2, outside the arena range.
 */
using behavior;
using UnityEngine;
using tkd;

namespace tkd_ai_brain
{
  public class SetEscapeGotoPoint : behavior.Action<GameState>
  {
    private const float moveDistance = 0.4f;

    public override Result Update(GameState state)
    {
      if (state.me.isLeft) AIDataHelper.GotoPoint = state.opponent.normalizedArenaPosition - moveDistance;
      else AIDataHelper.GotoPoint = state.opponent.normalizedArenaPosition + moveDistance;

      return behavior.Result.Success;
    }
  }
}
