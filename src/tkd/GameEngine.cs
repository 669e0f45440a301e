using System;
using System.Linq;
using UnityEngine;

namespace tkd
{
	/// <summary>
	/// A wrapper class for ephemeral state
	/// </summary>
	public class EphemeralState : IDisposable
	{
		/// <summary>
		/// Wraps one World that this object frees on Dispose.
		/// </summary>
		private World w;

		/// <summary>
		/// Disposed is judged by the World having no allocated memory, which Dispose forces by
		/// replacing it with a fresh World.
		/// </summary>
		public bool IsDisposed { get { return !w.MemoryAllocated; } }

		public World State { get { return w; } }

		internal EphemeralState(World w)
		{
			this.w = w;
		}

		/// <summary>
		/// Simulate next step
		/// </summary>
		public EphemeralState SimulateNext(Input2 p0, Input2 p1)
		{
			return w.SimulateNextFrame(p0, p1);
		}
        
		void IDisposable.Dispose()
		{
			if (IsDisposed)
			{
				// A second Dispose would free the same memory twice.
				throw new SimulationSanityException("Tried to dispose the same ephemeral state twice");
			}
			World.Free(w);
			w = new World();
		}
	}
	/// <summary>
	/// Game engine is the class which does the logique for the GameState. It keeps track of frame
	/// numbers and allocations when required.
	/// </summary>
	public class GameRunner
	{
		/// <summary>
		/// Overall, how many step frames can the simulation do per second
		/// </summary>
		public const int SIMULATION_FPS = 60;


		/// <summary>
		/// The hard maximum of non-confirmed predictions which the simulation can make. Over
		/// this prediction count the simulation will abort. This is important so that the
		/// client won't freeze forever but only for 30 frames (by default :)). 
		/// </summary>
		public const int MAX_PREDICTED_FRAMES = 30;

		/// <summary>
		/// The frame time (60 Hz)
		/// </summary>
		public const double SIMULATION_FRAME_TIME = 1.0 / SIMULATION_FPS;

		/// <summary>
		/// Simulation needs to have 60 frames in its history
		/// </summary>
		public const int LOOP_START = -59;

		/// <summary>
		/// After this we have the results
		/// </summary>
		public const int LOOP_END = 0;

		/// <summary>
		/// Simulation step counter
		/// </summary>
		private int simulationFrameCounter = 59;
    
		/// <summary>
		/// These are the histories which the game engine keeps
		/// internally. Please do not modify these, instead use the provided
		/// API links in this class.
		/// </summary>
		private SimulationState[] simulationStates = new SimulationState[SIMULATION_FPS];

		/// <summary>
		/// If this game engine needs to be updatable from a foreign
		/// source, use this
		/// </summary>
		public Action<SimulationState> StateConfirmed { get; set; }

		public StateEventsCallback StateSimulated { get; set; }
    
		public double TimeScale { get; set; }

		public double TimeAccumulated { get; private set; }

		public GameConfig Config { get; private set; }

		/// <summary>
		/// Returns the simulation state for predicted state
		/// </summary>
		public World PredictedState
		{
			get
			{
				return simulationStates[ToArrayIndex(0)].GameState;
			}
		}

		/// <summary>
		/// Returns the simulation state for confirmed, latest frame
		/// </summary>
		public World ConfirmedState
		{
			get
			{
				// Walks from oldest to newest and stops before the first frame not fully
				// confirmed.
				for (int i = LOOP_START; i <= LOOP_END; ++i)
				{
					if (i == LOOP_END)
					{
						return this[i].GameState;
					}
					// Oldest history slot, when nothing newer is confirmed, is returned as the
					// confirmed state.
					if (this[i + 1].SimulationStatus != SimulationStatus.ConfirmedSimulation)
					{
						return this[i].GameState;
					}
				}

				throw new SimulationSanityException();
			}
		}

		/// <summary>
		/// Counts the frames which are predicted and waiting for input
		/// </summary>
		public int PredictedFrameCount
		{
			get
			{
				int predictedFrameCounter = 0;
				for (int i = LOOP_START; i <= LOOP_END; ++i)
				{
					if (this[i].SimulationStatus == SimulationStatus.Predicted)
					{
						predictedFrameCounter++;
					}
				}
				return predictedFrameCounter;
			}
		}

