using System;
using System.IO;
using com.garrarel.coltexpress;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The cheat panel driven from the host as a user would: opened with LeftControl+LeftShift+C,
	/// a cheat searched by its typed name, its argument typed, its OK button clicked.
	/// </summary>
	[Collection("Engine")]
	public class CheatTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "cheat-tests-" + Guid.NewGuid().ToString("N"));

		public CheatTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			VariantCheat.NoLimitVariant = false;
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		// Boots to the main menu, opens the cheat panel and types aName in its search field.
		private static void Search(string aName)
		{
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			HudTests.Do("key LeftControl+LeftShift+C");
			HudTests.Do("type Search " + aName);
		}

		[Fact]
		public void CheatFoundByTypedNameRuns()
		{
			Search("no limit");
			HudTests.Do("click CheatButton");

			Assert.True(VariantCheat.NoLimitVariant, m_Captured.ToString());
			Assert.Contains("Cheat: Game/No limit variant", m_Captured.ToString());
		}

		[Fact]
		public void TypedArgumentIsPassedToTheCheat()
		{
			Search("Number of players");
			HudTests.Do("type InputField 3");
			HudTests.Do("click CheatButton");

			Assert.Equal(3, Game.Instance.Setup.CheatNumberOfPlayers);
		}

		[Fact]
		public void CheatWhoseValidationFailsIsNotListed()
		{
			Search("e");
			string dump = UIDump.Dump();

			Assert.Contains("CheatName \"Set seed\"", dump);
			Assert.DoesNotContain("CheatName \"Save replay\"", dump);
		}
	}
}
