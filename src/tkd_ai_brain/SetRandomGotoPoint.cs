/*
 * Sets shared GotoPoint to a random value from 0.000 to 0.999 in steps of 0.001, then succeeds.
 */
using System;
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class SetRandomGotoPoint : behavior.Action<GameState>
  {
    private System.Random random = new System.Random();

    public override Result Update(GameState state)
    {
      AIDataHelper.GotoPoint =  random.Next (0, 1000) / 1000f;
      return behavior.Result.Success;
    }

  }
}