		public int SimulationFrame { get { return simulationFrameCounter; } }

		/// <summary>
		/// The next frame which is simulated when SimulateFrame called
		/// </summary>
		public int NextSimulationFrame { get { return simulationFrameCounter + 1; } }

		public bool CanSimulate { get { return TimeAccumulated >= SIMULATION_FRAME_TIME; } }

		public enum SimulationStatus
		{
			Predicted = 0,
			ConfirmedInput = 1,
			ConfirmedSimulation = 2
		}

		/// <summary>
		/// One history slot: the frame, both players' inputs, the resulting world and how far it is
		/// confirmed.
		/// </summary>
		public struct SimulationState
		{
			public int              FrameNumber;
			public Input2           Input0; // Player`0 input
			public Input2           Input1; // Player`1 input
			public World       GameState;
			public SimulationStatus SimulationStatus;
		}

		/// <summary>
		/// Index is relative to the current frame: 0 is newest, -59 the oldest kept, 1 the slot
		/// about to be overwritten.
		/// </summary>
		private SimulationState this[int index]
		{
			get
			{
				return simulationStates[ToArrayIndex(index)];
			}
			set
			{
				IntPtr currentMemoryAddress;
				unsafe
				{
					currentMemoryAddress = new IntPtr(simulationStates[ToArrayIndex(index)].GameState.StateUnchecked);
				}

				IntPtr newMemoryAddress;
				unsafe
				{
					newMemoryAddress = new IntPtr(value.GameState.StateUnchecked);
				}

				// Frees the World being replaced unless the new value points at the same memory,
				// so a slot never leaks or double-frees its world.
				if (simulationStates[ToArrayIndex(index)].GameState.MemoryAllocated)
				{
					if (!value.GameState.MemoryAllocated || newMemoryAddress != currentMemoryAddress)
					{
						World.Free(simulationStates[ToArrayIndex(index)].GameState);
						simulationStates[ToArrayIndex(index)] = new SimulationState();
					}
				}
				simulationStates[ToArrayIndex(index)] = value;
			}
		}

	    

		public GameRunner(GameConfig config)
		{
			Config = config;
			TimeScale = 1.0;

			// Fills every history slot with a confirmed default world so lookback always finds
			// valid state.
			for (int i = 0; i < SIMULATION_FPS; ++i)
			{
				simulationStates[i].GameState = World.CreateDefault(config);
				simulationStates[i].FrameNumber = i;
				simulationStates[i].SimulationStatus = SimulationStatus.ConfirmedSimulation;
			}
		}

		/// <summary>
		/// Accumulates time to be simulated
		/// </summary>
		/// <param name="time">Time in seconds</param>
		public void AccumulateTime(double time)
		{
			// TimeScale lets frames be consumed faster or slower than real time.
			TimeAccumulated += time * TimeScale;
		}

		/// <summary>
		/// Confirms inputs.
		/// </summary>
		public void ConfirmInput(int frameNumber, int remotePlayerId, Input2 remotePlayerInput)
		{
			// Converts an absolute frame number to a history offset; e.g. frame 95 while at frame
			// 100 gives -5.
			var delta = frameNumber - simulationFrameCounter;
			var state = this[delta];

			// Only predicted frames take the remote input; repeats for an already confirmed frame
			// are ignored.
			if (state.SimulationStatus == SimulationStatus.Predicted)
			{
				state.SimulationStatus = SimulationStatus.ConfirmedInput;
				if (remotePlayerId == 0)
				{
					state.Input0 = remotePlayerInput;
				}
				else
				{
					state.Input1 = remotePlayerInput;
				}

				this[delta] = state;
			}
		}


		/// <summary>
		/// Simulates the next frame
		/// </summary>
		public bool SimulateNextFramePredicted(Input2 localInput, int localPlayer)
		{
			if (localPlayer == 0)
			{
				// The remote player's input for a predicted frame is copied from the newest frame.
				return SimulateNextFrame(localInput, this[0].Input1, true);
			}
			else
			{
				return SimulateNextFrame(this[0].Input0, localInput, true);
			}
		}

