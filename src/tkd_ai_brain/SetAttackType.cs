/*
 * Stores the attack type that AIDataHelper.DetermineAttackType picks from the brain config in
 * shared AIDataHelper state, then returns the base action's result.
 */
using System;
using tkd;

namespace tkd_ai_brain
{
  public class SetAttackType : behavior.Action<GameState>
  {
    private BrainConfig config;

    public SetAttackType(BrainConfig pConfig)
    {
      config = pConfig;
    }

    public override behavior.Result Update(GameState state)
    {
      AIDataHelper.AttackType = AIDataHelper.DetermineAttackType(config);
      return base.Update(state);
    }
  }
}
