using System.IO;
using ProtoBuf;

namespace tkd
{
	/// <summary>
	/// Loads assets from a data folder: protobuf messages under avatars/, moves/ and anims/, text as
	/// path + ".txt".
	/// </summary>
	public class Repository
	{
		string root;

		public Repository(string root)
		{
			this.root = root;
		}

		/// <summary>
		/// Both forms of the avatar are the same asset; the flag changes nothing that is loaded.
		/// </summary>
		public Avatar LoadAvatarNew(string name, bool singlePlayer)
		{
			return Load<Avatar>("avatars", name);
		}

		public Move LoadMove(string name)
		{
			return Load<Move>("moves", name);
		}

		public Anim LoadAnim(string name)
		{
			return Load<Anim>("anims", name);
		}

		public string LoadText(string path)
		{
			return File.ReadAllText(Path.Combine(root, path + ".txt"));
		}

		T Load<T>(string folder, string name)
		{
			using (var file = File.OpenRead(Path.Combine(root, folder, name + ".bin"))) {
				return Serializer.Deserialize<T>(file);
			}
		}
	}
}
