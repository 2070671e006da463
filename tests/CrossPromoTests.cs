using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RentaBex.CrossPromo.Plugin.Domain;
using RentaBex.CrossPromo.Plugin.Services.NetworkService.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The main menu's more games: the product list of the server stand-in (started in-process), filtered, and a product's details.
	/// </summary>
	[Collection("Engine")]
	public class CrossPromoTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "crosspromo-tests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// ServerBase is static, so its value from before the test is kept for Dispose to put back.
		/// </summary>
		private readonly string m_ServerBase = WWW.ServerBase;

		public CrossPromoTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
			int lHttpPort = OnlineConnectionTests.FreePort();
			Server.Program.Start(OnlineConnectionTests.FreePort(), lHttpPort);
			WWW.ServerBase = "http://127.0.0.1:" + lHttpPort;
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			HudTests.Do("click Buttons/MoreGames");
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			Server.Program.Stop();
			WWW.ServerBase = m_ServerBase;
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		// The products as the server's data file has them, by status.
		private static List<string> Products(string aStatus)
		{
			// Reads the file from the test's output folder; a null status keeps every product.
			ProductsResponse lData = JsonUtility.FromJson<ProductsResponse>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CrossPromo.json")));
			return lData.products.Where(aProduct => aStatus == null || aProduct.status == aStatus).Select(aProduct => aProduct.name).ToList();
		}

		private static void AssertListed(List<string> aNames)
		{
			string lScreen = UIDump.Dump();
			foreach (string lName in Products(null))
			{
				// Each product must appear if it is in aNames and must not appear otherwise, so a
				// filter that shows too much or too little fails.
				Assert.Equal(aNames.Contains(lName), lScreen.Contains("MoreGames/Products/" + lName + " [Button] \"" + lName + "\""));
			}
		}

		[Fact]
		public void MoreGamesListsTheServersProductsAndFiltersThemByStatus()
		{
			AssertListed(Products(null));
			HudTests.Do("click Filters/ComingSoon");
			// The ComingSoon filter is expected to keep the products whose status is "soon".
			AssertListed(Products("soon"));
			HudTests.Do("click Filters/Published");
			AssertListed(Products("published"));
			HudTests.Do("click Filters/All");
			AssertListed(Products(null));
		}

		[Fact]
		public void AProductsDetailsShowItsImagesVideoAndAwardAndZoomAnImage()
		{
			HudTests.Do("click Products/Lighthouse Keepers");
			HudTests.Do("wait 1s");
			string lScreen = UIDump.Dump();
			Assert.Contains("GameDetails/Name \"Lighthouse Keepers\"", lScreen);
			Assert.Contains("GameDetails/Status \"Published\"", lScreen);
			Assert.Contains("Images/ImageContainer(Clone)/Image [Image lighthouse-1]", lScreen);
			Assert.Contains("Images/ImageContainer(Clone)/Image [Image lighthouse-2]", lScreen);
			Assert.DoesNotContain("Loading", lScreen);
			Assert.Contains("Awards/Award(Clone) \"Best Family Game\"", lScreen);

			// "#2" picks the second image, which the zoom is then expected to show.
			HudTests.Do("click Images/ImageContainer/Image#2");
			Assert.Contains("GameDetails/Zoom/Image [Image lighthouse-2]", UIDump.Dump());
			HudTests.Do("click Zoom");
			Assert.DoesNotContain("GameDetails/Zoom", UIDump.Dump());
			HudTests.Do("click Videos/Video");
			// The video click is checked through the line that Application.OpenURL leaves in the
			// captured console.
			Assert.Contains("Application.OpenURL: https://crosspromo.example/media/lighthouse-trailer.mp4", m_Captured.ToString());
		}
	}
}
