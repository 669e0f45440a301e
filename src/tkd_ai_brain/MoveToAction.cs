/*
 * Action that walks my avatar toward the shared AIDataHelper.GotoPoint, written by the goto-point
 * setter actions. It publishes a Forward or Backward WantAction while Running.
 */
using System;

namespace tkd_ai_brain
{
  public class MoveToAction : behavior.Action<GameState>
  {
    public AvatarBrain.WantAction WantAction { get; private set; }

    /// <summary>
    /// Update the specified state.
    /// </summary>
    /// <param name="state">State.</param>
    public override behavior.Result Update(GameState state)
    {

      // We are finished moving if the target position is already reached.
      if (CloseToValue(state.me.normalizedArenaPosition, AIDataHelper.GotoPoint))
      {
        WantAction = AvatarBrain.WantAction.DoNothing;
        return behavior.Result.Success;
      }
      // or the avatars are to close
      else if (state.avatarDistance <= 1.1f && WantAction == AvatarBrain.WantAction.Forward)
      {
        // Ends a forward approach once the avatars are within 1.1. This tests the want from the
        // previous Update, before it is recomputed below.
        WantAction = AvatarBrain.WantAction.DoNothing;
        return behavior.Result.Success;
      }
      else
      {
        WantAction = EvaluateWantAction(state);
        base.Update(state);
        return behavior.Result.Running;
      }
    }

    private AvatarBrain.WantAction EvaluateWantAction(GameState state)
    {
      // On the left side, a position beyond the target on the normalized axis means Forward; the
      // right side uses the opposite comparison.
      if (state.me.isLeft)
        return state.me.normalizedArenaPosition > AIDataHelper.GotoPoint ? AvatarBrain.WantAction.Forward : AvatarBrain.WantAction.Backward;
      return state.me.normalizedArenaPosition < AIDataHelper.GotoPoint ? AvatarBrain.WantAction.Forward : AvatarBrain.WantAction.Backward;
    }

    private bool CloseToValue(float a, float b)
    {
      // Arrival tolerance: 0.505 against 0.5 differs by 0.005 and counts as reached.
      return Math.Abs(a - b) < 0.01f;
    }
  }
}
