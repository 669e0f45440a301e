/*
 * Frame countdown node that succeeds after a random number of Updates. The wait is the span
 * minimum plus a draw bounded by the span delta, from a generator seeded with 42.
 */
using behavior;

namespace tkd_ai_brain
{
  public class RandomFrameSpanTimer : behavior.Node<GameState>
  {
    private uint ticksToWait;
    private PseudoRandom random = new PseudoRandom(42);
    private FrameCountSpan span;

    public RandomFrameSpanTimer( FrameCountSpan pSpan )
    {
      span = pSpan;
      Reset();
    }

    public override void Reset()
    {
      ticksToWait = span.minimum.Value + random.Next( span.delta.Value );
    }

    public override void ClearLock(GameState state) {}

    public override Result Update(GameState state)
    {
      // A wait of N gives N Running results, then Success on the next call, which also draws a new
      // wait.
      if ( ticksToWait == 0 )
      {
        Reset();
        return Result.Success;
      }

      ticksToWait--;
      return Result.Running;
    }
  }
}
