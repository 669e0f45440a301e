/*
 * Sets the shared GotoPoint to a spot a fixed world distance from the opponent on my own side,
 * converting that world x to the normalized arena scale.
 */
using System;
using tkd;

namespace tkd_ai_brain
{
  public class SetSafeSweetspotPoint : behavior.Action<GameState>
  {
    private float safeDistance = 2f;

    public SetSafeSweetspotPoint(float safeDistance)
    {
      this.safeDistance = safeDistance;
    }

    public override behavior.Result Update(GameState state)
    {
      float wantedPosition = CalculateSafespot( (float) state.opponent.position.x, !state.me.isLeft);
      AIDataHelper.GotoPoint = ArenaSim.GetNormalizedPosition( (RealNumber)wantedPosition );
      return behavior.Result.Success;
    }

    private float CalculateSafespot(float positionFrom, bool isRightOf)
    {
      if (isRightOf) return positionFrom + safeDistance;
      else return positionFrom - safeDistance;
    }
  }
}
