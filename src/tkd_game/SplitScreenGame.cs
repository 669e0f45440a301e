/*
 * Runs two local players through a single GameRunner. Each update adds elapsed time and simulates
 * frames with both inputs until the runner can no longer simulate or SimulateNextFrame returns
 * false.
 */
using System;
using tkd;

namespace tkd_game {
	public class SplitScreenGame : IGame {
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

		public SplitScreenGame(tkd.GameConfig cfg) {
			runner = new GameRunner(cfg);
			// Passes each confirmed GameState on only when a callback is set; a null callback
			// drops it.
			runner.StateConfirmed = s => {
				if (StateConfirmedCallback != null) {
					StateConfirmedCallback(s.GameState);
				}
			};
		}

		public void Update(double time, Input2 localInput) {
			// This mode needs both players' inputs, so callers must use the two-input overload.
			throw new NotSupportedException();
		}

		public void Update(double time, Input2 p0, Input2 p1) {
			runner.AccumulateTime(time);
			while (runner.CanSimulate) {
				if (!runner.SimulateNextFrame(p0, p1)) {
					break;//no more ticks
				}
			}
		}

		public void Dispose() {
		}
	}
}
