/*
 * Produces BrainConfig settings for the AI opponent in two ways: by reading named text through an
 * ITextResourceRepository and parsing it as YAML, or by building one of five hard-coded presets.
 * GetBrainConfig turns a difficulty name into a preset and falls back to Passive. Every preset
 * method returns a new object on each call, so a caller can change one result without touching
 * later ones. Chance values in the presets run from 0 to 100. From Easy to Extreme they trade
 * evasion, fake attacks and random movement for more blocking, focus reactions and attacks, while
 * the reaction-time windows narrow.
 */
using tkd_ai_brain;
using behavior;

namespace tkd_ai_player {
	public static class AvatarBrainConfigLoader {
		public static BrainConfig Load(ITextResourceRepository repository, string name) {
			// The name is placed under the "ai_player/" folder with no extension, so "Hard"
			// becomes "ai_player/Hard". Adding an extension is up to the repository;
			// TextResourceFileRepository appends ".txt".
			var resource = string.Format("ai_player/{0}", name);
			var text = repository.LoadText(resource);
			// The whole text is parsed as one YAML BrainConfig through the shared serializer.
			return BrainConfigSerializer.Deserialize(text);
		}

		public static BrainConfig GetBrainConfig(string name) {
			// Matching is exact and case-sensitive, so "hard" or " Hard" does not match here.
			switch (name) {
				case "Passive":
					return GetPassiveBrainConfig();
				case "Easy":
					return GetEasyBrainConfig();
				case "Medium":
					return GetMediumBrainConfig();
				case "Hard":
					return GetHardBrainConfig();
				case "Extreme":
					return GetExtremeBrainConfig();
			}
			
			// Any name outside the five cases, including null, gets the Passive preset.
			return GetPassiveBrainConfig();
		}

