using behavior;
using tkd;

namespace tkd_ai_brain
{
  /// <summary>
  /// Choices one node makes for later nodes and for the brain's report of fired actions.
  /// </summary>
  public static class AIDataHelper
  {
    /// <summary>
    /// Normalized arena position MoveToAction walks to.
    /// </summary>
    public static float GotoPoint;
    public static AvatarBrain.WantAction AttackType;
    public static AvatarBrain.WantAction BlockType;
    public static Move LastOpponentHitMove;

    private static PseudoRandom random = new PseudoRandom( 1 );

    /// <summary>
    /// High or low by AttackHighChance; directional by MovingAttackChance, and then forward or
    /// backward by ForwardAttackChance.
    /// </summary>
    public static AvatarBrain.WantAction DetermineAttackType( BrainConfig config )
    {
      bool high = random.Chance( config.AttackType.AttackHighChance );
      if ( !random.Chance( config.AttackType.MovingAttackChance ) )
        return high ? AvatarBrain.WantAction.AttackHigh : AvatarBrain.WantAction.AttackLow;
      if ( random.Chance( config.AttackType.ForwardAttackChance ) )
        return high ? AvatarBrain.WantAction.AttackForwardHigh : AvatarBrain.WantAction.AttackForwardLow;
      return high ? AvatarBrain.WantAction.AttackBackwardHigh : AvatarBrain.WantAction.AttackBackwardLow;
    }

    /// <summary>
    /// Against a Low or High move: the matching block by ChanceCorrectBlock, failing that the other
    /// one by ChanceIncorrectBlock; otherwise a plain block.
    /// </summary>
    public static AvatarBrain.WantAction DetermineBlockType( BrainConfig config, Move opponentMove )
    {
      if ( opponentMove == null || opponentMove.button == MoveButton.None )
        return AvatarBrain.WantAction.Block;

      var correct = opponentMove.button == MoveButton.Low ? AvatarBrain.WantAction.BlockLow : AvatarBrain.WantAction.BlockHigh;
      var incorrect = opponentMove.button == MoveButton.Low ? AvatarBrain.WantAction.BlockHigh : AvatarBrain.WantAction.BlockLow;
      if ( random.Chance( config.ChanceCorrectBlock ) )
        return correct;
      if ( random.Chance( config.ChanceIncorrectBlock ) )
        return incorrect;
      return AvatarBrain.WantAction.Block;
    }
  }
}
