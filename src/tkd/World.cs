using System;
using System.Runtime.InteropServices;

namespace tkd
{
	/// <summary>
	/// One simulated frame in unmanaged memory, so a world copies with one block move.
	/// </summary>
	public struct State
	{
		public SimulationPhase PhaseSimulated;
		public Arena arena;
		/// <summary>
		/// The inputs that made this frame.
		/// </summary>
		public Input2 input0;
		public Input2 input1;

		public static int Size { get { unsafe { return sizeof(State); } } }

		public struct Arena
		{
			public const int MAX_EVENTS = 4;

			public int Frame;
			public int CountdownFrames;
			public int EventCount;
			public Player player0;
			public Player player1;
			public Event event0;
			public Event event1;
			public Event event2;
			public Event event3;

			public enum EventType
			{
				Hit,
				Block,
				ClinchTarget,
			}

			/// <summary>
			/// Player is the fighter the event happened to: the one hit, blocking or clinched.
			/// </summary>
			public struct Event
			{
				public EventType EventType;
				public int Player;
			}

			public unsafe struct Player
			{
				public int Id;
				public Real3 Position;
				public bool IsRight;
				public int Stamina;
				public int StaminaMax;
				public int StaminaCooldown;
				public int Points;
				public MoveState Move;
				// What the SELECT actions chose.
				public fixed byte Name[12];
				public byte Avatar;
				public byte Arena;
				public byte Dance;
				public fixed byte Powers[3];

				public struct MoveState
				{
					public int Index;
					public int Anim;
					public int FrameCurrent;
					public bool Contact;
				}
			}
		}
	}

	/// <summary>
	/// A State in unmanaged memory and the avatars it plays. Copies share the memory; Free releases
	/// it once.
	/// </summary>
	public unsafe struct World
	{
		State* state;
		public Avatar[] Avatars;

		public State* State { get { Assert.True(state != null); return state; } }
		public State* StateUnchecked { get { return state; } }
		public bool MemoryAllocated { get { return state != null; } }

		public State.Arena* Arena() { return &State->arena; }
		public State.Arena.Player* Player(int i) { return i == 0 ? &State->arena.player0 : &State->arena.player1; }
		public State.Arena.Event* Event(int i) { return &State->arena.event0 + i; }
		public Input2* Input(int i) { return i == 0 ? &State->input0 : &State->input1; }

		public static World CreateDefault(GameConfig config)
		{
			var w = new World();
			w.state = (State*)NativeMemory.AllocZeroed((nuint)sizeof(State));
			w.Avatars = new[] { config.arenaConfig.GetAvatarNew(0), config.arenaConfig.GetAvatarNew(1) };
			WorldSim.PlaceFighters(w);
			return w;
		}

		public static void Free(World w)
		{
			NativeMemory.Free(w.State);
		}

		public World Clone()
		{
			var w = this;
			w.state = (State*)NativeMemory.Alloc((nuint)sizeof(State));
			*w.state = *State;
			return w;
		}

		public EphemeralState SimulateNextFrame(Input2 p0, Input2 p1)
		{
			return new EphemeralState(WorldSim.Run(this, p0, p1));
		}

		public EphemeralState CloneAsEphemeral()
		{
			return new EphemeralState(Clone());
		}
	}
}
