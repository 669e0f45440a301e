/*
 * True when the sensed distance between the avatars is strictly below the distance given at
 * construction.
 */
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class OpponentInVicinity : BoolNode<GameState>
  {
    private float distance = 2f;

    public OpponentInVicinity(float pDistance)
    {
      distance = pDistance;
    }

    public override bool EvaluateBool(GameState state)
    {
      return state.avatarDistance < distance;
    }
  }
}
