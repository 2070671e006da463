/*
 * EngineProbe appends every lifecycle call and coroutine step to the static s_Log, prefixed with
 * its object's name, and the tests compare that log after driving EngineLoop frame by frame. The
 * constructor clears the log, since every probe shares it. The prefab test writes a JSON
 * description into a temporary folder, points Resources.RootPath at it, loads the description and
 * instantiates a copy. Dispose resets the loop, clears RootPath and deletes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public enum EProbeKind
	{
		None,
		Fast
	}

	[Serializable]
	public class ProbeEntry
	{
		public EProbeKind m_Kind;
		public Vector3 m_Offset;
	}

	/// <summary>A script that writes its lifecycle calls and its coroutine steps to a shared log.</summary>
	public class EngineProbe : MonoBehaviour, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Entries read "name.Call", for example "A.Awake"; the list is never trimmed by the probes
		/// themselves.
		/// </summary>
		public static readonly List<string> s_Log = new List<string>();

		[SerializeField]
		private Transform m_Target;
		[SerializeField]
		private List<ProbeEntry> m_Entries = new List<ProbeEntry>();
		public UnityEvent m_OnFire = new UnityEvent();
		/// <summary>
		/// Summed by Hit, which is the persistent listener in the prefab test; each object keeps
		/// its own count.
		/// </summary>
		[NonSerialized]
		public int m_Hits;
		/// <summary>
		/// Starts at -1 so a test can tell whether OnAfterDeserialize ever ran; when it runs, the
		/// field takes the entry count.
		/// </summary>
		public int m_EntriesAtDeserialize = -1;

		public Transform Target { get { return m_Target; } }
		public List<ProbeEntry> Entries { get { return m_Entries; } }

		private void Log(string aText) { s_Log.Add(name + "." + aText); }
		private void Awake() { Log("Awake"); }
		private void OnEnable() { Log("OnEnable"); }
		private void Start() { Log("Start"); }
		private void Update() { Log("Update"); }
		private void LateUpdate() { Log("LateUpdate"); }
		private void OnDisable() { Log("OnDisable"); }
		private void OnDestroy() { Log("OnDestroy"); }
		private void Hit(int aAmount) { m_Hits += aAmount; }

		/// <summary>
		/// Every step logs Time.frameCount, so the expected log pins down the exact frame on which
		/// each kind of wait resumes.
		/// </summary>
		public IEnumerator Steps(IEnumerator aNested)
		{
			Log("step0@" + Time.frameCount);
			yield return null;
			Log("step1@" + Time.frameCount);
			yield return new WaitForSeconds(1f);
			Log("step2@" + Time.frameCount);
			// Yielding an IEnumerator runs it as a nested routine, and step3 logs only after that
			// routine has finished.
			yield return aNested;
			Log("step3@" + Time.frameCount);
			yield return new WaitForEndOfFrame();
			Log("step4@" + Time.frameCount);
			// The loop never ends, so the routine is still live when the second half of the
			// coroutine test deactivates its object.
			while (true)
			{
				yield return null;
			}
		}

		public IEnumerator Nested()
		{
			yield return new WaitForSeconds(0.5f);
			Log("nested@" + Time.frameCount);
		}

		public void OnBeforeSerialize() { }
		/// <summary>
		/// Captures how many entries the list held when deserialization finished, for both the
		/// loaded asset and the instantiated copy.
		/// </summary>
		public void OnAfterDeserialize() { m_EntriesAtDeserialize = m_Entries.Count; }
	}

	/// <summary>
	/// The engine stand-in: Unity's lifecycle order, coroutines on the virtual clock, and a prefab description
	/// loaded from Resources and instantiated with its inside references and persistent listeners pointing into the copy.
	/// </summary>
	[Collection("Engine")]
	public class EngineTests : IDisposable
	{
		/// <summary>
		/// Holds the JSON description written by the prefab test; it is deleted in Dispose.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));

		public EngineTests()
		{
			EngineLoop.Reset();
			EngineProbe.s_Log.Clear();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			// Cleared so the folder set by the prefab test does not carry over into the next test.
			Resources.RootPath = null;
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		[Fact]
		public void LifecycleRunsInUnityOrderAndDestroyWaitsForTheEndOfTheFrame()
		{
			GameObject lObject = new GameObject("A");
			lObject.AddComponent<EngineProbe>();
			GameObject lHidden = new GameObject("B");
			lHidden.SetActive(false);
			lHidden.AddComponent<EngineProbe>();
			// B was deactivated before its probe was added, so its Awake and OnEnable wait; only A
			// has logged.
			Assert.Equal(new[] { "A.Awake", "A.OnEnable" }, EngineProbe.s_Log);

			EngineLoop.Frame();
			// Destroy is deferred: the object still compares non-null until the next frame ends.
			Object.Destroy(lObject);
			Assert.True(lObject != null);
			EngineLoop.Frame();
			Assert.True(lObject == null);
			// The first frame logs Start, Update and LateUpdate; the second logs Update and
			// LateUpdate, then the deferred destroy adds OnDisable and OnDestroy.
			Assert.Equal(new[] { "A.Awake", "A.OnEnable", "A.Start", "A.Update", "A.LateUpdate", "A.Update", "A.LateUpdate", "A.OnDisable", "A.OnDestroy" }, EngineProbe.s_Log);

			EngineProbe.s_Log.Clear();
			lHidden.SetActive(true);
			lHidden.GetComponent<EngineProbe>().enabled = false;
			// Activating B runs its delayed Awake and OnEnable; disabling the component then adds
			// only OnDisable, with no OnDestroy.
			Assert.Equal(new[] { "B.Awake", "B.OnEnable", "B.OnDisable" }, EngineProbe.s_Log);
		}

		[Fact]
		public void CoroutinesWaitOnTheVirtualClockAndStopWithTheirObject()
		{
			GameObject lObject = new GameObject("C");
			EngineProbe lProbe = lObject.AddComponent<EngineProbe>();
			EngineProbe.s_Log.Clear();

			lProbe.StartCoroutine(lProbe.Steps(lProbe.Nested()));
			// step0 runs synchronously inside StartCoroutine, at frame 0.
			Assert.Equal(new[] { "C.step0@0" }, EngineProbe.s_Log);
			EngineLoop.RunSeconds(3f);
			List<string> lSteps = EngineProbe.s_Log.FindAll(aLine => aLine.Contains("@"));
			// yield null: next frame; 1 s = 30 frames later; the nested routine's 0.5 s = 15 more; end of frame: the same frame.
			Assert.Equal(new[] { "C.step0@0", "C.step1@1", "C.step2@31", "C.nested@46", "C.step3@46", "C.step4@46" }, lSteps);
			int lIndex = EngineProbe.s_Log.IndexOf("C.step4@46");
			// WaitForEndOfFrame resumes after that frame's LateUpdate, so LateUpdate is the line
			// just before step4.
			Assert.Equal("C.LateUpdate", EngineProbe.s_Log[lIndex - 1]);

			lProbe.StartCoroutine(lProbe.Steps(lProbe.Nested()));
			// Deactivation stops the routine, and reactivating the object does not restart it, so
			// two more frames log no step lines.
			lObject.SetActive(false);
			lObject.SetActive(true);
			EngineProbe.s_Log.Clear();
			EngineLoop.RunFrames(2);
			Assert.DoesNotContain(EngineProbe.s_Log, aLine => aLine.Contains("step"));
		}

		[Fact]
		public void PrefabDescriptionLoadsAndInstantiatesIntoItsOwnCopy()
		{
			Directory.CreateDirectory(Path.Combine(m_Folder, "Probes"));
			// m_Target points at the child by the path "Body/Head". m_OnFire calls Hit(3) on
			// Body's probe. Body starts inactive. Its component type is given with a namespace,
			// while the root's is not.
			File.WriteAllText(Path.Combine(m_Folder, "Probes", "P_Probe.json"), @"{
				""type"": ""GameObject"", ""name"": ""P_Probe"",
				""components"": [ { ""type"": ""EngineProbe"", ""fields"": {
					""m_Target"": { ""ref"": ""Body/Head"" },
					""m_Entries"": [ { ""m_Kind"": ""Fast"", ""m_Offset"": { ""x"": 1, ""y"": 2, ""z"": 3 } } ],
					""m_OnFire"": [ { ""target"": ""Body"", ""component"": ""EngineProbe"", ""method"": ""Hit"", ""arg"": 3 } ] } } ],
				""children"": [ { ""name"": ""Body"", ""active"": false, ""components"": [ { ""type"": ""Tests.EngineProbe"" } ],
					""children"": [ { ""name"": ""Head"" } ] } ] }");
			Resources.RootPath = m_Folder;

			GameObject lPrefab = Resources.Load<GameObject>("Probes/P_Probe");
			EngineProbe lAsset = Resources.Load<EngineProbe>("Probes/P_Probe");
			// Loads are cached, so an untyped Load returns the same GameObject.
			Assert.Same(lPrefab, Resources.Load("Probes/P_Probe"));
			Assert.Same(lPrefab.transform.Find("Body/Head"), lAsset.Target);
			Assert.Equal(1, lAsset.m_EntriesAtDeserialize);
			Assert.Equal(EProbeKind.Fast, lAsset.Entries[0].m_Kind);
			Assert.Equal(new Vector3(1f, 2f, 3f), lAsset.Entries[0].m_Offset);
			Assert.Empty(EngineProbe.s_Log);
			// Loading runs no lifecycle calls and leaves nothing that FindObjectOfType can see.
			Assert.Null(Object.FindObjectOfType<EngineProbe>());

			EngineProbe lCopy = Object.Instantiate(lAsset);
			Assert.Equal("P_Probe(Clone)", lCopy.name);
			// The copy's inside reference is rewritten to point at the copy's own Head, not the
			// asset's.
			Assert.Same(lCopy.transform.Find("Body/Head"), lCopy.Target);
			// The entries are copied, not shared between asset and copy.
			Assert.NotSame(lAsset.Entries[0], lCopy.Entries[0]);
			Assert.Equal(1, lCopy.m_EntriesAtDeserialize);
			// Only the root's probe wakes; Body is inactive, so its probe logs nothing.
			Assert.Equal(new[] { "P_Probe(Clone).Awake", "P_Probe(Clone).OnEnable" }, EngineProbe.s_Log);

			lCopy.m_OnFire.Invoke();
			EngineProbe lBody = lCopy.transform.Find("Body").GetComponent<EngineProbe>();
			// The listener's target "Body" resolves inside the copy, so only the copy's body gains
			// the 3 hits.
			Assert.Equal(3, lBody.m_Hits);
			Assert.Equal(0, lAsset.transform.Find("Body").GetComponent<EngineProbe>().m_Hits);
			Assert.Null(Resources.Load<GameObject>("Probes/Missing"));
			// A missing Sprite still yields an object, named after the last path segment, while a
			// missing GameObject gives null.
			Assert.Equal("Missing", Resources.Load<Sprite>("Art/Missing").name);
		}
	}
}
