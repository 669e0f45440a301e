/*
 * Translates between the brain's WantAction values, controller input and avatar moves. Response
 * turns a want into an Input2. Attacks press a height button plus an optional direction, blocks
 * press Block plus an optional height, and movement presses only a direction, which AiPlayer later
 * mirrors for a right-side avatar. GetMoveFromInput and MoveToInput convert attack wants to
 * entries of an avatar's move list, and move names back to wants.
 */
using tkd;
using behavior;

namespace tkd_ai_brain
{
  public static class NervousSystem
  {
    public static Input2 Response(AvatarBrain.WantAction want, GameState state)
    {
      // Any want without a case, such as DoNothing, returns this input as constructed, with no
      // button set here.
      Input2 result = new Input2();

      switch (want)
      {
        case AvatarBrain.WantAction.AttackLow:
          result.ButtonLow = true;
          break;

        case AvatarBrain.WantAction.AttackHigh:
          result.ButtonHigh = true;
          break;

        case AvatarBrain.WantAction.AttackForwardHigh:
          result.ButtonHigh = true;
          result.ButtonForward = true;
          break;

        case AvatarBrain.WantAction.AttackForwardLow:
          result.ButtonLow = true;
          result.ButtonForward = true;
          break;

        case AvatarBrain.WantAction.AttackBackwardHigh:
          result.ButtonHigh = true;
          result.ButtonBackward = true;
          break;

        case AvatarBrain.WantAction.AttackBackwardLow:
          result.ButtonLow = true;
          result.ButtonBackward = true;
          break;

        case AvatarBrain.WantAction.Forward:
          result.ButtonForward = true;
          break;

        case AvatarBrain.WantAction.Backward:
          result.ButtonBackward = true;
          break;

        case AvatarBrain.WantAction.Block:
          result.ButtonBlock = true;
          break;

        case AvatarBrain.WantAction.BlockHigh:
          result.ButtonBlock = true;
          result.ButtonHigh = true;
          break;

        case AvatarBrain.WantAction.BlockLow:
          result.ButtonBlock = true;
          result.ButtonLow = true;
          break;
      }

      return result;
    }

    public static Move GetMoveFromInput(Avatar playerAvatar, AvatarBrain.WantAction want)
    {
      switch (want)
      {
        case AvatarBrain.WantAction.AttackLow:
          // Fixed indices into the moves list, so the list needs at least 11 entries for
          // AttackForwardHigh to resolve.
          return playerAvatar.moves[1];
        case AvatarBrain.WantAction.AttackHigh:
          return playerAvatar.moves[4];
        case AvatarBrain.WantAction.AttackForwardHigh:
          return playerAvatar.moves[10];
        case AvatarBrain.WantAction.AttackForwardLow:
          return playerAvatar.moves[9];
        case AvatarBrain.WantAction.AttackBackwardHigh:
          return playerAvatar.moves[5];
        case AvatarBrain.WantAction.AttackBackwardLow:
          return playerAvatar.moves[2];
      }
      // Non-attack wants, including Block and movement, yield null, so callers must check before
      // using the move.
      return null;
    }

    public static AvatarBrain.WantAction MoveToInput(Move move)
    {
      switch (move.name)
      {
        case "Attack_Bwd_High":
          return AvatarBrain.WantAction.AttackBackwardHigh;
        case "Attack_Bwd_Low":
          return AvatarBrain.WantAction.AttackBackwardLow;
        case "Attack_Fwd_High":
          return AvatarBrain.WantAction.AttackForwardHigh;
        case "Attack_Fwd_Low":
          return AvatarBrain.WantAction.AttackForwardLow;
        case "Attack_High":
          return AvatarBrain.WantAction.AttackHigh;
        case "Attack_Low":
          return AvatarBrain.WantAction.AttackLow;
        case "Block":
          return AvatarBrain.WantAction.Block;
      }
      // Unrecognized names map to DoNothing, for instance the FreeFocusPoint move that
      // LowerFakeAttackChance writes.
      return AvatarBrain.WantAction.DoNothing;
    }
  }
}
