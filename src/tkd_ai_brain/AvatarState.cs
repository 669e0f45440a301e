/*
 * Plain value snapshot of one fighter: its mode, avatar, current attack, position, corner flag,
 * stamina and arena player, which the behavior nodes read.
 */
using tkd;


namespace tkd_ai_brain
{
   public struct AvatarState
  {
    public enum Mode
    {
      IdleClosePosition,
      IdleFarPosition,
      Attacking,
      Stunned,
      Blocking,
      Dodging
    }

    public Mode mode;
    public Avatar avatar;
    public Attack attack;
    public Real3 position;
    public float normalizedArenaPosition;
    public bool isCornered;
    public uint staminaPercentage;
    public State.Arena.Player player;
    public bool isLeft;

    /// <summary>
    /// Only mode and stamina percentage appear in the text.
    /// </summary>
    public override string ToString()
    {
      return string.Format( "[mode: {0}, Stamina %: {1}", mode, staminaPercentage);
    }
  }
}
