/*
 * Starts a clinch on its first update and stays Running until my current move has no frames left.
 * It then succeeds and clears its flag, so the next update starts a new clinch.
 */
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class ClinchAction : Action<GameState>
  {
    private bool attacking = false;
    public override Result Update(GameState state)
    {
      if (!attacking)
      {
        attacking = true;

        base.Update(state);

        return Result.Running;
      }
      else
      {
        int framesRemaining = ArenaSim.GetFramesRemaining(state.arenaState.State, state.me.player.Id);
        // Zero or negative remaining frames end the clinch.
        if (framesRemaining <= 0)
        {
          attacking = false;
          return Result.Success;
        }
        else
          return Result.Running;
      }
    }
  }
}
