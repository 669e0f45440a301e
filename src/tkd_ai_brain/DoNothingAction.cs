/*
 * Succeeds at once without calling base.Update; Timers use it as their idle child.
 */
using behavior;


namespace tkd_ai_brain
{
  public class DoNothingAction : Action<GameState>
  {
    public override Result Update(GameState state)
    {
      return Result.Success;
    }
  }
}
