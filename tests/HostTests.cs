/*
 * These tests exercise the host itself rather than game rules: a scripted run to the main menu, a
 * click on a button built from a JSON description, and a DOTween sequence advanced by
 * EngineLoop.RunSeconds. Each test resets the engine loop first. The boot test also captures the
 * console and deletes its own temporary folder in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The host boots the program to the main menu; its click reaches a button through the pointer path;
	/// tweens play their timeline on the virtual clock.
	/// </summary>
	[Collection("Engine")]
	public class HostTests
	{
		[Fact]
		public void BootReachesTheMainMenu()
		{
			EngineLoop.Reset();
			string lFolder = Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = lFolder;
			TextWriter lOut = Console.Out;
			StringWriter lCaptured = new StringWriter();
			Console.SetOut(lCaptured);
			try
			{
				// The script waits five virtual seconds, prints a dump and quits; its output is
				// then read from the echoed "> dump" onward.
				Host.Program.Run(new StringReader("wait 5s\ndump\nquit"));
			}
			finally
			{
				Console.SetOut(lOut);
				EngineLoop.Reset();
				if (Directory.Exists(lFolder))
				{
					Directory.Delete(lFolder, true);
				}
			}

			string lOutput = lCaptured.ToString();
			// Cutting the output at the dump echo keeps boot log text from satisfying the
			// assertion; a missing echo makes Substring throw.
			string lDump = lOutput.Substring(lOutput.IndexOf("> dump", StringComparison.Ordinal));
			Assert.Contains("[MainMenuScreen]", lDump);
		}

		[Fact]
		public void ClickRunsAButtonsPersistentListenerOnlyWhenInteractable()
		{
			EngineLoop.Reset();
			string lRoot = Path.Combine(Path.GetTempPath(), "HostTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(lRoot);
			// The Play button's persistent listener calls SetActive(false) on its sibling Flag.
			File.WriteAllText(Path.Combine(lRoot, "Menu.json"), @"{ ""type"": ""GameObject"", ""name"": ""Menu"", ""children"": [
				{ ""name"": ""Play"", ""components"": [ { ""type"": ""UnityEngine.UI.Button"", ""fields"": { ""m_OnClick"": [ { ""target"": ""Flag"", ""method"": ""SetActive"", ""arg"": false } ] } } ] },
				{ ""name"": ""Flag"" } ] }");
			GameObject lMenu;
			try
			{
				Resources.RootPath = lRoot;
				lMenu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Menu"));
			}
			finally
			{
				// The files are removed right after instantiation; the rest of the test uses only
				// the instance.
				Resources.RootPath = null;
				Directory.Delete(lRoot, true);
			}
			GameObject lFlag = lMenu.transform.Find("Flag").gameObject;

			Host.Program.Execute("click Menu/Play");
			Assert.False(lFlag.activeSelf);

			lFlag.SetActive(true);
			// A non-interactable CanvasGroup on the root must block the click, so Flag stays
			// active.
			lMenu.AddComponent<CanvasGroup>().interactable = false;
			Host.Program.Execute("click Play");
			Assert.True(lFlag.activeSelf);
		}

		[Fact]
		public void SequencePlaysItsTimelineInOrder()
		{
			EngineLoop.Reset();
			List<string> lLog = new List<string>();
			Transform lCard = new GameObject("Card").transform;
			// On the timeline, start fires at 0, the move spans 0 to 0.5 and fires moved at its
			// end, inserted fires at 0.2, the interval runs from 0.5 to 0.8, and then end and
			// complete fire.
			Sequence lSequence = DOTween.Sequence()
				.AppendCallback(() => lLog.Add("start"))
				.Append(lCard.DOMoveX(3f, 0.5f).OnComplete(() => lLog.Add("moved")))
				.InsertCallback(0.2f, () => lLog.Add("inserted"))
				.AppendInterval(0.3f)
				.AppendCallback(() => lLog.Add("end"));
			lSequence.OnComplete(() => lLog.Add("complete"));

			Assert.Empty(lLog);
			EngineLoop.RunSeconds(0.4f);
			// At 0.4 s, start and inserted have fired, and the card is partway along its move.
			Assert.Equal(new[] { "start", "inserted" }, lLog);
			Assert.InRange(lCard.position.x, 1f, 2.9f);
			EngineLoop.RunSeconds(0.3f);
			// At 0.7 s the move is done, but end is still 0.1 s away.
			Assert.Equal(new[] { "start", "inserted", "moved" }, lLog);
			EngineLoop.RunSeconds(0.2f);
			// At 0.9 s the sequence has finished, and the card sits exactly at 3.
			Assert.Equal(new[] { "start", "inserted", "moved", "end", "complete" }, lLog);
			Assert.Equal(3f, lCard.position.x);
		}
	}
}
