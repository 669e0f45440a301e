/*
 * Reads every line of standard input into per-frame input pairs before the game exists, then
 * drives Game.Update at the fixed simulation frame time. Split screen passes both sides of a frame
 * and single player passes only the first. LAN mode paces the updates against a wall clock through
 * PlayLan. A confirmed state is printed on every 30th confirmation and whenever the world holds
 * events. The exit code is 2 for bad arguments, 1 when the connection fails, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using tkd;
using tkd.net2;
using UdpKit;

namespace example
{
	/// <summary>
	/// Does the engine front end's part: one line of standard input a frame, Game.Update, and what a
	/// renderer would show of the confirmed frames.
	/// </summary>
	public static unsafe class Program
	{
		const string USAGE = "usage: example single <aiConfig> | split | lan <broadcastAddress> host|join  (one input line a frame on stdin)";
		const double FRAME = GameRunner.SIMULATION_FRAME_TIME;

		public static int Main(string[] args)
		{
			var config = new tkd_game.GameConfig { repository = new Repository("data/"), deviceName = Environment.MachineName };
			string mode = args.Length > 0 ? args[0] : "";
			// Each mode needs its exact argument count; any other combination falls through to the
			// usage message.
			if (mode == "single" && args.Length == 2) {
				config.mode = tkd_game.GameConfig.Mode.SinglePlayer;
				config.aiConfigFile = args[1];
			} else if (mode == "split" && args.Length == 1) {
				config.mode = tkd_game.GameConfig.Mode.SplitScreen;
			} else if (mode == "lan" && args.Length == 3 && (args[2] == "host" || args[2] == "join")) {
				config.mode = tkd_game.GameConfig.Mode.LocalAreaNetwork;
				config.broadcastAddress = UdpIPv4Address.Parse(args[1]);
			} else {
				Console.Error.WriteLine(USAGE);
				return 2;
			}

			var frames = new List<Input2[]>();
			string line;
			// Standard input must reach its end before the game is built, so in LAN mode a piped
			// file is parsed completely before any networking starts.
			while ((line = Console.In.ReadLine()) != null) {
				Parse(line, frames);
			}

			var game = new tkd_game.Game(config);
			int confirmed = 0;
			game.StateConfirmedCallback = w => {
				// The counter starts at 0, so the 1st, 31st and 61st confirmations are shown, plus
				// any frame that recorded events.
				if (confirmed++ % 30 == 0 || w.Arena()->EventCount > 0) {
					Show(w);
				}
			};
			int result = 0;
			if (config.mode == tkd_game.GameConfig.Mode.LocalAreaNetwork) {
				// args[2] was already checked to be host or join in the mode test above.
				result = PlayLan(game, args[2] == "host", frames);
			} else {
				foreach (var input in frames) {
					if (config.mode == tkd_game.GameConfig.Mode.SplitScreen) {
						// A line without '|' leaves input[1] default, so player 1 sends nothing on
						// that frame.
						game.Update(FRAME, input[0], input[1]);
					} else {
						game.Update(FRAME, input[0]);
					}
				}
			}
			game.Dispose();
			return result;
		}

		/// <summary>
		/// Waits for a session (join takes the first found) and the connection, then plays in real
		/// time and goes on a second after the last line so the peer's inputs are confirmed.
		/// </summary>
		static int PlayLan(tkd_game.Game game, bool host, List<Input2[]> frames)
		{
			var clock = Stopwatch.StartNew();
			long ticks = 0;
			Action<Input2> tick = input => {
				// The nth update waits until n frame times have passed since the start; when it is
				// late it skips the sleep and catches up.
				while (clock.Elapsed.TotalSeconds < ticks * FRAME) {
					Thread.Sleep(1);
				}
				ticks++;
				game.Update(FRAME, input);
			};
			if (!host) {
				// The joiner keeps updating with empty input so that sessions can be discovered,
				// and it waits as long as none is found.
				while (game.FoundSessions.Length == 0) {
					tick(new Input2());
				}
				Console.WriteLine("joining {0}", game.FoundSessions[0].Name);
				game.JoinSession(game.FoundSessions[0]);
			}
			// Both sides tick empty frames until connected; either failure status ends the run
			// with 1.
			while (game.NetworkStatus != NetGameStatus.Connected) {
				if (game.NetworkStatus == NetGameStatus.ConnectingFailed || game.NetworkStatus == NetGameStatus.HandshakeFailed) {
					Console.WriteLine("network: {0}", game.NetworkStatus);
					return 1;
				}
				tick(new Input2());
			}
			Console.WriteLine("connected as player {0}", game.LocalPlayerIndex);
			foreach (var input in frames) {
				// Only each frame's first side is sent; tokens after '|' are ignored in LAN mode.
				tick(input[0]);
			}
			// SIMULATION_FPS empty frames, the extra second during which the peer's last inputs
			// can be confirmed.
			for (int i = 0; i < GameRunner.SIMULATION_FPS; i++) {
				tick(new Input2());
			}
			Console.WriteLine("network: {0}, ping {1:0.000} s (aliased {2:0.000} s), {3} bytes/s", game.NetworkStatus, game.Ping, game.AliasedPing, game.BytesPerSecondSent);
			return 0;
		}

		static void Show(World w)
		{
			Console.WriteLine("frame {0} {1}", w.Arena()->Frame, w.State->PhaseSimulated);
			for (int i = 0; i < 2; i++) {
				var p = w.Player(i);
				Console.WriteLine("  p{0} x={1:0.000} {2} {3} stamina {4}/{5} points {6}", i, (float)p->Position.x,
					p->IsRight ? "faces -x" : "faces +x", ArenaSim.GetPlayingMove(w, i).name, p->Stamina, p->StaminaMax, p->Points);
			}
			for (int i = 0; i < w.Arena()->EventCount; i++) {
				Console.WriteLine("  event {0} on p{1}", w.Event(i)->EventType, w.Event(i)->Player);
			}
		}

		/// <summary>
		/// "[count] tokens [| tokens]": the count repeats the line; after '|' come player 1's tokens.
		/// </summary>
		static void Parse(string line, List<Input2[]> frames)
		{
			var sides = line.Split('|');
			// A null separator splits on whitespace, and empty entries are dropped.
			var tokens = sides[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			int count = 1, first = 0;
			// "3 F H | B" gives three frames of forward plus high for player 0 and backward for
			// player 1. When the first token is not a number, TryParse leaves count at 0, so it is
			// set back to 1. A count of 0 or less adds no frames.
			if (tokens.Length > 0 && int.TryParse(tokens[0], out count)) {
				first = 1;
			} else {
				count = 1;
			}
			var input = new Input2[2];
			try {
				input[0] = ParseSide(tokens, first);
				if (sides.Length > 1) {
					input[1] = ParseSide(sides[1].Split((char[])null, StringSplitOptions.RemoveEmptyEntries), 0);
				}
			} catch (FormatException e) {
				Console.WriteLine("unknown input '{0}' in: {1}", e.Message, line);
				input = new Input2[2];
			}
			for (int i = 0; i < count; i++) {
				frames.Add(input);
			}
		}

		static Input2 ParseSide(string[] tokens, int first)
		{
			var input = new Input2();
			for (int i = first; i < tokens.Length; i++) {
				string token = tokens[i];
				// Reads the following token as a byte from 0 to 255 and moves the shared loop
				// index past it; a missing or unparsable value throws with the command as the
				// message.
				Func<byte> next = () => {
					byte value;
					if (i + 1 >= tokens.Length || !byte.TryParse(tokens[++i], out value)) {
						throw new FormatException(token);
					}
					return value;
				};
				// Buttons accumulate across tokens, while a later action replaces an earlier one
				// on the same side.
				switch (token) {
				case "F": input.ButtonForward = true; break;
				case "B": input.ButtonBackward = true; break;
				case "K": input.ButtonBlock = true; break;
				case "L": input.ButtonLow = true; break;
				case "H": input.ButtonHigh = true; break;
				case "P": input.ButtonPower = true; break;
				case "select": input.Action = Input2.ACTION_GOTO_SELECT; break;
				case "load": input.Action = Input2.ACTION_GOTO_LOAD; break;
				case "intro": input.Action = Input2.ACTION_GOTO_INTRO; break;
				case "score": input.Action = Input2.ACTION_GOTO_SCORE; break;
				case "pause": input.Action = Input2.ACTION_PAUSE; break;
				case "avatar": input.Action = Input2.ACTION_SELECT_AVATAR; input.Avatar = next(); break;
				case "arena": input.Action = Input2.ACTION_SELECT_ARENA; input.Arena = next(); break;
				case "dance": input.Action = Input2.ACTION_SELECT_DANCE; input.Dance = next(); break;
				case "powers":
					input.Action = Input2.ACTION_SELECT_POWERS;
					input.Power0 = next();
					input.Power1 = next();
					input.Power2 = next();
					break;
				case "name":
					// The name is taken as the next token verbatim.
					if (i + 1 >= tokens.Length) {
						throw new FormatException(token);
					}
					input.Action = Input2.ACTION_SELECT_NAME;
					input.Name = tokens[++i];
					break;
				default:
					throw new FormatException(token);
				}
			}
			return input;
		}
	}
}
