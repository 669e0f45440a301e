/*
 * Action node over GameState that declares no members, inheriting everything from behavior.Action.
 */
using System;
using behavior;
using tkd;

namespace tkd_ai_brain
{
  public class MoveAwayAction : behavior.Action<GameState>
  {
  }
}
