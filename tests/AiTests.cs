/*
 * Drives computer-controlled fighters through the Play harness and checks the inputs and events
 * they produce. Single-player matches let the game's own AI play player 1 under a named preset.
 * The split-screen tests instead build an AiPlayer, or single brain actions, by hand: they feed
 * each one the confirmed world every frame and play its result as an input. Hit and Block counts
 * from Play's confirmed-frame log show whether attacks landed or were stopped.
 */
using System.Collections.Generic;
using tkd;
using tkd_ai_player;
using Xunit;
using Assert = Xunit.Assert;
using static tkd_tests.Play;
using EventType = tkd.State.Arena.EventType;

namespace tkd_tests
{
	public unsafe class AiTests
	{
		/// <summary>
		/// Starts a single-player match with the named AI preset and runs the one-input intro, so
		/// the returned Play is already fighting in the Arena.
		/// </summary>
		static Play Single(string ai)
		{
			var play = new Play(tkd_game.GameConfig.Mode.SinglePlayer, ai);
			play.Intro(false);
			return play;
		}

		[Fact]
		public void HardWalksInAndLandsAttacks()
		{
			using (var play = Single("Hard")) {
				// Player 0 stays idle for 60 * 20 frames; Hit events on player 0 and points for
				// player 1 show the AI closed in and scored.
				play.Run(60 * 20, In(""));
				Assert.True(play.Count(EventType.Hit, 0) > 0);
				Assert.True(play.P(1).Points > 0);
			}
		}

		[Fact]
		public void HardBlocksSomeAttacksAndTakesOthers()
		{
			using (var play = Single("Hard")) {
				for (int i = 0; i < 60 * 40; i++) {
					// Player 0 walks forward while farther than 1300 from the AI, and otherwise
					// kicks high on every thirtieth arena frame, so the AI faces repeated attacks
					// in range.
					var keys = play.Distance > 1300 ? "F" : play.Game.ConfirmedState.Arena()->Frame % 30 == 0 ? "H" : "";
					play.Run(1, In(keys));
				}
				// Over 40 seconds both a block and a hit on player 1 are expected, so the preset
				// stops some kicks but not every one.
				Assert.True(play.Count(EventType.Block, 1) > 0);
				Assert.True(play.Count(EventType.Hit, 1) > 0);
			}
		}

		[Fact]
		public void PassiveOnlyMoves()
		{
			using (var play = Single("Passive")) {
				var moved = false;
				for (int i = 0; i < 60 * 30; i++) {
					play.Run(1, In(""));
					// The input player 1 sent as the confirmed world stored it, which is what the
					// Passive AI pressed this frame.
					var input = *play.World.Input(1);
					Assert.False(input.ButtonLow || input.ButtonHigh || input.ButtonBlock || input.ButtonPower);
					moved |= input.ButtonForward || input.ButtonBackward;
				}
				Assert.True(moved);
				// Neither side ever attacks, so no Hit on player 0 can occur.
				Assert.Equal(0, play.Count(EventType.Hit, 0));
			}
		}

		[Fact]
		public void RightSideAiEvadesAwayFromTheAttack()
		{
			using (var play = new Play(tkd_game.GameConfig.Mode.SplitScreen)) {
				play.Intro();
				play.Run(45, In("F"), In(""));
				var config = AvatarBrainConfigLoader.GetBrainConfig("Easy");
				// An evade chance of 100 takes the random roll out of the evade choice, and the
				// pre-defense reaction time is replaced by a default-constructed span.
				config.ChanceEvade = new tkd_ai_brain.Chance { Value = 100 };
				config.PreDefenseReactionTime = new tkd_ai_brain.BrainConfig.TimeSpan();
				// An AiPlayer for player index 1 built outside the game, so its inputs can be
				// recorded and then played by hand.
				var ai = new AiPlayer(play.Game.GameConfig.arenaConfig, config, 1, 7);
				int distance = play.Distance;
				play.Run(1, In("H"), In(""));
				var inputs = new List<Input2>();
				for (int i = 0; i < 8; i++) {
					// The AI reads the current confirmed world, and its answer is played as player
					// 1's input on the next frame.
					inputs.Add(ai.Update(play.World));
					play.Run(1, In(""), inputs[i]);
				}
				// Away from player 0 is +x, which is ButtonForward.
				Assert.Contains(inputs, input => input.ButtonForward && !input.ButtonBackward);
				Assert.True(play.Distance > distance);
			}
		}

		[Fact]
		public void LeftSideAiTimesItsBlockOnTheKickAndForeseesItHold()
		{
			using (var play = new Play(tkd_game.GameConfig.Mode.SplitScreen)) {
				play.Intro();
				// Player 0 holds block while player 1 walks toward it, since backward is -x for
				// player 1.
				play.Run(56, In("K"), In("B"));
				var config = AvatarBrainConfigLoader.GetBrainConfig("Hard");
				// The first-block frame of 7 asserted at the end rests on this margin of 2.
				config.PreActiveBlocking = new tkd_ai_brain.Time { Value = 2 };
				// The block and evade actions are updated directly from player 0's perception,
				// without an AiPlayer around them.
				var block = new tkd_ai_brain.BlockAction(config);
				var evade = new tkd_ai_brain.EvadeAction();
				int firstBlock = -1;
				for (int frame = 0; frame < 20; frame++) {
					// Player 1 presses high only on frame 0 to start its kick; player 0 keeps
					// holding block.
					play.Run(1, In("K"), In(frame == 0 ? "H" : ""));
					// Sensing works on an ephemeral clone of the confirmed world, which the using
					// block disposes each frame.
					using (var state = play.World.CloneAsEphemeral()) {
						var seen = tkd_ai_nerve.SensorySystem.Sense(play.Game.GameConfig.arenaConfig, state, 0);
						block.Update(seen);
						// Keeps the first frame on which the block action triggered; later frames
						// leave it unchanged.
						firstBlock = firstBlock < 0 && block.Triggered ? frame : firstBlock;
						// Player 0 holds its block, so the look-ahead foresees no hit.
						Assert.NotEqual(behavior.Result.Fail, evade.Update(seen));
					}
				}
				Assert.Equal(1, play.Count(EventType.Block, 0));
				// The high kick's first active frame is 10: blocking starts two frames before it,
				// looking one frame ahead.
				Assert.Equal(7, firstBlock);
			}
		}

		/// <summary>
		/// Records every requested path in order and reads the text from the test data folder.
		/// </summary>
		class Recorder : ITextResourceRepository
		{
			public List<string> Paths = new List<string>();

			public string LoadText(string path)
			{
				Paths.Add(path);
				return new TextResourceFileRepository(Data).LoadText(path);
			}
		}

		[Fact]
		public void DebugPlayerLoadsTheNamedBrain()
		{
			var arena = new ArenaConfig { repository = new Repository(Data) };
			arena.LoadAvatars(true);
			var recorder = new Recorder();
			Assert.NotNull(AiPlayerCreator.CreateDebugAiPlayer(arena, 1, recorder));
			// The debug file is read first, followed by the Hard brain, so loading the debug
			// player leads to a second load.
			Assert.Equal(new[] { "ai_player/debug", "ai_player/Hard" }, recorder.Paths);
		}
	}
}
