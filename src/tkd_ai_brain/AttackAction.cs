using behavior;
using tkd;

namespace tkd_ai_brain
{
  /// <summary>
  /// The first update fires the attack chosen in AIDataHelper.AttackType; later updates wait until
  /// no move frames remain, then succeed.
  /// </summary>
  public class AttackAction : Action<GameState>
  {
    private bool attacking;

    /// <summary>
    /// No input reaches a tech attack, so canTech changes nothing.
    /// </summary>
    public AttackAction( bool canTech )
    {
    }

    public override Result Update( GameState state )
    {
      if ( !attacking )
      {
        attacking = true;
        base.Update( state );
        return Result.Running;
      }

      if ( ArenaSim.GetFramesRemaining( state.arenaState.State, state.me.player.Id ) <= 0 )
      {
        attacking = false;
        return Result.Success;
      }
      return Result.Running;
    }

    public override void Reset()
    {
      attacking = false;
    }

    public override void ClearLock( GameState state )
    {
      attacking = false;
    }
  }
}
