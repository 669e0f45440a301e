/*
 * Adapts the game's Repository to ITextResourceRepository by passing each path through unchanged.
 */
using tkd_ai_player;
using tkd;

namespace tkd_game {
	public class AiRepositoryWrapper : ITextResourceRepository {
		Repository repository;

		public AiRepositoryWrapper(Repository pRepository) {
			repository = pRepository;
		}

		public string LoadText(string path)
		{
			return repository.LoadText(path);
		}
	}
}
