using System.Collections.Generic;
using com.garrarel.coltexpress;
using UnityEngine;

/// <summary>
/// The cameras in use, one for each category.
/// </summary>
public static class CameraUtils
{
	private static readonly Dictionary<ECameraCategoryType, Camera> s_Cameras = new Dictionary<ECameraCategoryType, Camera>();

	public static CameraMovement GameplayCamera
	{
		get
		{
			Camera xCamera = GetCamera(ECameraCategoryType.Gameplay);
			return xCamera == null ? null : xCamera.GetComponent<CameraMovement>();
		}
	}

	/// <summary>
	/// A camera already registered for the category stays unless aReplace is set.
	/// </summary>
	public static void RegisterCamera(ECameraCategoryType aCategory, Camera aCamera, bool aReplace)
	{
		if (aReplace || !s_Cameras.ContainsKey(aCategory) || s_Cameras[aCategory] == null)
		{
			s_Cameras[aCategory] = aCamera;
		}
	}

	public static void UnregisterCamera(ECameraCategoryType aCategory)
	{
		s_Cameras.Remove(aCategory);
	}

	/// <summary>
	/// Null when no camera is registered for the category.
	/// </summary>
	public static Camera GetCamera(ECameraCategoryType aCategory)
	{
		Camera xCamera;
		s_Cameras.TryGetValue(aCategory, out xCamera);
		return xCamera;
	}

	public static void ClearAllCameras()
	{
		s_Cameras.Clear();
	}
}
