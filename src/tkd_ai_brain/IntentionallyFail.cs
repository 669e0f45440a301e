using behavior;

namespace tkd_ai_brain
{
  // fails probabilistically for a fixed number of frames
  public class IntentionallyFail : BoolNode<GameState>
  {
    /// <summary>
    /// Frames left before this node succeeds again.
    /// </summary>
    private uint framesToFail = 0u;
    private Chance chanceToSucceed;
    private PseudoRandom random;

    public IntentionallyFail(behavior.Node<GameState> parent, Chance successChance, PseudoRandom randomToUse)
    {
      chanceToSucceed = successChance;
      random = randomToUse;

      Reset();
    }

    /// <summary>
    /// Rolls once: a success clears the wait, and a failure sets a wait of 30 frames.
    /// </summary>
    public override void Reset()
    {
      // based on the probability there will be a chance to succeed at first randomly.
      bool succeeds = random.Chance(chanceToSucceed);
      if (succeeds)
      {
        framesToFail = 0;
      }
      else
      {
        framesToFail = 30;
      }
    }

    /// <summary>
    /// Each false lowers the counter; reaching zero returns true and rolls again, so a wait of 30
    /// fails for 30 frames first.
    /// </summary>
    public override bool EvaluateBool(GameState state)
    {
      if (framesToFail == 0) {
        Reset();
        return true;
      }
      else
      {
        framesToFail -= 1;
        return false;
      }
    }

    public override string ToString()
    {
      return string.Format("[IntentionallyFail]");
    }

  }
}
