/*
 * Wraps one IGame chosen by mode when the object is built: a network game, a single-player game
 * against the AI, or a split-screen game. State, update and callback members forward to that inner
 * game. Network-only members check netGame and return fixed defaults when it is absent. Dispose
 * clears the inner game, so any forwarding member called after it throws.
 */
using System;
using tkd;
using UdpKit;
using tkd_ai_player;

namespace tkd_game {
	public class Game : IGame {
		IGame game;
		SplitScreenGame splitScreen;
		SinglePlayerGame singlePlayer;
		tkd.GameConfig gameConfig;
		tkd.net2.NetGame netGame;
		
		public GameConfig.Mode mode { get; set; }

		public StateEventsCallback StateSimulatedCallback {
			get { return game.StateSimulatedCallback; }
			set { game.StateSimulatedCallback = value; }
		}

		public Action<World> StateConfirmedCallback {
			get { return game.StateConfirmedCallback; }
			set { game.StateConfirmedCallback = value; }
		}

		public int maxStamina {
			get {
				// Uses avatar 0's stamina configuration and returns 0 when that slot is empty.
				if (game.ConfirmedState.Avatars[0] != null) {
					return game.ConfirmedState.Avatars[0].staminaConfig.maxAmount;
				}
				return 0;
			}
		}

		public Game(GameConfig cfg) {
			mode = cfg.mode;
			// Builds the config first, because LoadAvatars is called on its arenaConfig; the flag
			// passed to LoadAvatars is true only in SinglePlayer mode.
			gameConfig = CreateGameConfig(cfg.repository);
			gameConfig.arenaConfig.LoadAvatars(cfg.mode == tkd_game.GameConfig.Mode.SinglePlayer);
			switch(cfg.mode) {
			case tkd_game.GameConfig.Mode.LocalAreaNetwork:
				netGame = new tkd.net2.NetGame(gameConfig, cfg.netCfg);
				// Starts looking for sessions as soon as the object is built.
				netGame.FindSessions(cfg.deviceName, cfg.hasPremium, cfg.gamesPlayed, cfg.broadcastAddress);
				game = netGame;
				break;
			case tkd_game.GameConfig.Mode.SinglePlayer:
				// The repository passed here is cfg.repository, copied into arenaConfig by
				// CreateGameConfig.
				singlePlayer = new SinglePlayerGame(gameConfig, gameConfig.arenaConfig.repository, cfg.aiConfigFile);
				game = singlePlayer;
				break;
			case tkd_game.GameConfig.Mode.SplitScreen:
				splitScreen = new SplitScreenGame(gameConfig);
				game = splitScreen;
				break;
			}
		}

		public void Dispose() {
			// Clearing game makes every later forwarding call fail with a null reference, so
			// Dispose must be the last call.
			game.Dispose();
			game = null;
		}

		#region NetInfo (GENERIC INTERFACE)
		public int BytesPerSecondSent {
			get { if (IsNetworkedGame) { return netGame.BytesPerSecond; } return 0; }
		}

		public tkd.net2.NetGameStatus NetworkStatus {
			get { if (IsNetworkedGame) { return netGame.NetworkStatus; } return tkd.net2.NetGameStatus.None; }
		}

		public tkd.net2.NetGameQoS NetworkQoS {
			get { if (IsNetworkedGame) { return netGame.NetworkQoS; } return tkd.net2.NetGameQoS.Smooth; }
		}

		public int LocalPredictedFrames {
			get { if (IsNetworkedGame) { return netGame.LocalPredictedFrames; } return 0; }
		}

		public int RemotePredictedFrames {
			get { if (IsNetworkedGame) { return netGame.RemotePredictedFrames; } return 0; }
		}

		/// <summary>
		/// Only the LocalAreaNetwork branch sets netGame. Other modes therefore report host true,
		/// player index 0, QoS Smooth and a new empty session array.
		/// </summary>
		public bool IsNetworkedGame {
			get { return netGame != null; }
		}

		/// <summary>
		/// This member and the two below return constants in every mode.
		/// </summary>
		public bool IsStalling {
			get { return false; }
		}

		public int TimeSinceLastPacket {
			get { return 0; }
		}

		public int AvaragePacketTime {
			get { return 0; }
		}

		public float Ping {
			get { if (IsNetworkedGame) { return netGame.NetworkPing; } return 0; }
		}

		public float AliasedPing {
			get { if (IsNetworkedGame) { return netGame.AliasedPing; } return 0; }
		}

		public bool IsHost {
			get { if (IsNetworkedGame) { return netGame.IsHost; } return true; }
		}

		public int LocalPlayerIndex {
			get { if (IsNetworkedGame) { return netGame.LocalPlayerIndex; } return 0; }
		}

		public UdpSession[] FoundSessions {
			get { if (IsNetworkedGame) { return netGame.Sessions; } return new UdpSession[0]; }
}

		public void JoinSession(UdpSession session) {
			if (IsNetworkedGame) { netGame.JoinSession(session); }
		}
		#endregion

		public tkd.GameConfig GameConfig {
			get { return gameConfig; }
		}

		public void ForgetSessions() {
			if (IsNetworkedGame) { netGame.ForgetSessions(); }
		}

		public void Update(double time, Input2 localInput) {
			game.Update(time, localInput);
		}

		public void Update(double time, Input2 p0, Input2 p1) {
			game.Update(time, p0, p1);
		}

		public World PredictedState {
			get { return game.PredictedState; }
		}

		public World ConfirmedState {
			get { return game.ConfirmedState; }
		}

		/**
		 * Creates a GameConfig which describes the arena simulation and other parameters.
		 */
		tkd.GameConfig CreateGameConfig(Repository repository) {
			var config = new tkd.GameConfig();

			var arena = config.arenaConfig;
			arena.repository = repository;
			// Both arena slots load the same avatar name.
			arena.avatar0Name = "AvatarMale01";
			arena.avatar1Name = "AvatarMale01";

			return config;
		}
	}
}
