/*
 * Reports whether a backstep keeps me inside the arena. It shifts my x position by the configured
 * world distance and rejects only normalized results above 1.0.
 */
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class IsBackstepPossible : BoolNode<GameState>
  {
    private float backstepDistance;

    public IsBackstepPossible(float backstepDistance)
    {
      this.backstepDistance = backstepDistance;
    }

    public override bool EvaluateBool( GameState state )
    {
      if (ArenaSim.GetNormalizedPosition (state.me.position.x + (RealNumber)backstepDistance) > 1.0f) return false;
      return true;
    }
  }
}
