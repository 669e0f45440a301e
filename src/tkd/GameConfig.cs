/*
 * Holds a build hash and an ArenaConfig, which the constructor always creates.
 */
namespace tkd
{
	public class GameConfig
    {
		public byte[] buildHash;
		public ArenaConfig arenaConfig;
		public GameConfig() {
			arenaConfig = new ArenaConfig();
		}
    }
}
