/*
 * Holds the brain config name read from the debug YAML by CreateDebugAiPlayer.
 */
using yaml;

namespace tkd_ai_player
{
  public class DebugAiPlayerConfig
  {
    public string name;
  }
}
