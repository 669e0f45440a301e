/*
 * Internal action node over GameState that declares no members, inheriting everything from
 * behavior.Action.
 */
using System;
using behavior;
using tkd;

namespace tkd_ai_brain
{
  internal class MoveTowardsAction : behavior.Action<GameState>
  {
  }
}
