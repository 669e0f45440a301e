/*
 * True when my stamina percentage is strictly above the threshold set at construction. With
 * threshold 30, a value of 31 passes and 30 fails.
 */
namespace tkd_ai_brain
{
  public class IHaveStamina : BoolNode<GameState>
  {
    private int staminaThreshold;

    public IHaveStamina(int pStaminaThreshold)
    {
      staminaThreshold = pStaminaThreshold;
    }

    public override bool EvaluateBool(GameState state)
    {
      if (state.me.staminaPercentage > staminaThreshold) return true;
      return false;
    }
  }
}
