using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The Android start on the expansion-file scene: the main expansion file there or not.
	/// </summary>
	[Collection("Engine")]
	public class ExpansionFileTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "obb-tests-" + Guid.NewGuid().ToString("N"));

		public ExpansionFileTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Application.platform = RuntimePlatform.Android;
			Console.SetOut(m_Captured);
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			Application.platform = RuntimePlatform.LinuxPlayer;
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		/// <summary>
		/// Without the file the download screen shows its background and the game waits; once the file is there (as the
		/// download puts it) the launcher's scene follows. On the next start, the file there, the game goes straight on.
		/// </summary>
		[Fact]
		public void TheDownloadScreenWaitsForAMissingExpansionFileAndAPresentOneGoesStraightOn()
		{
			Host.Program.Boot();
			HudTests.Do("wait 3s");
			string lScreen = UIDump.Dump();
			Assert.Contains("ObbDownload [OnGUI]\n  \"[Texture ObbBackground]\"", lScreen);
			Assert.DoesNotContain("[MainMenuScreen]", lScreen);
			Assert.Contains("GooglePlayDownloader: main expansion file asked for, awaited in " + Path.Combine(m_Folder, "obb"), m_Captured.ToString());
			Assert.DoesNotContain("Launcher:", m_Captured.ToString());

			Directory.CreateDirectory(Path.Combine(m_Folder, "obb"));
			File.WriteAllText(Path.Combine(m_Folder, "obb", "main.1.com.example.game.obb"), "assets");
			HudTests.Do("wait 5s");
			lScreen = UIDump.Dump();
			Assert.Contains("[MainMenuScreen]", lScreen);
			Assert.DoesNotContain("ObbDownload", lScreen);

			EngineLoop.Reset();
			m_Captured.GetStringBuilder().Clear();
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			Assert.Contains("[MainMenuScreen]", UIDump.Dump());
			Assert.DoesNotContain("GooglePlayDownloader", m_Captured.ToString());
		}
	}
}
