using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The virtual scroll list: a hundred rows 50 high under a mask 200 high, items only for the rows
	/// in view, recycled as it scrolls, and dragged with a touch through each drag behaviour.
	/// </summary>
	[Collection("Engine")]
	public class VirtualScrollTests : IDisposable
	{
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "virtual-scroll-" + Guid.NewGuid().ToString("N"));

		public VirtualScrollTests()
		{
			EngineLoop.Reset();
			Directory.CreateDirectory(Path.Combine(m_Folder, "Rows"));
			File.WriteAllText(Path.Combine(m_Folder, "Rows", "P_Row.json"), @"{ ""type"": ""GameObject"", ""name"": ""P_Row"", ""components"": [
				{ ""type"": ""RectTransform"", ""fields"": { ""sizeDelta"": { ""x"": 300, ""y"": 50 } } }, { ""type"": ""BelmeZa.VirtualScrollItem"" } ] }");
			Resources.RootPath = m_Folder;
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			Resources.RootPath = null;
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static VirtualScrollList MakeList<T>() where T : AbstractDragBehaviour
		{
			GameObject lObject = new GameObject("List", typeof(RectTransform));
			lObject.SetActive(false);
			((RectTransform)lObject.transform).sizeDelta = new Vector2(300f, 200f);
			lObject.AddComponent<VirtualScrollDragInput>();
			lObject.AddComponent<T>();
			VirtualScrollList lList = lObject.AddComponent<VirtualScrollList>();
			lList.m_Mask = (RectTransform)lObject.transform;
			lList.m_Content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
			lList.m_Content.SetParent(lObject.transform, false);
			lObject.SetActive(true);
			RData lRow = RData.FromPath("Rows/P_Row", typeof(GameObject));
			lList.SetEntries(Enumerable.Range(0, 100).Select(aIndex => (IVirtualScrollEntry)new VirtualScrollEntry(lRow, "Row " + aIndex)).ToList());
			return lList;
		}

		// The rows that have an item, with the item's position in the content.
		private static string[] Shown(VirtualScrollList aList)
		{
			return aList.m_Content.GetComponentsInChildren<VirtualScrollItem>().OrderBy(aItem => aItem.MetaData.Index)
				.Select(aItem => aItem.MetaData.Data + "@" + aItem.transform.localPosition.y).ToArray();
		}

		private static string[] Rows(int aFirst, int aLast)
		{
			return Enumerable.Range(aFirst, aLast - aFirst + 1).Select(aIndex => "Row " + aIndex + "@" + (-25 - 50 * aIndex)).ToArray();
		}

		// A touch on the list moved up by aStep on each of five frames, then lifted; the list's y on each frame until it rests.
		private static List<float> Drag(VirtualScrollList aList, float aStep)
		{
			IDragBehaviour lBehaviour = aList.GetComponent<IDragBehaviour>();
			int lFinger = Input.BeginTouch(aList.gameObject, Vector2.zero);
			EngineLoop.Frame();
			for (int i = 0; i < 5; i++)
			{
				Input.MoveTouch(lFinger, new Vector2(0f, aStep));
				EngineLoop.Frame();
			}
			Input.EndTouch(lFinger);
			List<float> lPositions = new List<float> { aList.LocalPosition.y };
			for (int i = 0; i < 60 && lBehaviour.IsMoving; i++)
			{
				EngineLoop.Frame();
				lPositions.Add(aList.LocalPosition.y);
			}
			Assert.False(lBehaviour.IsMoving);
			return lPositions;
		}

		private static void AssertSlowsDown(List<float> aPositions)
		{
			List<float> lSteps = aPositions.Zip(aPositions.Skip(1), (aFrom, aTo) => Math.Abs(aTo - aFrom)).ToList();
			Assert.True(lSteps.Count > 3);
			for (int i = 1; i < lSteps.Count; i++)
			{
				Assert.True(lSteps[i] < lSteps[i - 1], "step " + i + ": " + string.Join(", ", lSteps));
			}
		}

		[Fact]
		public void OnlyTheRowsInViewHaveItemsAndTheItemsAreReusedAsTheListScrolls()
		{
			VirtualScrollList lList = MakeList<DefaultDragBehaviour>();
			Assert.Equal(Rows(0, 3), Shown(lList));

			for (int lY = 25; lY <= 4800; lY += 25)
			{
				lList.ScrollTo(new Vector3(0f, lY, 0f));
				Assert.Equal(Rows(lY / 50, (lY + 199) / 50), Shown(lList));
			}
			Assert.Equal(Rows(96, 99), Shown(lList));
			Assert.Equal(5, lList.m_Content.GetComponentsInChildren<VirtualScrollItem>(true).Length);
		}

		[Fact]
		public void DefaultDragMovesTheListWithTheTouchAndStopsWhenLifted()
		{
			VirtualScrollList lList = MakeList<DefaultDragBehaviour>();

			List<float> lPositions = Drag(lList, 20f);

			Assert.Equal(new[] { 100f }, lPositions);
			EngineLoop.RunFrames(10);
			Assert.Equal(100f, lList.LocalPosition.y);
			Assert.Equal(Rows(2, 5), Shown(lList));
		}

		[Fact]
		public void MomentumDragGlidesOnSlowingDownAndComesBackIntoBounds()
		{
			VirtualScrollList lList = MakeList<MomentumDragBehaviour>();

			// Last move of 20 at velocity 10: a momentum of 200, which deceleration 500 stops 40 further on.
			List<float> lPositions = Drag(lList, 20f);
			Assert.Equal(100f, lPositions[0]);
			Assert.Equal(140f, lPositions[lPositions.Count - 1], 3);
			AssertSlowsDown(lPositions);

			lList.ScrollTo(Vector3.zero);
			lPositions = Drag(lList, -20f);
			Assert.Equal(-100f, lPositions[0]);
			Assert.Equal(0f, lPositions[lPositions.Count - 1], 3);
			AssertSlowsDown(lPositions);
		}

		[Fact]
		public void CenterOnChildDragComesToRestWithTheNearestRowCentred()
		{
			VirtualScrollList lList = MakeList<CenterOnChildDragBehaviour>();

			// Momentum alone would stop at 140; Row 4 centred (at 125) is the nearest.
			List<float> lPositions = Drag(lList, 20f);
			Assert.Equal(125f, lPositions[lPositions.Count - 1], 3);
			AssertSlowsDown(lPositions);
			VirtualScrollItem lRow = lList.m_Content.GetComponentsInChildren<VirtualScrollItem>().First(aItem => aItem.MetaData.Index == 4);
			Assert.Equal(-100f, lList.LocalPosition.y + lRow.transform.localPosition.y, 3);

			// Released with Row 2 centred (at 25) and too little momentum to reach another row, the
			// list has nothing to animate and stops at once.
			lList.ScrollTo(Vector3.zero);
			Assert.Equal(new[] { 25f }, Drag(lList, 5f));
		}
	}
}
