/*
 * Shows one child object per mesh type by toggling active state. The entry whose type matches the
 * request is activated and every other entry is deactivated. Start applies DefaultMeshType, and
 * m_MeshesApplied makes the first SwapMesh call apply even when the type already matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshSwapper : MonoBehaviour
{
	public EAnimationMeshType DefaultMeshType;
	public EAnimationMeshType CurrentMeshType;
	/// <summary>
	/// Parallel to AnimationComponents by index, so types [Idle, Run] with a Run request activate
	/// entry 1 and deactivate entry 0.
	/// </summary>
	public List<EAnimationMeshType> AnimationMeshTypes = new List<EAnimationMeshType>();
	public List<GameObject> AnimationComponents = new List<GameObject>();

	private bool m_MeshesApplied = false;

	void Start()
	{
		CurrentMeshType = DefaultMeshType;
		SwapMesh(CurrentMeshType);
	}

	public void SwapMesh(EAnimationMeshType aMeshType)
	{
		// Requesting the current type does nothing once Start has applied it.
		// AnimationComponents needs at least as many entries as AnimationMeshTypes.
		if(CurrentMeshType != aMeshType || !m_MeshesApplied)
		{
			m_MeshesApplied = true;
			CurrentMeshType = aMeshType;
			int meshTypeCount = AnimationMeshTypes.Count;
			for(int meshTypeIndex = 0; meshTypeIndex < meshTypeCount; meshTypeIndex++)
			{
				// Every entry whose type matches is activated, including repeated types.
				if(AnimationMeshTypes[meshTypeIndex] == CurrentMeshType)
				{
					if(AnimationComponents[meshTypeIndex] != null)
					{
						AnimationComponents[meshTypeIndex].gameObject.SetActive(true);
					}
				}
				else
				{
					if(AnimationComponents[meshTypeIndex] != null && AnimationComponents[meshTypeIndex].gameObject.activeSelf && AnimationComponents[meshTypeIndex] != null)
					{
						AnimationComponents[meshTypeIndex].gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
