/*
 * Checks NullFinder on a probe whose fields cover the SerializableOptions flags. The test gives
 * the probe's object a camera, two nested colliders and a separate canvas object, runs Find on
 * every probe in the scene, and checks the fields filled and the two counts in the result.
 */
using System;
using BelmeZa;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class NullFinderProbe : MonoBehaviour
	{
		[SerializableOptions(RequireNotNull = true, AutoInjectFromGameObject = true)]
		public Camera m_Camera;
		[SerializableOptions(AutoInjectFromGameObject = true)]
		public Camera m_OtherCamera;
		/// <summary>
		/// Both the child collider and its own child are expected, in that order.
		/// </summary>
		[SerializableOptions(AutoInjectFromChildren = true, FindAll = true)]
		public Collider[] m_Colliders = new Collider[0];
		/// <summary>
		/// The probe's object has no Canvas, so the canvas of the separate object is expected here.
		/// </summary>
		[SerializableOptions(AutoInjectFromGameObject = true, AutoInjectFromScene = true)]
		[SerializeField]
		private Canvas m_Canvas;
		[SerializableOptions(RequireNotNull = true)]
		public Transform m_Missing;
		/// <summary>
		/// The test fills only slot 0, leaving slot 1 null.
		/// </summary>
		[SerializableOptions(ContentsNotNull = true)]
		public Transform[] m_Targets = new Transform[2];

		public Canvas Canvas { get { return m_Canvas; } }
	}

	/// <summary>
	/// NullFinder on the fields marked with SerializableOptions: empty ones filled from the object,
	/// its children or the scene, required ones left null and null contents counted.
	/// </summary>
	[Collection("Engine")]
	public class NullFinderTests : IDisposable
	{
		public NullFinderTests()
		{
			EngineLoop.Reset();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		[Fact]
		public void EmptyFieldsAreFilledFromWhereTheirOptionsSayAndNullsLeftAreCounted()
		{
			GameObject lObject = new GameObject("Probe", typeof(Camera));
			NullFinderProbe lProbe = lObject.AddComponent<NullFinderProbe>();
			Camera lOther = new GameObject("Other", typeof(Camera)).GetComponent<Camera>();
			lProbe.m_OtherCamera = lOther;
			Collider lFirst = new GameObject("A", typeof(Collider)).GetComponent<Collider>();
			Collider lSecond = new GameObject("B", typeof(Collider)).GetComponent<Collider>();
			lFirst.transform.SetParent(lObject.transform, false);
			lSecond.transform.SetParent(lFirst.transform, false);
			Canvas lCanvas = new GameObject("Far", typeof(Canvas)).GetComponent<Canvas>();
			lProbe.m_Targets[0] = lObject.transform;

			NullFinderResult lResult = NullFinder.Find(Object.FindObjectsOfType<NullFinderProbe>());

			Assert.Same(lObject.GetComponent<Camera>(), lProbe.m_Camera);
			Assert.Same(lOther, lProbe.m_OtherCamera);
			Assert.Equal(new[] { lFirst, lSecond }, lProbe.m_Colliders);
			Assert.Same(lCanvas, lProbe.Canvas);
			// Three injections, for the camera, the colliders and the canvas; two nulls left, in
			// m_Missing and in the empty slot of m_Targets.
			Assert.Equal(3, lResult.m_InjectDone);
			Assert.Equal(2, lResult.m_NullFound);
		}
	}
}
