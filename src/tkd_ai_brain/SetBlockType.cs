/*
 * Passes the brain config and the opponent's currently playing move to
 * AIDataHelper.DetermineBlockType, stores the result in shared AIDataHelper.BlockType, then
 * returns the base action's result.
 */
using System;
using tkd;

namespace tkd_ai_brain
{
  public class SetBlockType : behavior.Action<GameState>
  {
    private BrainConfig config;

    public SetBlockType(BrainConfig config)
    {
      this.config = config;
    }
      
    public override behavior.Result Update(GameState state)
    {
      AIDataHelper.BlockType = AIDataHelper.DetermineBlockType( config, ArenaSim.GetPlayingMove( state.arenaState.State, state.opponent.player.Id ) );
      return base.Update(state);
    }
  }
}
