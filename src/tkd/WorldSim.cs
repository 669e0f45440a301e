using System;

namespace tkd
{
	/// <summary>
	/// Steps a World by one frame: the phase machine driven by the inputs' actions, then the fight
	/// while in Arena. Integer arithmetic only, so two LAN peers compute the same worlds.
	/// </summary>
	public static unsafe class WorldSim
	{
		/// <summary>
		/// The arena spans -4 m to +4 m; the fighters start 3 m apart.
		/// </summary>
		public const int ARENA_BOUND = 4000;
		public const int START_X = 1500;
		public const int COUNTDOWN_FRAMES = 120;

		public static World Run(World world, Input2 p0, Input2 p1)
		{
			var w = world.Clone();
			var s = w.State;
			s->input0 = p0;
			s->input1 = p1;
			s->arena.EventCount = 0;
			HandleAction(w, 0, p0);
			HandleAction(w, 1, p1);
			if (p0.Action == Input2.ACTION_PAUSE || p1.Action == Input2.ACTION_PAUSE) {
				return w;
			}
			switch (s->PhaseSimulated) {
			case SimulationPhase.Countdown:
				Advance(w, 0);
				Advance(w, 1);
				if (--s->arena.CountdownFrames <= 0) {
					s->PhaseSimulated = SimulationPhase.Arena;
				}
				break;
			case SimulationPhase.Arena:
				Fight(w, p0, p1);
				break;
			case SimulationPhase.Scoreboard:
				Advance(w, 0);
				Advance(w, 1);
				break;
			}
			return w;
		}

		/// <summary>
		/// Player 0 at -x facing +x, player 1 at +x.
		/// </summary>
		internal static void PlaceFighters(World w)
		{
			for (int i = 0; i < 2; i++) {
				var p = w.Player(i);
				p->Id = i;
				p->Position = new Real3 { x = i == 0 ? -START_X : START_X };
				p->IsRight = i == 1;
			}
		}

		static void HandleAction(World w, int i, Input2 input)
		{
			var s = w.State;
			var p = w.Player(i);
			switch (input.Action) {
			case Input2.ACTION_GOTO_SELECT: s->PhaseSimulated = SimulationPhase.SelectArena; break;
			case Input2.ACTION_GOTO_LOAD: s->PhaseSimulated = SimulationPhase.Loading; break;
			case Input2.ACTION_GOTO_INTRO:
				s->PhaseSimulated = SimulationPhase.Countdown;
				s->arena.Frame = 0;
				s->arena.CountdownFrames = COUNTDOWN_FRAMES;
				PlaceFighters(w);
				for (int k = 0; k < 2; k++) {
					var f = w.Player(k);
					f->Stamina = f->StaminaMax = w.Avatars[k].staminaConfig.maxAmount;
					f->StaminaCooldown = 0;
					f->Points = 0;
					Play(w, k, Find(w.Avatars[k], m => m.type == MoveType.IntroBow));
				}
				break;
			case Input2.ACTION_GOTO_SCORE:
				s->PhaseSimulated = SimulationPhase.Scoreboard;
				var other = w.Player(1 - i);
				if (p->Points != other->Points) {
					int winner = p->Points > other->Points ? i : 1 - i;
					var dances = Array.FindAll(w.Avatars[winner].moves, m => m.type == MoveType.Dance);
					Play(w, winner, Array.IndexOf(w.Avatars[winner].moves, dances[w.Player(winner)->Dance % dances.Length]));
				}
				break;
			case Input2.ACTION_SELECT_NAME:
				for (int k = 0; k < 12; k++) {
					p->Name[k] = (&input.Byte1)[k];
				}
				break;
			case Input2.ACTION_SELECT_AVATAR: p->Avatar = input.Avatar; break;
			case Input2.ACTION_SELECT_ARENA: p->Arena = input.Arena; break;
			case Input2.ACTION_SELECT_DANCE: p->Dance = input.Dance; break;
			case Input2.ACTION_SELECT_POWERS:
				p->Powers[0] = input.Power0;
				p->Powers[1] = input.Power1;
				p->Powers[2] = input.Power2;
				break;
			}
		}

		static void Fight(World w, Input2 p0, Input2 p1)
		{
			w.Arena()->Frame++;
			int x0 = w.Player(0)->Position.x.raw, x1 = w.Player(1)->Position.x.raw;
			Control(w, 0, p0);
			Control(w, 1, p1);
			Separate(w, x0, x1);

			// Both attacks are judged on the same positions before either lands.
			x0 = w.Player(0)->Position.x.raw;
			x1 = w.Player(1)->Position.x.raw;
			var attack0 = Contact(w, 0);
			var attack1 = Contact(w, 1);
			Land(w, 0, attack0);
			Land(w, 1, attack1);
			Separate(w, x0, x1);
			w.Player(0)->IsRight = w.Player(0)->Position.x.raw > w.Player(1)->Position.x.raw;
			w.Player(1)->IsRight = !w.Player(0)->IsRight;
		}

