/*
 * Checks that the shipped AI brain files equal the built-in presets, and that presets are picked
 * by exact name. It also covers Input2 as a value: its fixed-width name, its equality, and its
 * packing into a UdpKit stream through tkd.net2.InputFrame.
 */
using tkd;
using tkd_ai_brain;
using tkd_ai_player;
using Xunit;
using Assert = Xunit.Assert;

namespace tkd_tests
{
	public class ConfigTests
	{
		[Theory]
		[InlineData("Passive")]
		[InlineData("Easy")]
		[InlineData("Medium")]
		[InlineData("Hard")]
		[InlineData("Extreme")]
		public void ShippedConfigsMatchTheirPresets(string name)
		{
			var loaded = AvatarBrainConfigLoader.Load(new TextResourceFileRepository(Play.Data), name);
			var preset = AvatarBrainConfigLoader.GetBrainConfig(name);
			// Comparing the serialized text checks every serialized field in one assertion.
			Assert.Equal(BrainConfigSerializer.Serialize(preset), BrainConfigSerializer.Serialize(loaded));
			Assert.Equal(preset.ChanceBlock.Value, loaded.ChanceBlock.Value);
			Assert.Equal(preset.RandomWaitTime.maximum.Value, loaded.RandomWaitTime.maximum.Value);
		}

		[Fact]
		public void PresetsArePickedByExactName()
		{
			// The lookup is case-sensitive: "hard" does not give Hard's 85 but a config with 0,
			// and null gives one whose ChanceRandomMovement is 5.
			Assert.Equal(85u, AvatarBrainConfigLoader.GetBrainConfig("Hard").ChanceAttack.Value);
			Assert.Equal(0u, AvatarBrainConfigLoader.GetBrainConfig("hard").ChanceAttack.Value);
			Assert.Equal(5u, AvatarBrainConfigLoader.GetBrainConfig(null).ChanceRandomMovement.Value);
		}

		[Fact]
		public void NamesArePaddedOrCut()
		{
			var input = new Input2 { Name = "Bo" };
			// Names are padded with spaces to 12 characters, and longer names are cut to their
			// first 12.
			Assert.Equal("Bo          ", input.Name);
			input.Name = "Alexander the Great";
			Assert.Equal("Alexander th", input.Name);
		}

		[Fact]
		public void InputsCompareOnTheirFirstNineBytes()
		{
			var a = new Input2 { Name = "Fighter one" };
			var b = new Input2 { Name = "Fighter two" };
			// The names differ, yet the inputs are equal because only the first nine bytes are
			// compared; changing Byte8, the ninth, breaks the equality.
			Assert.True(a == b);
			b.Byte8 = 1;
			Assert.True(a != b);
		}

		[Fact]
		public void InputFramesRoundTripThroughTheStream()
		{
			var buttons = new tkd.net2.InputFrame { frame = 1234, input = Play.In("FH") };
			var action = new tkd.net2.InputFrame { frame = -5, input = new Input2 { Action = Input2.ACTION_SELECT_POWERS, Power0 = 7, Power1 = 200, Byte8 = 9 } };
			var name = new tkd.net2.InputFrame { frame = 70, input = new Input2 { Action = Input2.ACTION_SELECT_NAME, Name = "Alexander th" } };
			// A pooled stream from a UdpKit socket, used only as the packing target.
			var stream = UdpKit.UdpSocket.Create(new UdpKit.UdpPlatformManaged(), new UdpKit.UdpConfig()).StreamPool.Acquire();
			buttons.Pack(stream);
			// A button-only frame takes 32 + 8 + 8 units of the stream's Position.
			Assert.Equal(32 + 8 + 8, stream.Position);
			action.Pack(stream);
			name.Pack(stream);
			// Rewinds so the three frames are read back in the order they were packed.
			stream.Position = 0;
			var read = new tkd.net2.InputFrame();
			read.Read(stream);
			Assert.Equal(1234, read.frame);
			Assert.True(read.input == buttons.input);
			read.Read(stream);
			// A negative frame number comes back unchanged.
			Assert.Equal(-5, read.frame);
			Assert.True(read.input == action.input);
			read.Read(stream);
			Assert.Equal("Alexander th", read.input.Name);
		}
	}
}
