/*
 * Decorator that delays its child by a reaction time counted in arena frames. On the first Update
 * after a reset it records the current frame and draws a duration from the time span. It returns
 * Running until that many frames pass, then forwards each Update to the child. The uint
 * constructors build a fixed or a min-to-max span.
 */
using System;
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class Timer : behavior.Decorator<GameState>
  {
    private BrainConfig.TimeSpan reactionTime;
    private int duration;
    private int triggerFrame;
    private bool triggered;

    public Timer(behavior.Node<GameState> pParent, behavior.Node<GameState> pChild, uint pReactionTime) :
    this (pParent, pChild, new BrainConfig.TimeSpan() { minimum = new Time() {Value = pReactionTime}, maximum = new Time(){Value = pReactionTime } } )
    {
    }

    public Timer(behavior.Node<GameState> pParent, behavior.Node<GameState> pChild, uint pMinReactionTime, uint pMaxReactionTime) :
    this (pParent, pChild, new BrainConfig.TimeSpan() { minimum = new Time() {Value = pMinReactionTime}, maximum = new Time(){Value = pMaxReactionTime } } )
    {
    }

    public Timer(behavior.Node<GameState> pParent, behavior.Node<GameState> pChild, BrainConfig.TimeSpan time)
      : base(pParent, pChild)
    {
      reactionTime = time;
    }

    public override void Reset()
    {
      triggered = false;
      triggerFrame = 0;
    }

    public override void ClearLock(GameState state)
    {
    }

    public override Result Update(GameState state)
    {
      if (!triggered)
      {
        triggered = true;
        triggerFrame = state.frame;

        duration = reactionTime.GetRandomTimeSpan();
      }

      // With trigger frame 100 and duration 12, frames 100 to 111 return Running and frame 112
      // runs the child.
      if (state.frame < triggerFrame + duration)
        return Result.Running;

      return child.Update(state);
    }
  }
}
