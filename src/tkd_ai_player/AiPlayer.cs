/*
 * Runs one AI decision per call. Update clones the world into an ephemeral state, senses it from
 * this player's index, and lets the brain pick a WantAction. It then maps that to button input and
 * mirrors the direction buttons for a right-side avatar. Reset only resets the brain.
 */
using tkd;
using tkd_ai_nerve;
using tkd_ai_brain;
using behavior;
using System.Collections.Generic;
using UnityEngine;

namespace tkd_ai_player
{
  public class AiPlayer
  {
    // i am using the playerIndex here, because it keeps changing.
    // it's either 0 or 1

    private int playerIndex;
    private AvatarBrain _brain;
    private ArenaConfig _arenaConfig;
    private tkd_ai_brain.BrainConfig brainConfig = new tkd_ai_brain.BrainConfig();
    private Queue<GameState> delayedStimuli = new Queue<GameState>();

    public AiPlayer(ArenaConfig config, tkd_ai_brain.BrainConfig pBrainConfig, int iAmPlayerIndex, uint seed)
    {
      brainConfig = pBrainConfig;
      _arenaConfig = config;
      _brain = new AvatarBrain( brainConfig, seed );
      playerIndex = iAmPlayerIndex;
    }

    public void Reset()
    {
      _brain.Reset();
    }

    public Input2 Update(World arenaState)
    {
      // The clone is disposed when this block exits, after the brain has used the GameState built
      // on it.
      using (EphemeralState state = arenaState.CloneAsEphemeral())
      {
        var gameState = SensorySystem.Sense(_arenaConfig, state, playerIndex);
        var want = _brain.Think(gameState);
        var response = NervousSystem.Response(want, gameState);

        // correct response (mirroring x-axis in ai is not reversed)
        if(!gameState.me.isLeft)
        {
          // Only one direction is swapped because Response never sets both; for example, a
          // right-side Forward want becomes ButtonBackward.
          if (response.ButtonForward)
          {
            response.ButtonForward = false;
            response.ButtonBackward = true;
          }
          else if (response.ButtonBackward)
          {
            response.ButtonBackward = false;
            response.ButtonForward = true;
          }
        }
        return response;
      }
    }
  }
}
