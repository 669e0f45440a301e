/*
 * Runs two full LAN-mode games in one process, talking over the loopback broadcast address. Each
 * Peer stores the raw bytes of every confirmed Arena frame by frame number. Until updates all
 * peers in turn, with a short sleep so packets can arrive, and fails after 20 seconds. The tests
 * find a session, join it and play a match, then compare both peers' states byte for byte. They
 * also check what a joiner sees when the host goes away or never answers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using tkd;
using tkd.net2;
using Xunit;
using Assert = Xunit.Assert;
using static tkd_tests.Play;

namespace tkd_tests
{
	public unsafe class LanTests
	{
		class Peer : IDisposable
		{
			public readonly tkd_game.Game Game;
			/// <summary>
			/// A copy of the whole State for each confirmed Arena frame; a frame confirmed again
			/// overwrites its earlier entry.
			/// </summary>
			public readonly Dictionary<int, byte[]> Arena = new Dictionary<int, byte[]>();
			/// <summary>
			/// Counts Hit events on player 0, the host's fighter, over all confirmed frames.
			/// </summary>
			public int HitsOnHost;

			public Peer(string name)
			{
				Game = new tkd_game.Game(new tkd_game.GameConfig { mode = tkd_game.GameConfig.Mode.LocalAreaNetwork,
					repository = new Repository(Data), deviceName = name, broadcastAddress = UdpKit.UdpIPv4Address.Parse("127.255.255.255") });
				Game.StateConfirmedCallback = w => {
					// Only Arena-phase frames are stored, so the frame keys are arena frame
					// numbers.
					if (w.State->PhaseSimulated == SimulationPhase.Arena) {
						Arena[w.Arena()->Frame] = new ReadOnlySpan<byte>(w.State, State.Size).ToArray();
						for (int i = 0; i < w.Arena()->EventCount; i++) {
							HitsOnHost += w.Event(i)->EventType == State.Arena.EventType.Hit && w.Event(i)->Player == 0 ? 1 : 0;
						}
					}
				};
			}

			public void Dispose()
			{
				Game.Dispose();
			}
		}

		/// <summary>
		/// Updates every peer a frame at a time, with a pause for the packets, until done or 20 s.
		/// </summary>
		static void Until(Func<bool> done, params (Peer peer, Func<Input2> input)[] peers)
		{
			var limit = DateTime.UtcNow.AddSeconds(20);
			while (!done()) {
				Assert.True(DateTime.UtcNow < limit, "timed out");
				foreach (var (peer, input) in peers) {
					// Each pass advances every peer by one simulation frame time, each with its
					// own input function.
					peer.Game.Update(GameRunner.SIMULATION_FRAME_TIME, input());
				}
				Thread.Sleep(2);
			}
		}

		[Fact]
		public void TwoPeersPlayOneMatch()
		{
			// Not in a using block: the test disposes the host part-way through so the joiner
			// loses its connection.
			var host = new Peer("host");
			using (var joiner = new Peer("joiner")) {
				Func<Input2> none = () => In("");
				// Both peers must have discovered a session before the join starts.
				Until(() => host.Game.FoundSessions.Length > 0 && joiner.Game.FoundSessions.Length > 0, (host, none), (joiner, none));
				Assert.Equal("host", joiner.Game.FoundSessions[0].Name);
				joiner.Game.JoinSession(joiner.Game.FoundSessions[0]);
				Until(() => host.Game.NetworkStatus == NetGameStatus.Connected && joiner.Game.NetworkStatus == NetGameStatus.Connected, (host, none), (joiner, none));
				Assert.True(host.Game.IsHost);
				Assert.Equal(0, host.Game.LocalPlayerIndex);
				Assert.Equal(1, joiner.Game.LocalPlayerIndex);

				// The host starts the match; the joiner walks in (toward -x) and kicks high.
				bool started = false;
				Func<Input2> hostInput = () => {
					// GOTO_INTRO goes out only on the first call; after it, started is set and the
					// host sends no action.
					var input = In("", started ? Input2.ACTION_NONE : Input2.ACTION_GOTO_INTRO);
					started = true;
					return input;
				};
				Func<Input2> joinerInput = () => {
					// The joiner's input follows the number of arena frames it has confirmed, not
					// loop passes. It walks backward toward the host on frames 1 to 59 and kicks
					// high on 60 to 69.
					int frame = joiner.Arena.Count;
					return In(frame > 0 && frame < 60 ? "B" : frame >= 60 && frame < 70 ? "H" : "");
				};
				Until(() => host.Arena.Count > 150 && joiner.Arena.Count > 150, (host, hostInput), (joiner, joinerInput));

				int same = 0;
				// Only frames both peers confirmed are compared, and each must match byte for
				// byte.
				foreach (var frame in host.Arena.Keys) {
					if (joiner.Arena.ContainsKey(frame)) {
						Assert.Equal(host.Arena[frame], joiner.Arena[frame]);
						same++;
					}
				}
				Assert.True(same > 150);
				// The joiner's kick lands on the host exactly once.
				Assert.Equal(1, host.HitsOnHost);
				Assert.True(host.Game.AliasedPing > 0);
				Assert.NotEqual(NetGameQoS.Unknown, host.Game.NetworkQoS);
				Assert.True(host.Game.BytesPerSecondSent > 0);

				host.Dispose();
				// With the host gone, only the joiner is updated, until it reports Disconnected.
				Until(() => joiner.Game.NetworkStatus == NetGameStatus.Disconnected, (joiner, none));
			}
		}

		[Fact]
		public void JoiningASessionNobodyAnswersFails()
		{
			var gone = new Peer("gone");
			using (var joiner = new Peer("joiner")) {
				Func<Input2> none = () => In("");
				Until(() => joiner.Game.FoundSessions.Length > 0, (gone, none), (joiner, none));
				// The session's owner is disposed before the join, so nobody answers it.
				gone.Dispose();
				joiner.Game.JoinSession(joiner.Game.FoundSessions[0]);
				Until(() => joiner.Game.NetworkStatus == NetGameStatus.ConnectingFailed, (joiner, none));
			}
		}
	}
}
