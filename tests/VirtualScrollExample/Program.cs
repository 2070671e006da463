// The virtual scroll list as a program using the library drives it: a hundred rows 50 high under a
// mask 200 high, dragged up by a touch with each drag behaviour. Each frame prints where the list is,
// the rows that have an item and how many items were ever made. EngineLoop and Input do Unity's part.
using System;
using System.Linq;
using BelmeZa;
using UnityEngine;

namespace VirtualScrollExample
{
	public static class Program
	{
		public static void Main()
		{
			Run<DefaultDragBehaviour>();
			Run<MomentumDragBehaviour>();
			Run<CenterOnChildDragBehaviour>();
		}

		private static void Run<T>() where T : AbstractDragBehaviour
		{
			EngineLoop.Reset();
			GameObject lObject = new GameObject("List", typeof(RectTransform));
			lObject.SetActive(false);
			((RectTransform)lObject.transform).sizeDelta = new Vector2(300f, 200f);
			lObject.AddComponent<VirtualScrollDragInput>();
			T lBehaviour = lObject.AddComponent<T>();
			VirtualScrollList lList = lObject.AddComponent<VirtualScrollList>();
			lList.m_Mask = (RectTransform)lObject.transform;
			lList.m_Content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
			lList.m_Content.SetParent(lObject.transform, false);
			lObject.SetActive(true);
			RData lRow = RData.FromPath("Rows/P_Row", typeof(GameObject));
			lList.SetEntries(Enumerable.Range(0, 100).Select(aIndex => (IVirtualScrollEntry)new VirtualScrollEntry(lRow, "Row " + aIndex)).ToList());

			Console.WriteLine(typeof(T).Name + ": a touch moves up 40 on five frames, then lifts");
			Print(lList, "start");
			int lFinger = Input.BeginTouch(lObject, Vector2.zero);
			for (int i = 0; i < 5; i++)
			{
				Input.MoveTouch(lFinger, new Vector2(0f, 40f));
				EngineLoop.Frame();
				Print(lList, "drag");
			}
			Input.EndTouch(lFinger);
			while (lBehaviour.IsMoving)
			{
				EngineLoop.Frame();
				Print(lList, "glide");
			}
		}

		private static void Print(VirtualScrollList aList, string aStep)
		{
			VirtualScrollItem[] lItems = aList.m_Content.GetComponentsInChildren<VirtualScrollItem>(true);
			string[] lRows = lItems.Where(aItem => aItem.gameObject.activeSelf).OrderBy(aItem => aItem.MetaData.Index).Select(aItem => (string)aItem.MetaData.Data).ToArray();
			Console.WriteLine(string.Format("  {0,-5} y={1,6:0.0}  {2} to {3}  ({4} items made)", aStep, aList.LocalPosition.y, lRows[0], lRows[lRows.Length - 1], lItems.Length));
		}
	}
}