		/// <summary>
		/// Simulates the next frame confirmed
		/// </summary>
		public bool SimulateNextFrame(Input2 player0, Input2 player1)
		{
			return SimulateNextFrame(player0, player1, false);
		}

		/// <summary>
		/// Simulates the next frame confirmed
		/// </summary>
		public bool SimulateNextFrame(Input2 localPlayerInput, Input2 remotePlayerInput, int localPlayerId, int remotePlayerId)
		{
			if (localPlayerId == 0)
			{
				return SimulateNextFrame(localPlayerInput, remotePlayerInput, false);
			}
			else
			{
				return SimulateNextFrame(remotePlayerInput, localPlayerInput, false);
			}
		}

		private bool SimulateNextFrame(Input2 player0, Input2 player1, bool predicted)
		{
			Assert.True(CanSimulate);
			// Corrections must be replayed before stepping, so the new frame builds on the
			// corrected newest state.
			ResimulateConfirmedInput();
            
			// Simulate
			var state = new SimulationState();
			// Refuses to run ahead once 30 frames await remote input; the caller stalls and time
			// is not consumed.
			if (PredictedFrameCount == MAX_PREDICTED_FRAMES)
			{
				return false;
			}

			state.Input0 = player0;
			state.Input1 = player1;
			state.GameState = WorldSim.Run(this[0].GameState, state.Input0, state.Input1);
			state.FrameNumber = this[0].FrameNumber + 1;
			state.SimulationStatus = predicted ? SimulationStatus.Predicted : SimulationStatus.ConfirmedSimulation;

			if (state.SimulationStatus == SimulationStatus.ConfirmedSimulation)
			{
				if (StateConfirmed != null)
				{
					StateConfirmed(state);
				}
			}

			// Increment the simulation count
			this[1] = state;
			// Counter advances after the write so this[1] addressed the slot after the old newest
			// frame.
			simulationFrameCounter = state.FrameNumber;
            
			if (StateSimulated != null)
			{
				try
				{
					// Listener exceptions are swallowed so a faulty listener cannot stop the
					// simulation.
					StateSimulated(state.GameState, null);
				}
				catch (Exception)
				{
				}
			}

			// Consume from time accumulator
			TimeAccumulated -= SIMULATION_FRAME_TIME;
			return true;
		}

		/// <summary>
		/// Applies any predicted game state to match the confirmed state
		/// </summary>
		private void ResimulateConfirmedInput()
		{
			bool afterPrediction = false;
			// Starts at -58 because each replay reads the frame before it.
			for (int i = LOOP_START + 1; i <= LOOP_END; ++i)
			{
				if (this[i].SimulationStatus == SimulationStatus.ConfirmedInput)
				{
					// Replays from the earliest frame with confirmed input up to the newest, since
					// every later world depends on it.
					for (int a = i; a <= LOOP_END; ++a)
					{
						var state = this[a];
						state.GameState     = WorldSim.Run(this[a - 1].GameState, this[a].Input0, this[a].Input1);
						// Frames still waiting on input stay predicted but get the recomputed
						// world; a frame after one of them is confirmed only once that one is.
						afterPrediction |= state.SimulationStatus == SimulationStatus.Predicted;
						if (!afterPrediction)
						{
							state.SimulationStatus = SimulationStatus.ConfirmedSimulation;
							if (StateConfirmed != null)
							{
								StateConfirmed(state);
							}
						}

						this[a] = state;
						if (StateSimulated != null)
						{
							try
							{
								StateSimulated(state.GameState, null);
							}
							catch (Exception)
							{
							}
						}
					}
					// One pass covers every later frame, so the outer search can stop.
					break;
				}
				afterPrediction |= this[i].SimulationStatus == SimulationStatus.Predicted;
			}
            
		}

		/// <summary>
		/// Simulation frame to array index
		/// </summary>
		int ToArrayIndex(int index)
		{
			// Ring buffer of 60 slots; offsets down to -59 stay non-negative while the counter is
			// at least 59, which it is from the start.
			return (simulationFrameCounter + index) % SIMULATION_FPS;
		}
	}
}
