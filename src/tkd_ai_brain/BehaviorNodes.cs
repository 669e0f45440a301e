/*
 * BlockAction keeps the fighter blocking while a close opponent's attack is active or about to
 * become active, then holds the block for a set number of frames. The brain reports a triggered
 * BlockAction as AIDataHelper.BlockType, which this node sets. The file also holds an empty
 * CounterAttackAction and a DebugNode that always succeeds.
 */
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class BlockAction : Action<GameState>
  {
    public BlockAction( BrainConfig config )
    {
      blockExitFrames = config.PostActiveBlocking;
      preBlockFrames = config.PreActiveBlocking;
      postBlock = false;
      this.config = config;
      tempBlockAction = AvatarBrain.WantAction.Block;
    }

    /// <summary>
    /// Clears only the last block frame; postBlock and the stored block type are kept.
    /// </summary>
    public override void Reset()
    {
      blockExitFrame = 0;
    }

    public override unsafe Result Update( GameState state )
    {

      // While the opponent is within 1.7 and attacking, the result is Running even outside the
      // block window.
      if ( evalClose.Update( state ) == Result.Success && ArenaSim.IsAttacking( state.arenaState.State, state.opponent.player.Id ) )
      {
        // Simulates one frame ahead with both players' current inputs, so the opponent's next
        // animation frame is judged.
        var sim = state.arenaState.SimulateNext( *state.arenaState.State.Input( 0 ), *state.arenaState.State.Input( 1 ) );
        var playingAnim = ArenaSim.GetPlayingAnim( sim.State, state.opponent.player.Id );
        var playerAnimFrame = sim.State.Player( state.opponent.player.Id )->Move.FrameCurrent;
        var activeFrame = playingAnim.firstActiveFrame;
        var playingFrame = ArenaSim.GetPlayingFrame( sim.State, state.opponent.player.Id );

        // Blocks when active, or during startup once frame plus PreActiveBlocking reaches the
        // first active frame: frame 5, lead 3, first active 8 gives 8 >= 8.
        if ( playingFrame.mode == AnimFrameMode.Active || ( playingFrame.mode == AnimFrameMode.Startup && playerAnimFrame + preBlockFrames.Value >= activeFrame ) )
        {

          // When not yet blocking, the previous block type is stored and a plain Block is wanted;
          // once blocking, the stored type is restored.
          if ( ArenaSim.GetPlayingMoveType( state.arenaState.State, state.me.player.Id ) != MoveType.Block )
          {
            // store temporary last block action
            tempBlockAction = AIDataHelper.BlockType;

            // block action
            AIDataHelper.BlockType = AvatarBrain.WantAction.Block;
          }
          else // I am blocking
          {
            AIDataHelper.BlockType = tempBlockAction;
          }
          base.Update( state );

          if ( !postBlock )
            SetExitFrames();

          postBlock = true;
          blockExitFrame = state.frame; // use this to know how long you have blocked

        }

        return Result.Running;
      }
      else
      {

        if ( postBlock )
        {
          // The block runs on until setTimeFrames past the last blocking frame: last 100 and exit
          // 6 run through frame 106.
          if ( state.frame <= ( blockExitFrame + setTimeFrames ) )
          {
            base.Update( state ); // Keep trying to block opponent
            return Result.Running;
          }
          else
            postBlock = false;
        }

        return Result.Success;
      }

    }

    private void SetExitFrames()
    {
      this.setTimeFrames = (int)blockExitFrames.Value;
    }

    private Time blockExitFrames;
    private Time preBlockFrames;
    private int setTimeFrames;
    private int blockExitFrame;
    private bool postBlock;
    private OpponentInVicinity evalClose = new OpponentInVicinity(1.7f);
    private BrainConfig config;
    private AvatarBrain.WantAction tempBlockAction;
  }

  public class CounterAttackAction : Action<GameState>
  {
  }
  public class DebugNode : Node<GameState>
  {

    private string message;
    public DebugNode( string message )
    {
      this.message = message;
    }

    public override Result Update( GameState state )
    {
      return Result.Success;
    }

    public override void Reset()
    {
    }

    public override void ClearLock( GameState state )
    {
    }
  }
}