		public static BrainConfig GetPassiveBrainConfig() {
			// The near-idle preset: every chance is 0 except ChanceFollowThroughAttack at 100 and
			// ChanceRandomMovement at 5. All reaction windows are 0 to 0, and RandomWaitTime is a
			// long 60 to 90.
			return new BrainConfig {
				ChanceEvade = new Chance { Value = 0 },
				ChanceBlock = new Chance { Value = 0 },
				ChanceFocusReact = new Chance { Value = 0 },
				ChanceCorrectBlock = new Chance { Value = 0 },
				ChanceIncorrectBlock = new Chance { Value = 0 },
				CanTechAttack = false,
				ChanceAttack = new Chance { Value = 0 },
				ChanceFollowThroughAttack = new Chance { Value = 100 },
				ChanceTechAttack = new Chance { Value = 0 },
				ChanceFocusCounter = new Chance { Value = 0 },
				StaminaThreshold = new Chance { Value = 0 },
				MaximumStaminaAdvantage = new Chance { Value = 0 },
				ChanceFakeAttack = new Chance { Value = 0 },
				ChanceRandomMovement = new Chance { Value = 5 },
				PreDefenseReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 0 },
					maximum = new Time { Value = 0 }
				},
				PostBlockReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 0 },
					maximum = new Time { Value = 0 }
				},
				AttackType = new BrainConfig.AttackChance {
					AttackHighChance = new Chance { Value = 0 },
					MovingAttackChance = new Chance { Value = 0 },
					ForwardAttackChance = new Chance { Value = 0 }
				},
				PostAttackReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 0 },
					maximum = new Time { Value = 0 }
				},
				RandomWaitTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 60 },
					maximum = new Time { Value = 90 } 
				},
				PreActiveBlocking = new Time { Value = 0 },
				PostActiveBlocking = new Time { Value = 0 },
				FakeAttackIncreaseModifier = 1.25f,
				FakeAttackDecreaseModifier = 0.75f
			};
		}

		public static BrainConfig GetEasyBrainConfig() {
			// Lowest active difficulty: it has the highest ChanceEvade (40), ChanceFakeAttack (40)
			// and ChanceRandomMovement (30), and the widest PreDefenseReactionTime window (2 to
			// 8). StaminaThreshold 10 and MaximumStaminaAdvantage 50 repeat in every non-passive
			// preset.
			return new BrainConfig {
				ChanceEvade = new Chance { Value = 40 },
				ChanceBlock = new Chance { Value = 65 },
				ChanceFocusReact = new Chance { Value = 50 },
				ChanceCorrectBlock = new Chance { Value = 10 },
				ChanceIncorrectBlock = new Chance { Value = 10 },
				CanTechAttack = false,
				ChanceAttack = new Chance { Value = 75 },
				ChanceFollowThroughAttack = new Chance { Value = 50 },
				ChanceTechAttack = new Chance { Value = 0 },
				ChanceFocusCounter = new Chance { Value = 40 },
				StaminaThreshold = new Chance { Value = 10 },
				MaximumStaminaAdvantage = new Chance { Value = 50 },
				ChanceFakeAttack = new Chance { Value = 40 },
				ChanceRandomMovement = new Chance { Value = 30 },
				PreDefenseReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 2 },
					maximum = new Time { Value = 8 }
				},
				PostBlockReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 2 },
					maximum = new Time { Value = 5 }
				},
				AttackType = new BrainConfig.AttackChance {
					AttackHighChance = new Chance { Value = 50 },
					MovingAttackChance = new Chance { Value = 20 },
					ForwardAttackChance = new Chance { Value = 20 }
				},
				PostAttackReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 2 },
					maximum = new Time { Value = 4 }
				},
				RandomWaitTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 3 },
					maximum = new Time { Value = 12 }
				},
				PreActiveBlocking = new Time { Value = 18 },
				PostActiveBlocking = new Time { Value = 10 },
				FakeAttackIncreaseModifier = 1.25f,
				FakeAttackDecreaseModifier = 0.75f
			};
		}

		public static BrainConfig GetMediumBrainConfig() {

			// Sits between Easy and Hard: ChanceBlock 75, ChanceEvade 25, ChanceCorrectBlock 40
			// against ChanceIncorrectBlock 30. It shares ChanceAttack 75 with Easy but raises
			// ForwardAttackChance from 20 to 60.
			return new BrainConfig {
				ChanceEvade = new Chance { Value = 25 },
				ChanceBlock = new Chance { Value = 75 },
				ChanceFocusReact = new Chance { Value = 60 },
				ChanceCorrectBlock = new Chance { Value = 40 },
				ChanceIncorrectBlock = new Chance { Value = 30 },
				CanTechAttack = false,
				ChanceAttack = new Chance { Value = 75 },
				ChanceFollowThroughAttack = new Chance { Value = 40 },
				ChanceTechAttack = new Chance { Value = 0 },
				ChanceFocusCounter = new Chance { Value = 50 },
				StaminaThreshold = new Chance { Value = 10 },
				MaximumStaminaAdvantage = new Chance { Value = 50 },
				ChanceFakeAttack = new Chance { Value = 30 },
				ChanceRandomMovement = new Chance { Value = 20 },
				PreDefenseReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 2 },
					maximum = new Time { Value = 6 }
				},
				PostBlockReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 1 },
					maximum = new Time { Value = 5 }
				},
				AttackType = new BrainConfig.AttackChance {
					AttackHighChance = new Chance { Value = 50 },
					MovingAttackChance = new Chance { Value = 40 },
					ForwardAttackChance = new Chance { Value = 60 }
				},
				PostAttackReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 1 },
					maximum = new Time { Value = 3 }
				},
				RandomWaitTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 2 },
					maximum = new Time { Value = 10 }
				},
				PreActiveBlocking = new Time { Value = 15 },
				PostActiveBlocking = new Time { Value = 8 },
				FakeAttackIncreaseModifier = 1.25f,
				FakeAttackDecreaseModifier = 0.75f
			};
		}

		public static BrainConfig GetHardBrainConfig() {
			// ChanceBlock 85 and ChanceAttack 85, with ChanceCorrectBlock 60, the highest of any
			// preset. FakeAttackIncreaseModifier drops to 1.0 here and in Extreme, against 1.25 in
			// the three lower presets.
			return new BrainConfig {
				ChanceEvade = new Chance { Value = 10 },
				ChanceBlock = new Chance { Value = 85 },
				ChanceFocusReact = new Chance { Value = 70 },
				ChanceCorrectBlock = new Chance { Value = 60 },
				ChanceIncorrectBlock = new Chance { Value = 55 },
				CanTechAttack = false,
				ChanceAttack = new Chance { Value = 85 },
				ChanceFollowThroughAttack = new Chance { Value = 30 },
				ChanceTechAttack = new Chance { Value = 0 },
				ChanceFocusCounter = new Chance { Value = 60 },
				StaminaThreshold = new Chance { Value = 10 },
				MaximumStaminaAdvantage = new Chance { Value = 50 },
				ChanceFakeAttack = new Chance { Value = 15 },
				ChanceRandomMovement = new Chance { Value = 10 },
				PreDefenseReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 2 },
					maximum = new Time { Value = 5 }
				},
				PostBlockReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 0 },
					maximum = new Time { Value = 3 }
				},
				AttackType = new BrainConfig.AttackChance {
					AttackHighChance = new Chance { Value = 50 },
					MovingAttackChance = new Chance { Value = 40 },
					ForwardAttackChance = new Chance { Value = 60 }
				},
				PostAttackReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 1 },
					maximum = new Time { Value = 2 }
				},
				RandomWaitTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 1 },
					maximum = new Time { Value = 5 }
				},
				PreActiveBlocking = new Time { Value = 12 },
				PostActiveBlocking = new Time { Value = 5 },
				FakeAttackIncreaseModifier = 1.0f,
				FakeAttackDecreaseModifier = 0.75f
			};
		}

		public static BrainConfig GetExtremeBrainConfig() {
			// ChanceEvade is 0 and ChanceRandomMovement 1, while ChanceBlock and ChanceAttack
			// reach 95. PostAttackReactionTime is 0 to 0, and every minimum here stays at or below
			// its maximum, as in all presets. CanTechAttack is false and ChanceTechAttack is 0 in
			// all five presets.
			return new BrainConfig {
				ChanceEvade = new Chance { Value = 0 },
				ChanceBlock = new Chance { Value = 95 },
				ChanceFocusReact = new Chance { Value = 90 },
				ChanceCorrectBlock = new Chance { Value = 45 },
				ChanceIncorrectBlock = new Chance { Value = 45 },
				CanTechAttack = false,
				ChanceAttack = new Chance { Value = 95 },
				ChanceFollowThroughAttack = new Chance { Value = 20 },
				ChanceTechAttack = new Chance { Value = 0 },
				ChanceFocusCounter = new Chance { Value = 70 },
				StaminaThreshold = new Chance { Value = 10 },
				MaximumStaminaAdvantage = new Chance { Value = 50 },
				ChanceFakeAttack = new Chance { Value = 5 },
				ChanceRandomMovement = new Chance { Value = 1 },
				PreDefenseReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 1 },
					maximum = new Time { Value = 3 }
				},
				PostBlockReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 0 },
					maximum = new Time { Value = 2 }
				},
				AttackType = new BrainConfig.AttackChance {
					AttackHighChance = new Chance { Value = 50 },
					MovingAttackChance = new Chance { Value = 50 },
					ForwardAttackChance = new Chance { Value = 50 }
				},
				PostAttackReactionTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 0 },
					maximum = new Time { Value = 0 }
				},
				RandomWaitTime = new BrainConfig.TimeSpan {
					minimum = new Time { Value = 0 },
					maximum = new Time { Value = 3 }
				},
				PreActiveBlocking = new Time { Value = 10 },
				PostActiveBlocking = new Time { Value = 5 },
				FakeAttackIncreaseModifier = 1.0f,
				FakeAttackDecreaseModifier = 0.75f
			};
		}
	}
}
