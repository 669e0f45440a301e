/*
 * Calls base.Update, prints "DodgeEnd!" and succeeds in the same update.
 */
using behavior;


namespace tkd_ai_brain
{
  public class DodgeEndAction : Action<GameState>
  {

    public override Result Update(GameState state)
    {
      base.Update(state);
      System.Console.WriteLine("DodgeEnd!");
      return Result.Success;
    }
  }
}
