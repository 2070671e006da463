/*
 * Each test boots the program through Host.Program, with Application.persistentDataPath pointed at
 * a fresh temporary folder and Console.Out redirected into a buffer. It then drives the program
 * with HudTests.Do commands and checks either the UIDump.Dump text or the captured console output.
 * The constructor and Dispose work as a pair: both reset the engine loop, Dispose puts the console
 * back, and it deletes the folder with everything the program wrote there.
 */
using System;
using System.IO;
using System.Linq;
using DorreZo;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The debug tools of a debug build: the stats console, the log files, the debug top menu and the in-game log viewer.
	/// </summary>
	[Collection("Engine")]
	public class DebugToolsTests : IDisposable
	{
		/// <summary>
		/// Kept so Dispose can restore the console after the constructor redirects it.
		/// </summary>
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		/// <summary>
		/// The GUID suffix gives each test instance its own folder, so log files from one test
		/// never mix with another's.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "debug-tools-tests-" + Guid.NewGuid().ToString("N"));

		public DebugToolsTests()
		{
			EngineLoop.Reset();
			// Set before Boot so the program writes its files here; the log-file test looks for
			// them under UnityLog/Full in this folder.
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		[Fact]
		public void StatsConsoleShowsTheFramesPerSecondOfTheVirtualClock()
		{
			Host.Program.Boot();
			HudTests.Do("wait 2s");
			Assert.True(IglooStatsConsole.Instance.Visible);
			// The virtual clock runs 30 frames a second, and 1000 / 30 gives the 33.33 ms shown.
			Assert.Contains("Fps: 30 [33.33 ms]", UIDump.Dump());
		}

		[Fact]
		public void LogLineReachesTheFullLogFile()
		{
			Host.Program.Boot();
			HudTests.Do("wait 1s");
			UnityEngine.Debug.Log("debug tools: a line for the log file");
			// Single throws unless the Full folder holds exactly one file.
			string file = Directory.GetFiles(Path.Combine(m_Folder, "UnityLog", "Full")).Single();
			// FileShare.ReadWrite lets the file be read while the program may still have it open
			// for writing.
			using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				Assert.Contains("debug tools: a line for the log file", reader.ReadToEnd());
			}
		}

		[Fact]
		public void DebugTopMenuOpensFromTheMenuTopLogsOutAndGoesBack()
		{
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			HudTests.Do("click P_MenuTopScreen/Debug");
			Assert.Contains("P_MenuTopDebugScreen(Clone)/Buttons/Logout [Button] \"Logout\"", UIDump.Dump());
			HudTests.Do("click P_MenuTopDebugScreen/Buttons/Logout");
			HudTests.Do("click P_MenuTopDebugScreen/Buttons/Back");
			HudTests.Do("wait 2s");
			Assert.DoesNotContain("P_MenuTopDebugScreen", UIDump.Dump());
			Application.Quit();
			// These checks read the captured text after Quit, so anything written while quitting
			// counts too.
			Assert.Contains("MainMenuLogic::Disconnect", m_Captured.ToString());
			Assert.DoesNotContain("cannot save", m_Captured.ToString());
		}

		[Fact]
		public void LogViewerOpensOnACircleAndShowsTheLoggedLines()
		{
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			// Before the gesture, the dump contains no OnGUI element at all.
			Assert.DoesNotContain("[OnGUI]", UIDump.Dump());
			// The eight numbers form four pairs of 400 on alternating axes, a closed gesture that
			// the test name calls a circle.
			HudTests.Do("drag P_MainMenuScreen 400 0 0 400 -400 0 0 -400");
			string dump = UIDump.Dump();
			Assert.Contains("Reporter [OnGUI]", dump);
			Assert.Contains("\"Launcher: managers launched, build 1.0.0\"", dump);
		}
	}
}
