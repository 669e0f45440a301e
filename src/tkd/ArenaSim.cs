namespace tkd
{
	/// <summary>
	/// Read-only queries on a World, on the rules WorldSim plays by.
	/// </summary>
	public static unsafe class ArenaSim
	{
		/// <summary>
		/// 1 at the arena's -x bound, 0 at its +x bound.
		/// </summary>
		public static float GetNormalizedPosition(RealNumber x)
		{
			return (WorldSim.ARENA_BOUND - x.raw) / (2f * WorldSim.ARENA_BOUND);
		}

		public static float GetNormalizedAvatarPosition(World S, int p)
		{
			return GetNormalizedPosition(S.Player(p)->Position.x);
		}

		public static Move GetPlayingMove(World S, int p)
		{
			return S.Avatars[p].moves[S.Player(p)->Move.Index];
		}

		public static MoveType GetPlayingMoveType(World S, int p)
		{
			return GetPlayingMove(S, p).type;
		}

		public static Anim GetPlayingAnim(World S, int p)
		{
			return GetPlayingMove(S, p).anims[S.Player(p)->Move.Anim];
		}

		public static AnimFrame GetPlayingFrame(World S, int p)
		{
			return GetPlayingAnim(S, p).frames[S.Player(p)->Move.FrameCurrent];
		}

		public static bool IsStunned(World S, int p)
		{
			var type = GetPlayingMoveType(S, p);
			return type == MoveType.Hit || type == MoveType.ClinchPushed;
		}

		public static bool IsAttacking(World S, int p)
		{
			switch (GetPlayingMoveType(S, p)) {
			case MoveType.Attack:
			case MoveType.TechAttack:
			case MoveType.DodgeAttack:
			case MoveType.PowerAttack:
			case MoveType.ClinchPush:
				return true;
			}
			return false;
		}

		public static bool IsBlocking(World S, int p)
		{
			return GetPlayingMoveType(S, p) == MoveType.Block;
		}

		/// <summary>
		/// An attack still in its Startup frames can be blocked before it lands.
		/// </summary>
		public static bool CanActiveAttackBeBlockedInTheFuture(World S, int p)
		{
			return IsAttacking(S, p) && GetPlayingFrame(S, p).mode == AnimFrameMode.Startup;
		}

		/// <summary>
		/// Frames left after the current one; 0 for the moves that loop until input leaves them.
		/// </summary>
		public static int GetFramesRemaining(World S, int p)
		{
			var move = GetPlayingMove(S, p);
			if (CanLeave(move.type)) {
				return 0;
			}
			var state = S.Player(p)->Move;
			int frames = move.anims[state.Anim].frames.Length - state.FrameCurrent - 1;
			for (int i = state.Anim + 1; i < move.anims.Length; i++) {
				frames += move.anims[i].frames.Length;
			}
			return frames;
		}

		/// <summary>
		/// Moves that loop and that input may leave at any frame; every other move plays to its end.
		/// </summary>
		internal static bool CanLeave(MoveType type)
		{
			return type == MoveType.Idle || type == MoveType.Forward || type == MoveType.Backward
				|| type == MoveType.Block || type == MoveType.IdleNoStamina;
		}
	}
}
