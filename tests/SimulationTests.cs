/*
 * Checks the fight simulation exactly, using split-screen Play runs with set frame counts and
 * asserting distances, points, stamina and playing moves. Further tests drive a bare GameRunner to
 * cover prediction, out-of-order confirmation, rollback and the limit on predicted frames.
 * ProtoBuf storage of a move and avatar loading are checked last.
 */
using System;
using tkd;
using Xunit;
using Assert = Xunit.Assert;
using static tkd_tests.Play;
using EventType = tkd.State.Arena.EventType;

namespace tkd_tests
{
	public unsafe class SimulationTests
	{
		/// <summary>
		/// Split screen has no AI, so every input for both players comes from the test.
		/// </summary>
		static Play Split()
		{
			return new Play(tkd_game.GameConfig.Mode.SplitScreen);
		}

		[Fact]
		public void SplitScreenMatchFromIntroToScore()
		{
			using (var play = Split()) {
				play.Intro();
				Assert.Equal(SimulationPhase.Arena, play.World.State->PhaseSimulated);
				Assert.Equal(3000, play.Distance);

				play.Run(55, In("F"), In(""));
				// 55 frames of walking close 1650 units, from 3000 to 1350, which is within range
				// of the high kick.
				Assert.Equal(1350, play.Distance);
				int stamina = play.P(0).Stamina;

				// A high kick in range lands: Hit on player 1, points for player 0, player 1 stunned.
				play.Run(1, In("H"), In(""));
				play.Run(12, In(""), In(""));
				Assert.Equal(1, play.Count(EventType.Hit, 1));
				Assert.Equal(3, play.P(0).Points);
				Assert.True(ArenaSim.IsStunned(play.World, 1));
				Assert.True(play.P(0).Stamina < stamina);
				// The hit pushed player 1 back by 250.
				Assert.Equal(1350 + 250, play.Distance);

				// The same kick into a high block scores nothing and gives a block event.
				play.Run(40, In("F"), In("KH"));
				// Player 1 holds block with high during the whole kick.
				play.Run(1, In("H"), In("KH"));
				play.Run(30, In(""), In("KH"));
				Assert.Equal(1, play.Count(EventType.Block, 1));
				Assert.Equal(3, play.P(0).Points);

				// A backward low attack clinches.
				play.Run(1, In("LB"), In(""));
				play.Run(30, In(""), In(""));
				Assert.Equal(1, play.Count(EventType.ClinchTarget, 1));

				// Stamina comes back once the clinch's cooldown of 60 frames is over.
				stamina = play.P(0).Stamina;
				play.Run(25, In(""), In(""));
				// Unchanged after 25 frames, then higher after 10 more: the 60-frame cooldown ends
				// in between.
				Assert.Equal(stamina, play.P(0).Stamina);
				play.Run(10, In(""), In(""));
				Assert.True(play.P(0).Stamina > stamina);

				// Walking stops at the other fighter and at the arena's bound.
				play.Run(200, In("F"), In("B"));
				// Walking into each other stops at 500 apart, however long both keep walking.
				Assert.Equal(500, play.Distance);
				play.Run(300, In("F"), In("F"));
				// Player 1 is held at ARENA_BOUND while player 0 keeps pushing, and the gap stays
				// 500.
				Assert.Equal(WorldSim.ARENA_BOUND, play.P(1).Position.x.raw);
				Assert.Equal(500, play.Distance);

				var score = In("", Input2.ACTION_GOTO_SCORE);
				play.Run(1, score, score);
				Assert.Equal(SimulationPhase.Scoreboard, play.World.State->PhaseSimulated);
				Assert.Equal(MoveType.Dance, ArenaSim.GetPlayingMoveType(play.World, 0));
			}
		}

		[Fact]
		public void AttackWithoutStaminaFails()
		{
			using (var play = Split()) {
				play.Intro();
				// Eight kicks, each followed by 30 idle frames, bring stamina below 150, the cost
				// of one kick.
				for (int i = 0; i < 8; i++) {
					play.Run(1, In("H"), In(""));
					play.Run(30, In(""), In(""));
				}
				Assert.True(play.P(0).Stamina < 150);
				play.Run(1, In("H"), In(""));
				// With too little stamina, pressing high plays AttackStaminaFail instead of the
				// kick.
				Assert.Equal(MoveType.AttackStaminaFail, ArenaSim.GetPlayingMoveType(play.World, 0));
			}
		}

