/*
 * Runs the example program's Main with console output captured and input read from single.txt. A
 * single-player Hard match must return 0 and print Countdown and Scoreboard, and a lan run must
 * return non-zero.
 */
using System;
using System.IO;
using Xunit;

namespace tkd_tests
{
	public class ExampleTests
	{
		[Fact]
		public void ExamplePlaysASinglePlayerMatchAndRefusesAWrongMode()
		{
			var output = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(output);
			Console.SetIn(new StreamReader(AppContext.BaseDirectory + "single.txt"));
			try {
				Directory.SetCurrentDirectory(AppContext.BaseDirectory);
				Assert.Equal(0, example.Program.Main(new[] { "single", "Hard" }));
				Assert.NotEqual(0, example.Program.Main(new[] { "lan", "127.255.255.255" }));
			} finally {
				Console.SetOut(stdout);
			}
			Assert.Contains("Countdown", output.ToString());
			Assert.Contains("Scoreboard", output.ToString());
		}
	}
}
