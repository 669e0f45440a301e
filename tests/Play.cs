/*
 * Gives the tests a short way to drive a match. In builds an Input2 from key letters, and the Run
 * overloads step one simulation frame at a time for one or two inputs. Intro moves into the Arena.
 * P, Distance and Count read the confirmed world and the event log that the constructor's callback
 * fills.
 */
using System;
using System.Collections.Generic;
using tkd;

namespace tkd_tests
{
	/// <summary>
	/// Drives a tkd_game.Game one frame an update, as the engine front end does, and keeps the
	/// events of every confirmed frame.
	/// </summary>
	public unsafe class Play : IDisposable
	{
		public static readonly string Data = AppContext.BaseDirectory + "data/";
		public readonly tkd_game.Game Game;
		/// <summary>
		/// Filled by the confirmed-state callback; each event is copied together with the arena
		/// frame it was confirmed on.
		/// </summary>
		public readonly List<(int frame, State.Arena.Event e)> Events = new List<(int, State.Arena.Event)>();

		public Play(tkd_game.GameConfig.Mode mode, string ai = null)
		{
			Game = new tkd_game.Game(new tkd_game.GameConfig { mode = mode, repository = new Repository(Data), aiConfigFile = ai });
			Game.StateConfirmedCallback = w => {
				for (int i = 0; i < w.Arena()->EventCount; i++) {
					Events.Add((w.Arena()->Frame, *w.Event(i)));
				}
			};
		}

		public static Input2 In(string keys, byte action = Input2.ACTION_NONE)
		{
			// F forward, B backward, K block, L low, H high, P power; any other letters are
			// ignored and order does not matter, so "KH" equals "HK".
			return new Input2 { Action = action, ButtonForward = keys.Contains('F'), ButtonBackward = keys.Contains('B'), ButtonBlock = keys.Contains('K'),
				ButtonLow = keys.Contains('L'), ButtonHigh = keys.Contains('H'), ButtonPower = keys.Contains('P') };
		}

		public void Run(int frames, Input2 p0, Input2 p1)
		{
			for (int i = 0; i < frames; i++) {
				Game.Update(GameRunner.SIMULATION_FRAME_TIME, p0, p1);
			}
		}

		/// <summary>
		/// The one-input overload, for a single-player match where the game supplies player 1's
		/// input.
		/// </summary>
		public void Run(int frames, Input2 p0)
		{
			for (int i = 0; i < frames; i++) {
				Game.Update(GameRunner.SIMULATION_FRAME_TIME, p0);
			}
		}

		/// <summary>
		/// GOTO_INTRO, then the countdown, so the next frame is fought in the Arena.
		/// </summary>
		public void Intro(bool split = true)
		{
			var intro = In("", Input2.ACTION_GOTO_INTRO);
			// In split screen both players must send GOTO_INTRO on the same frame.
			if (split) {
				Run(1, intro, intro);
				Run(WorldSim.COUNTDOWN_FRAMES, In(""), In(""));
			} else {
				Run(1, intro);
				Run(WorldSim.COUNTDOWN_FRAMES, In(""));
			}
		}

		public World World { get { return Game.ConfirmedState; } }
		public State.Arena.Player P(int i) { return *World.Player(i); }
		/// <summary>
		/// Player 1's raw x minus player 0's: positive while player 1 stands to the right, as with
		/// the 3000 at the start of a split-screen match.
		/// </summary>
		public int Distance { get { return P(1).Position.x.raw - P(0).Position.x.raw; } }

		public int Count(State.Arena.EventType type, int player)
		{
			// Counts events of the given type whose Player field equals the index, over every
			// frame seen so far.
			return Events.FindAll(x => x.e.EventType == type && x.e.Player == player).Count;
		}

		public void Dispose()
		{
			Game.Dispose();
		}
	}
}
