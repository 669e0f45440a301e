/*
 * Creates AI players from named brain configs loaded through a text repository. The debug path
 * first reads the YAML text at ai_player/debug to find the config name, then follows CreatePlayer.
 */
using tkd;
using yaml;
using tkd_ai_brain;

namespace tkd_ai_player
{
  public static class AiPlayerCreator
  {
    public static AiPlayer CreatePlayer(ArenaConfig arenaConfig, int iAmPlayerIndex, ITextResourceRepository repository, string name)
    {
      // load AI Config
      var brainConfig = AvatarBrainConfigLoader.Load( repository, name );
      // The fixed seed 99 gives every created player the same brain seed.
      return new AiPlayer( arenaConfig, brainConfig, iAmPlayerIndex, 99);
    }

    public static AiPlayer CreateDebugAiPlayer(
      ArenaConfig arenaConfig,
      int iAmPlayerIndex,
      ITextResourceRepository repository )
    {
      string ymlText = repository.LoadText( "ai_player/debug" );
      var debugAiPlayerConfig = YamlDeserializer.Deserialize<DebugAiPlayerConfig>( ymlText );
      return CreatePlayer( arenaConfig, iAmPlayerIndex, repository, debugAiPlayerConfig.name );
    }
  }
}
