/*
 * Reads text files from disk, logging each file name before reading it.
 */
using System;
using System.IO;

namespace tkd_ai_player {
	public class TextResourceFileRepository : ITextResourceRepository {
		string prefix;

		public TextResourceFileRepository(string pPrefix) {
			prefix = pPrefix;
		}

		public string LoadText(string path) {
			// Plain concatenation adds no separator, so the prefix needs its own trailing slash:
			// "data/" plus "ai_player/Easy" gives "data/ai_player/Easy.txt".
			var filename = this.prefix + path + ".txt";
			Console.WriteLine("loading:"+filename);
			return File.ReadAllText(filename);
		}
	}
}