		[Fact]
		public void BlockAnswersByButton()
		{
			// The attacker paid 150 for the kick; the block's answer adds its own cost.
			foreach (var (block, stamina) in new[] { ("KH", 750), ("K", 800), ("KL", 850) }) {
				using (var play = Split()) {
					play.Intro();
					play.Run(55, In("F"), In(""));
					play.Run(1, In("H"), In(block));
					play.Run(20, In(""), In(block));
					Assert.Equal(1, play.Count(EventType.Block, 1));
					Assert.Equal(stamina, play.P(0).Stamina);
				}
			}
		}

		[Fact]
		public void PauseHoldsTheArenaAndSelectionsAreStored()
		{
			using (var play = Split()) {
				play.Intro();
				// Power0 of 2 is stored, and pressing P after the pause plays Power_FocusKick.
				var powers = new Input2 { Action = Input2.ACTION_SELECT_POWERS, Power0 = 2 };
				play.Run(1, powers, In(""));
				int frame = play.World.Arena()->Frame;
				// While the pause action is sent, neither the arena frame nor the position moves,
				// even with forward held.
				play.Run(10, In("F", Input2.ACTION_PAUSE), In(""));
				Assert.Equal(frame, play.World.Arena()->Frame);
				Assert.Equal(-WorldSim.START_X, play.P(0).Position.x.raw);
				play.Run(1, In("P"), In(""));
				Assert.Equal("Power_FocusKick", ArenaSim.GetPlayingMove(play.World, 0).name);
			}
		}

		[Fact]
		public void ArenaQueriesAndAMiss()
		{
			using (var play = Split()) {
				play.Intro();
				// Maps -ARENA_BOUND to 1 and +ARENA_BOUND to 0.
				Assert.Equal(1f, ArenaSim.GetNormalizedPosition(-WorldSim.ARENA_BOUND));
				Assert.Equal(0f, ArenaSim.GetNormalizedPosition(WorldSim.ARENA_BOUND));
				Assert.Equal(0, ArenaSim.GetFramesRemaining(play.World, 0));
				play.Run(1, In("H"), In(""));
				// A kick started on this frame has 27 frames left.
				Assert.Equal(27, ArenaSim.GetFramesRemaining(play.World, 0));
				Assert.True(ArenaSim.CanActiveAttackBeBlockedInTheFuture(play.World, 0));
				// Out of range: the kick misses and onMiss costs the attacker 50 more.
				play.Run(20, In(""), In(""));
				// 1000 at the start, minus 150 for the kick, minus 50 for the miss.
				Assert.Equal(1000 - 150 - 50, play.P(0).Stamina);
				Assert.Empty(play.Events);
			}
		}

		/// <summary>
		/// A GameRunner without the Game wrapper, so tests step frames and confirm inputs by hand.
		/// </summary>
		static GameRunner Runner()
		{
			var config = new GameConfig();
			config.arenaConfig.repository = new Repository(Data);
			config.arenaConfig.LoadAvatars();
			return new GameRunner(config);
		}

		/// <summary>
		/// Copies the whole state for an exact byte comparison.
		/// </summary>
		static byte[] Bytes(World w)
		{
			return new ReadOnlySpan<byte>(w.State, State.Size).ToArray();
		}

		[Fact]
		public void RollbackGivesTheStraightWorld()
		{
			var straight = Runner();
			// Gets the same inputs as straight, but learns player 1's inputs late on steps 130 to
			// 229.
			var predicted = Runner();
			Func<int, Input2> p0 = i => i == 0 ? In("", Input2.ACTION_GOTO_INTRO) : In(i > 150 ? "F" : "");
			Func<int, Input2> p1 = i => i == 0 ? In("", Input2.ACTION_GOTO_INTRO) : In(i > 140 && i < 200 ? "B" : i == 205 ? "H" : "");
			for (int i = 0; i < 240; i++) {
				straight.AccumulateTime(GameRunner.SIMULATION_FRAME_TIME);
				straight.SimulateNextFrame(p0(i), p1(i));
				predicted.AccumulateTime(GameRunner.SIMULATION_FRAME_TIME);
				if (i < 130) {
					predicted.SimulateNextFrame(p0(i), p1(i));
				} else if (i < 230) {
					Assert.True(predicted.SimulateNextFramePredicted(p0(i), 0));
					// Every tenth step confirms the ten just played. The runner numbers step k as
					// frame 60 + k, as the next test shows with frame 60.
					if (i % 10 == 9) {
						for (int k = i - 9; k <= i; k++) {
							predicted.ConfirmInput(60 + k, 1, p1(k));
						}
					}
				} else {
					predicted.SimulateNextFrame(p0(i), p1(i));
				}
			}
			// Every predicted frame has been confirmed, so the rolled-back state must equal the
			// straight one byte for byte.
			Assert.Equal(0, predicted.PredictedFrameCount);
			Assert.Equal(Bytes(straight.ConfirmedState), Bytes(predicted.ConfirmedState));
			Assert.Equal(straight.ConfirmedState.Player(0)->Points, predicted.ConfirmedState.Player(0)->Points);
		}