		/// <summary>
		/// Stamina recovery, then the input picks a move while the current one may be left; walking
		/// moves carry the fighter at the avatar's speeds.
		/// </summary>
		static void Control(World w, int i, Input2 input)
		{
			var p = w.Player(i);
			var avatar = w.Avatars[i];
			if (p->StaminaCooldown > 0) {
				p->StaminaCooldown--;
			} else {
				p->Stamina = Math.Min(p->StaminaMax, p->Stamina + avatar.staminaConfig.recoverAmountPerFrame);
			}

			if (ArenaSim.CanLeave(ArenaSim.GetPlayingMoveType(w, i))) {
				int wanted = Pick(w, i, input.Action == Input2.ACTION_NONE ? input : new Input2());
				if (wanted != p->Move.Index) {
					Start(w, i, wanted);
				} else {
					Advance(w, i);
				}
			} else {
				Advance(w, i);
			}

			int facing = p->IsRight ? -1 : 1;
			var type = ArenaSim.GetPlayingMoveType(w, i);
			if (type == MoveType.Forward) {
				p->Position.x.raw += facing * avatar.forwardSpeed;
			} else if (type == MoveType.Backward) {
				p->Position.x.raw -= facing * avatar.backwardSpeed;
			}
		}

		static int Pick(World w, int i, Input2 input)
		{
			var p = w.Player(i);
			var avatar = w.Avatars[i];
			bool toward = p->IsRight ? input.ButtonBackward : input.ButtonForward;
			bool away = p->IsRight ? input.ButtonForward : input.ButtonBackward;
			var button = input.ButtonHigh ? MoveButton.High : input.ButtonLow ? MoveButton.Low : MoveButton.None;
			int found = -1;
			if (input.ButtonBlock) {
				found = Find(avatar, m => m.type == MoveType.Block && m.button == button);
				return found >= 0 ? found : Find(avatar, m => m.type == MoveType.Block);
			}
			if (input.ButtonPower) {
				int power0 = p->Powers[0], power1 = p->Powers[1], power2 = p->Powers[2];
				found = Find(avatar, m => m.type == MoveType.PowerAttack && m.powerId != 0
					&& (m.powerId == power0 || m.powerId == power1 || m.powerId == power2));
			} else if (button != MoveButton.None) {
				found = Find(avatar, m => (m.type == MoveType.Attack || m.type == MoveType.ClinchPush) && m.button == button
					&& m.forward == (toward && !away) && m.backward == (away && !toward));
			} else if (toward != away) {
				found = Find(avatar, m => m.type == (toward ? MoveType.Forward : MoveType.Backward));
			}
			if (found >= 0) {
				return found;
			}
			return Find(avatar, m => m.type == (p->Stamina == 0 ? MoveType.IdleNoStamina : MoveType.Idle));
		}

		static int Find(Avatar avatar, Predicate<Move> match)
		{
			return Array.FindIndex(avatar.moves, match);
		}

		/// <summary>
		/// Starting a move pays its stamina; with too little Stamina the fighter plays
		/// AttackStaminaFail instead.
		/// </summary>
		static void Start(World w, int i, int index)
		{
			var p = w.Player(i);
			var avatar = w.Avatars[i];
			var move = avatar.moves[index];
			if (move.staminaTemporary > p->Stamina) {
				index = Find(avatar, m => m.type == MoveType.AttackStaminaFail);
			} else if (move.staminaTemporary > 0 || move.staminaPermanent > 0) {
				p->Stamina -= move.staminaTemporary;
				p->StaminaMax -= move.staminaPermanent;
				p->Stamina = Math.Min(p->Stamina, p->StaminaMax);
				p->StaminaCooldown = avatar.staminaConfig.cooldownFrames;
			}
			Play(w, i, index);
		}

		static void Play(World w, int i, int index)
		{
			w.Player(i)->Move = new State.Arena.Player.MoveState { Index = index };
		}

		/// <summary>
		/// Next frame of the playing move: anims play in order, moves that may be left loop, others
		/// end in Idle. Active frames that end with no contact apply onMiss.
		/// </summary>
		static void Advance(World w, int i)
		{
			var p = w.Player(i);
			var move = ArenaSim.GetPlayingMove(w, i);
			bool wasActive = ArenaSim.GetPlayingFrame(w, i).mode == AnimFrameMode.Active;
			if (++p->Move.FrameCurrent >= move.anims[p->Move.Anim].frames.Length) {
				p->Move.FrameCurrent = 0;
				if (++p->Move.Anim >= move.anims.Length) {
					p->Move.Anim = 0;
					if (!ArenaSim.CanLeave(move.type)) {
						Play(w, i, Find(w.Avatars[i], m => m.type == MoveType.Idle));
					}
				}
			}
			if (wasActive && !p->Move.Contact && ArenaSim.GetPlayingFrame(w, i).mode != AnimFrameMode.Active) {
				Apply(w, i, move.onMiss);
			}
		}

