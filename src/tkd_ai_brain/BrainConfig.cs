using System;
using tkd;
using behavior;

/*
 * GENERAL HINTS FOR EMBODIED(ish) AGENTS
 * FOR MAKING THEM REALLY HUMAN
 * 
 * Human beings need to have a distribution of reaction speeds. Impossibly fast response is inhuman.
 * (think around 50ms to 1 sec) Near-zero response to high-danger situations is also seen. We would 
 * call s-path external stimulus in humans. 
 * https://en.wikipedia.org/wiki/S-path_(nervous_system)
 */
namespace tkd_ai_brain
{
  
  public class BrainConfig
  {
    /// <summary>
    /// A minimum and maximum time from which the reaction delay is drawn.
    /// </summary>
    public struct TimeSpan
    {
      public Time minimum { get; set; }
      public Time maximum { get; set; }

      public int GetRandomTimeSpan()
      {
        // One shared generator, so draws made within the same millisecond still differ.
        // Random.Next excludes the upper bound, so the result lies in minimum to maximum minus
        // one; if maximum is below minimum, Random.Next throws.
        return Random.Shared.Next( (int) minimum.Value, (int) maximum.Value );
      }
    }

    public TimeSpan PreDefenseReactionTime { get; set; }
    public TimeSpan PostBlockReactionTime { get; set; }

    public TimeSpan PostAttackReactionTime { get; set; }

    public TimeSpan RandomWaitTime { get; set; }

    /// <summary>
    /// Frames before the opponent's first active frame at which blocking may start.
    /// </summary>
    public Time PreActiveBlocking { get; set; }
    /// <summary>
    /// Frames blocking continues after the threat ends.
    /// </summary>
    public Time PostActiveBlocking { get; set; }

    public struct AttackChance
    {
      public Chance AttackHighChance { get; set; }
      public Chance MovingAttackChance { get; set; }
      public Chance ForwardAttackChance { get; set; }
    }

    public AttackChance AttackType { get; set; }

    public bool CanTechAttack { get; set; }
    public Chance ChanceAttack { get; set; }
    public Chance ChanceFollowThroughAttack { get; set; }
    public Chance ChanceTechAttack { get; set; }
    public Chance ChanceFakeAttack { get; set; }

    public Chance ChanceEvade { get; set; }

    public Chance ChanceBlock { get; set; }
    public Chance ChanceCorrectBlock { get; set; }
    public Chance ChanceIncorrectBlock { get; set; }

    public Chance ChanceFocusReact { get; set; }
    public Chance ChanceFocusCounter { get; set; }

    public Chance ChanceRandomMovement { get; set; }

    /// <summary>
    /// Used as a whole-number stamina percentage.
    /// </summary>
    public Chance StaminaThreshold { get; set; }
    public Chance MaximumStaminaAdvantage { get; set; }

    public float FakeAttackIncreaseModifier { get; set; }
    public float FakeAttackDecreaseModifier { get; set; }

  }
}
