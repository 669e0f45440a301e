/*
 * Per-frame snapshot of both avatars and the arena that SensorySystem builds and every node reads.
 * Equality and hash use only the frame number, so two snapshots of one frame compare equal.
 */
using tkd;

namespace tkd_ai_brain
{
  public struct GameState
  {
    public AvatarState me;
    public AvatarState opponent;
    public EphemeralState arenaState;

    public ArenaConfig arenaConfig;
    public float avatarDistance;
    public int frame;

    public override bool Equals(object obj)
    {
      if (obj is GameState) {
        if (frame == ((GameState)obj).frame)
        {
          return true;
        }
      }
      return false;
    }

    public override string ToString()
    {
      return string.Format ("[me:{0} opponent:{1}", me, opponent);
    }

    public override int GetHashCode()
    {
      return frame.GetHashCode();
    }
  }
}
