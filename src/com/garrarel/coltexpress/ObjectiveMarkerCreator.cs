using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Creates and pools the markers that story objectives put over characters and loot. A
	/// returned marker is hidden and reused by the next request of its type.
	/// </summary>
	public static class ObjectiveMarkerCreator
	{
		private const string OBJECTIVE_MARKER_PREFAB_RDATA_PATH = "Prefabs/UI/Gameplay Hud/Objective Markers/P_ObjectiveMarker_";

		private static readonly Dictionary<EObjectiveMarkerType, List<ObjectiveMarker>> m_Pool = new Dictionary<EObjectiveMarkerType, List<ObjectiveMarker>>();
		private static readonly List<ObjectiveMarker> m_ActiveMarkers = new List<ObjectiveMarker>();

		public static EObjectiveMarkerType GetObjectiveMarkerTypeByLootType(ELootType aLootType)
		{
			switch (aLootType)
			{
				case ELootType.VolleyGun:
					return EObjectiveMarkerType.VolleyGun;
				default:
					return EObjectiveMarkerType.None;
			}
		}

		public static ObjectiveMarker GetObjectiveMarker(EObjectiveMarkerType aMarkerType)
		{
			ObjectiveMarker lMarker = null;
			List<ObjectiveMarker> lPool;
			if (m_Pool.TryGetValue(aMarkerType, out lPool))
			{
				// Markers destroyed with their parent are dropped from the pool.
				while (lPool.Count > 0 && lMarker == null)
				{
					lMarker = lPool[0];
					lPool.RemoveAt(0);
				}
			}
			if (lMarker == null)
			{
				GameObject lPrefab = RData.FromPath(OBJECTIVE_MARKER_PREFAB_RDATA_PATH + aMarkerType, typeof(GameObject)).target as GameObject;
				lMarker = Object.Instantiate(lPrefab).GetComponent<ObjectiveMarker>();
				lMarker.MarkerType = aMarkerType;
			}
			lMarker.gameObject.SetActive(true);
			m_ActiveMarkers.Add(lMarker);
			return lMarker;
		}

		public static void ReturnObjectiveMarker(ObjectiveMarker aMarker)
		{
			if (aMarker == null)
			{
				return;
			}
			m_ActiveMarkers.Remove(aMarker);
			aMarker.gameObject.SetActive(false);
			aMarker.transform.SetParent(null, false);
			List<ObjectiveMarker> lPool;
			if (!m_Pool.TryGetValue(aMarker.MarkerType, out lPool))
			{
				lPool = new List<ObjectiveMarker>();
				m_Pool.Add(aMarker.MarkerType, lPool);
			}
			lPool.Add(aMarker);
		}

		/// <summary>
		/// Destroys every marker, shown or pooled, e.g. when the game scene is left.
		/// </summary>
		public static void ClearAllObjectiveMarkers()
		{
			foreach (ObjectiveMarker lMarker in m_ActiveMarkers)
			{
				if (lMarker != null)
				{
					Object.Destroy(lMarker.gameObject);
				}
			}
			m_ActiveMarkers.Clear();
			foreach (List<ObjectiveMarker> lPool in m_Pool.Values)
			{
				foreach (ObjectiveMarker lMarker in lPool)
				{
					if (lMarker != null)
					{
						Object.Destroy(lMarker.gameObject);
					}
				}
			}
			m_Pool.Clear();
		}
	}
}