		[Fact]
		public void ALaterInputIsConfirmedOnlyWithTheEarlierOnes()
		{
			var runner = Runner();
			var confirmed = new System.Collections.Generic.List<int>();
			runner.StateConfirmed = s => confirmed.Add(s.FrameNumber);
			for (int i = 0; i < 4; i++) {
				runner.AccumulateTime(GameRunner.SIMULATION_FRAME_TIME);
				runner.SimulateNextFramePredicted(In(""), 0);
				if (i == 1) {
					// Frame 61 is confirmed before 60: nothing is confirmed until 60 arrives, and
					// then both go through in order.
					runner.ConfirmInput(61, 1, In(""));
				} else if (i == 2) {
					runner.ConfirmInput(60, 1, In(""));
				}
			}
			Assert.Equal(new[] { 60, 61 }, confirmed);
			// Four frames predicted and two confirmed leave two predicted.
			Assert.Equal(2, runner.PredictedFrameCount);
		}

		[Fact]
		public void PredictionStopsAtThirtyFrames()
		{
			var runner = Runner();
			for (int i = 0; i < GameRunner.MAX_PREDICTED_FRAMES; i++) {
				runner.AccumulateTime(GameRunner.SIMULATION_FRAME_TIME);
				Assert.True(runner.SimulateNextFramePredicted(In("F"), 0));
			}
			runner.AccumulateTime(GameRunner.SIMULATION_FRAME_TIME);
			// With MAX_PREDICTED_FRAMES outstanding, one more predicted frame is refused.
			Assert.False(runner.SimulateNextFramePredicted(In("F"), 0));
		}

		[Fact]
		public void EphemeralStateDisposedTwiceThrows()
		{
			IDisposable state = Runner().ConfirmedState.CloneAsEphemeral();
			state.Dispose();
			// A second Dispose throws SimulationSanityException.
			Assert.Throws<SimulationSanityException>(() => state.Dispose());
		}

		[Fact]
		public void AZeroPushbackIsStoredAndLoaded()
		{
			var stored = new System.IO.MemoryStream();
			// Round-trips a move with a pushback of zero through ProtoBuf.
			ProtoBuf.Serializer.Serialize(stored, new Move { pushback = 0 });
			stored.Position = 0;
			Assert.Equal(0, ProtoBuf.Serializer.Deserialize<Move>(stored).pushback);
		}

		[Fact]
		public void LoadingFillsBothFighters()
		{
			var arena = new ArenaConfig { repository = new Repository(Data) };
			arena.LoadAvatars(true);
			for (int i = 0; i < 2; i++) {
				var avatar = arena.GetAvatarNew(i);
				Assert.Equal(avatar.moveRefs.Length, avatar.moves.Length);
				// Moves are checked by position: index 4 is Attack_High and index 2 is a
				// ClinchPush.
				Assert.Equal("Attack_High", avatar.moves[4].name);
				Assert.Equal(MoveType.ClinchPush, avatar.moves[2].type);
				Assert.All(avatar.moves, m => Assert.NotEmpty(m.anims[0].frames));
			}
			Assert.Equal(8, arena.GetAvatarNew(0).FindMove(MoveType.Attack).anims[0].firstActiveFrame);
			// Only indices 0 and 1 exist; 2 throws IndexOutOfRangeException.
			Assert.Throws<IndexOutOfRangeException>(() => arena.GetAvatarNew(2));
		}
	}
}