		/// <summary>
		/// The attacking move whose AttackBox touches the other fighter's body box or HitBoxes on
		/// this frame, first contact only; else null.
		/// </summary>
		static Move Contact(World w, int a)
		{
			var attacker = w.Player(a);
			if (!ArenaSim.IsAttacking(w, a) || attacker->Move.Contact) {
				return null;
			}
			var frame = ArenaSim.GetPlayingFrame(w, a);
			var target = ArenaSim.GetPlayingFrame(w, 1 - a);
			if (frame.mode != AnimFrameMode.Active || frame.colliders == null) {
				return null;
			}
			foreach (var attack in frame.colliders) {
				if (attack.type != ColliderType.AttackBox) {
					continue;
				}
				if (Overlaps(w, a, attack, 1 - a, w.Avatars[1 - a].defaultBodyCollider)) {
					return ArenaSim.GetPlayingMove(w, a);
				}
				foreach (var hitBox in target.colliders ?? new RectCollider[0]) {
					if (hitBox.type == ColliderType.HitBox && Overlaps(w, a, attack, 1 - a, hitBox)) {
						return ArenaSim.GetPlayingMove(w, a);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Boxes sit relative to the feet, mirrored for the fighter facing -x.
		/// </summary>
		static bool Overlaps(World w, int i, RectCollider a, int j, RectCollider b)
		{
			var pi = w.Player(i);
			var pj = w.Player(j);
			long ax = pi->Position.x.raw + (pi->IsRight ? -a.rect.center.x.raw : a.rect.center.x.raw);
			long bx = pj->Position.x.raw + (pj->IsRight ? -b.rect.center.x.raw : b.rect.center.x.raw);
			long ay = pi->Position.y.raw + a.rect.center.y.raw;
			long by = pj->Position.y.raw + b.rect.center.y.raw;
			return 2 * Math.Abs(ax - bx) < a.rect.size.x.raw + b.rect.size.x.raw
				&& 2 * Math.Abs(ay - by) < a.rect.size.y.raw + b.rect.size.y.raw;
		}

		/// <summary>
		/// A Block answers with the group its button calls for; else the target is hit (or, for
		/// ClinchPush, clinched), pushed back, and the attacker scores.
		/// </summary>
		static void Land(World w, int a, Move move)
		{
			if (move == null) {
				return;
			}
			int t = 1 - a;
			var target = w.Player(t);
			w.Player(a)->Move.Contact = true;
			bool clinch = move.type == MoveType.ClinchPush;
			if (!clinch && ArenaSim.IsBlocking(w, t)) {
				var block = ArenaSim.GetPlayingMove(w, t).button;
				Apply(w, a, block == move.button ? move.onBlockCorrect : block == MoveButton.None ? move.onBlockNeutral : move.onBlockWrong);
				AddEvent(w, State.Arena.EventType.Block, t);
				return;
			}
			AddEvent(w, clinch ? State.Arena.EventType.ClinchTarget : State.Arena.EventType.Hit, t);
			Play(w, t, Find(w.Avatars[t], m => m.type == (clinch ? MoveType.ClinchPushed : MoveType.Hit)));
			target->Position.x.raw += target->IsRight ? move.pushback : -move.pushback;
			w.Player(a)->Points += move.points;
			Apply(w, a, move.onHit);
		}

		static void Apply(World w, int a, MoveModifiersGroup group)
		{
			ApplyTo(w.Player(a), group.attacker);
			ApplyTo(w.Player(1 - a), group.target);
		}

		static void ApplyTo(State.Arena.Player* p, MoveModifiers modifiers)
		{
			p->Stamina = Math.Max(0, Math.Min(p->StaminaMax, p->Stamina + modifiers.stamina));
		}

		static void AddEvent(World w, State.Arena.EventType type, int player)
		{
			var arena = w.Arena();
			if (arena->EventCount < State.Arena.MAX_EVENTS) {
				var e = w.Event(arena->EventCount++);
				e->EventType = type;
				e->Player = player;
			}
		}

		/// <summary>
		/// Fighters keep a body width apart (whoever moved into the other is stopped) and stay
		/// inside the arena bounds.
		/// </summary>
		static void Separate(World w, int x0, int x1)
		{
			bool swap = w.Player(0)->IsRight;
			var left = swap ? w.Player(1) : w.Player(0);
			var right = swap ? w.Player(0) : w.Player(1);
			int leftFrom = swap ? x1 : x0, rightFrom = swap ? x0 : x1;
			int body = (w.Avatars[0].defaultBodyCollider.rect.size.x.raw + w.Avatars[1].defaultBodyCollider.rect.size.x.raw) / 2;
			ref int l = ref left->Position.x.raw;
			ref int r = ref right->Position.x.raw;
			if (r - l < body) {
				bool leftMoved = l > leftFrom, rightMoved = r < rightFrom;
				if (leftMoved && !rightMoved) {
					l = r - body;
				} else if (rightMoved && !leftMoved) {
					r = l + body;
				} else {
					l = (l + r - body) >> 1;
					r = l + body;
				}
			}
			if (l < -ARENA_BOUND) {
				l = -ARENA_BOUND;
				r = Math.Max(r, l + body);
			}
			if (r > ARENA_BOUND) {
				r = ARENA_BOUND;
				l = Math.Min(l, r - body);
			}
		}
	}
}
