// Stand-in for the game's yaml helper: hands on to YamlDotNet.
using YamlDotNet.Serialization;

namespace yaml
{
	public static class YamlDeserializer
	{
		public static T Deserialize<T>(string text)
		{
			return new DeserializerBuilder().Build().Deserialize<T>(text);
		}
	}

	public static class YamlSerializer
	{
		public static string Serialize(object graph)
		{
			return new SerializerBuilder().DisableAliases().Build().Serialize(graph);
		}
	}
}
