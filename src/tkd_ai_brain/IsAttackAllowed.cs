/*
 * Condition node constructed with a tech chance and a flag, from which it also builds a
 * ChanceNode. EvaluateBool returns true for every game state.
 */
using behavior;

namespace tkd_ai_brain
{
  public class IsAttackAllowed : BoolNode<GameState>
  {
    private Chance techChance;
    private bool canTech;

    private ChanceNode<GameState> randomNode;

    public IsAttackAllowed(Chance pTechChance, bool pCanTech)
    {
      techChance = pTechChance;
      canTech = pCanTech;
      randomNode = new ChanceNode<GameState>(pTechChance);
    }

    public override bool EvaluateBool( tkd_ai_brain.GameState state )
    {
      return true;
    }
  }
}
