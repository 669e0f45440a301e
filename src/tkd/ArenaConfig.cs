/*
 * Loads two avatars from the repository and turns their move and anim name references into loaded
 * objects. The repository must be set and LoadAvatars called before GetAvatarNew returns anything
 * but null.
 */
using System;
using UnityEngine;

namespace tkd
{
	public class ArenaConfig
	{
		private Avatar _avatarNew0;
		private Avatar _avatarNew1;

		public string avatar0Name;
		public string avatar1Name;

		public Repository repository;


		public Avatar GetAvatarNew(int id)
		{
			// Only ids 0 and 1 are valid; any other id throws IndexOutOfRangeException.
			if (id == 0) {
				return _avatarNew0;
			} else if (id == 1) {
				return _avatarNew1;
			}
			else throw new IndexOutOfRangeException();
		}


		public void LoadAvatars(bool singlePlayerMode = false) {
			_avatarNew0 = repository.LoadAvatarNew("AvatarMale01", false);
			// Both slots load the same asset, and only the second passes singlePlayerMode.
			_avatarNew1 = repository.LoadAvatarNew("AvatarMale01", singlePlayerMode);
			
			InitAvatar(_avatarNew0);
			InitAvatar(_avatarNew1);
		}
		
		private void InitAvatar(Avatar av) {
			// Replaces any existing moves array, so moves[i] lines up index for index with
			// moveRefs[i], and anims[j] with animRefs[j].
			av.moves = new Move[av.moveRefs.Length];
			for (int i = 0; i < av.moves.Length; ++i) {
				av.moves[i] = repository.LoadMove(av.moveRefs[i].name);
				av.moves[i].anims = new Anim[av.moves[i].animRefs.Length];
				for (int j = 0; j < av.moves[i].anims.Length; ++j) {
					av.moves[i].anims[j] = repository.LoadAnim(av.moves[i].animRefs[j]);
				}
			}
		}
	}
}
