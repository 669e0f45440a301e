/*
 * Builds the GameState the AI reads each update from an ephemeral arena state. Sense fills the
 * world data and calls SenseAvatar for my index and the other one. SenseAvatar derives position,
 * side, corner flag, mode, attack flags and stamina percentage from the arena simulation.
 */
using tkd;
using UnityEngine;
using behavior;

namespace tkd_ai_nerve
{
  public static class SensorySystem
  {
    public static unsafe tkd_ai_brain.GameState Sense(ArenaConfig arenaConfig, tkd.EphemeralState arenaState, int iAmPlayerIndex)
    {
      tkd_ai_brain.GameState state = new tkd_ai_brain.GameState() ;
      state.arenaState = arenaState;
      state.arenaConfig = arenaConfig;
      state.frame = arenaState.State.Arena()->Frame;
      state.me = SenseAvatar( arenaState.State, iAmPlayerIndex );
      // Player indices are 0 or 1, so 1 minus my index picks the opponent.
      state.opponent = SenseAvatar( arenaState.State, 1 - iAmPlayerIndex );
      state.avatarDistance = (float)tkd.Real3.Distance( arenaState.State.Player( 0 )->Position, arenaState.State.Player( 1 )->Position );

      return state;
    }

    static unsafe tkd_ai_brain.AvatarState SenseAvatar(World S, int p)
    {
      tkd_ai_brain.AvatarState state = new tkd_ai_brain.AvatarState();
      state.avatar = S.Avatars[ p ];
      state.attack = new tkd_ai_brain.Attack();
      var normalized = ArenaSim.GetNormalizedAvatarPosition(S, p);
      state.normalizedArenaPosition = normalized;
      state.position = S.Player( p )->Position;
      // Counts only exact end positions, whereas IAmCornered uses a 0.02 margin.
      state.isCornered = normalized == 0.0f || normalized == 1.0f;
      state.player = *S.Player( p );
      state.isLeft = !S.Player( p )->IsRight;
      tkd_ai_brain.AvatarState.Mode mode = tkd_ai_brain.AvatarState.Mode.IdleClosePosition;

      // Modes are tested in priority order: stunned, attacking, blocking. If none matches, the
      // mode stays IdleClosePosition.
      if (ArenaSim.IsStunned( S, p ))
      {
        mode = tkd_ai_brain.AvatarState.Mode.Stunned;
      }
      else if ( ArenaSim.IsAttacking( S, p ) )
      {
        // Any sensed attack counts as blockable now; other avatars keep the values new Attack()
        // gave.
        state.attack.canBeBlockedByOpponent = true;
        state.attack.canBeBlockedByOpponentInTheFuture = ArenaSim.CanActiveAttackBeBlockedInTheFuture( S, p );
        mode = tkd_ai_brain.AvatarState.Mode.Attacking;
      }
      else if (ArenaSim.IsBlocking( S, p ))
      {
        mode = tkd_ai_brain.AvatarState.Mode.Blocking;
      }

      state.mode = mode;
      // This guard prevents division by zero; stamina 30 of maximum 60 gives 30 * 100 / 60 = 50.
      if (S.Player( p )->StaminaMax > 0)
        state.staminaPercentage = (uint)( S.Player( p )->Stamina * 100 / S.Player( p )->StaminaMax );
      else
        state.staminaPercentage = 0;

      state.attack.canCounterAttack = false;

      return state;
    }
  }
}
