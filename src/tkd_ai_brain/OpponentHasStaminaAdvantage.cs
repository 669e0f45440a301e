/*
 * True when the opponent's stamina percentage exceeds mine by more than the bound. With bound 20,
 * opponent 80 against my 50 gives 30 and passes.
 */
namespace tkd_ai_brain
{
  public class OpponentHasStaminaAdvantage : BoolNode<GameState>
  {
    private uint maxStaminaAdvantage;

    public OpponentHasStaminaAdvantage(uint pMaxStaminaAdvantage)
    {
      maxStaminaAdvantage = pMaxStaminaAdvantage;
    }

    public override bool EvaluateBool(GameState state)
    {
      return (int)(state.opponent.staminaPercentage - state.me.staminaPercentage) > maxStaminaAdvantage;
    }
  }
}
