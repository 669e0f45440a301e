/*
 * Runs a local match through a GameRunner, with player 1 driven by an AiPlayer during the Arena
 * phase. There is no prediction, so PredictedState and ConfirmedState return the same World.
 */
using System;
using tkd;
using tkd_ai_player;

namespace tkd_game {
	public class SinglePlayerGame : IGame {
		private AiPlayer aiPlayer;
		GameRunner runner;

		public World PredictedState {
			get { return runner.ConfirmedState; }
		}

		public World ConfirmedState {
			get { return runner.ConfirmedState; }
		}

		public Action<World> StateConfirmedCallback { get; set; }

		public StateEventsCallback StateSimulatedCallback {
			get { return runner.StateSimulated; }
			set { runner.StateSimulated = value; }
		}

		/// <summary>
		/// Arms one AI reset per countdown: it clears once the reset runs and is armed again when
		/// the Arena phase is seen.
		/// </summary>
		private bool resetFlag = true;

		public SinglePlayerGame(tkd.GameConfig cfg, Repository repository, string aiConfigFile) {
			aiPlayer = AiPlayerCreator.CreatePlayer(cfg.arenaConfig, 1, new AiRepositoryWrapper(repository), aiConfigFile);
			runner = new GameRunner(cfg);
			runner.StateConfirmed = s => {
				if (StateConfirmedCallback != null) {
					StateConfirmedCallback(s.GameState);
				}
			};
		}

		public void Update(double time, Input2 player) {
			// With only one human input, player 1 starts from a default Input2.
			Update(time, player, new Input2());
		}

		public unsafe void Update(double time, Input2 p0, Input2 p1) {
			// Copies the human's Action into player 1's input, so both carry the same Action
			// whenever the AI is not steering.
			p1.Action = p0.Action;

			if (resetFlag && ConfirmedState.State->PhaseSimulated == SimulationPhase.Countdown) {
				aiPlayer.Reset();
				resetFlag = false;
			} else if (!resetFlag && ConfirmedState.State->PhaseSimulated == SimulationPhase.Arena) {
				resetFlag = true;
			}

			runner.AccumulateTime(time);
			while (runner.CanSimulate) {
				// The phase is read again for every frame, so when Arena begins partway through a
				// loop, later frames in that loop use the AI's input.
				var p2 = ConfirmedState.State->PhaseSimulated == SimulationPhase.Arena ? aiPlayer.Update(ConfirmedState) : p1;
				if (!runner.SimulateNextFrame(p0, p2)) {
					break;//no more ticks!
				}
			}
		}

		public void Dispose() {
		}
	}
}
