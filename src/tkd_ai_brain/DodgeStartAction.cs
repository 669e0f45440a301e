using behavior;


namespace tkd_ai_brain
{
  /// <summary>
  /// Calls base.Update, prints "DodgeStart!" and succeeds in the same update.
  /// </summary>
  public class DodgeStartAction : Action<GameState>
  {

    public override Result Update(GameState state)
    {
      base.Update(state);
      System.Console.WriteLine("DodgeStart!");
      return Result.Success;
    }
  }
}
