/*
 * Converts BrainConfig to and from YAML text as a matched pair, through the yaml library's
 * serializer and deserializer.
 */
using tkd_ai_brain;

namespace tkd_ai_player {
	public static class BrainConfigSerializer {
		public static BrainConfig Deserialize(string s) {
			return yaml.YamlDeserializer.Deserialize<BrainConfig>(s);
		}

		public static string Serialize(BrainConfig config) {
			return yaml.YamlSerializer.Serialize(config);
		}
	}
}
