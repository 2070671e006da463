// Stand-in for Unity's UnityEngine.Camera (engine not rebuilt): a perspective camera that maps world, viewport and screen points.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private static readonly List<Camera> s_Cameras = new List<Camera>();

		public Camera()
		{
			s_Cameras.Add(this);
		}

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public DepthTextureMode depthTextureMode { get; set; }

		public static Camera main
		{
			get { return s_Cameras.Find(aCamera => aCamera && aCamera.isActiveAndEnabled && aCamera.gameObject.CompareTag("MainCamera")); }
		}

		public static Camera[] allCameras
		{
			get
			{
				s_Cameras.RemoveAll(aCamera => !aCamera);
				return s_Cameras.FindAll(aCamera => aCamera.isActiveAndEnabled).ToArray();
			}
		}

		private float TanHalfFieldOfView
		{
			get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }
		}

		/// <summary>
		/// Always the whole screen's width over height; the camera's viewport rect, which Unity's
		/// aspect and screen-point mappings follow, is not modelled.
		/// </summary>
		private static float Aspect
		{
			get { return Screen.width / (float)Screen.height; }
		}

		public Vector3 WorldToViewportPoint(Vector3 aPosition)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (aPosition - transform.position);
			float halfHeight = local.z * TanHalfFieldOfView;
			if (halfHeight == 0f)
			{
				return new Vector3(0.5f, 0.5f, 0f);
			}
			return new Vector3(0.5f + local.x / (halfHeight * Aspect) / 2f, 0.5f + local.y / halfHeight / 2f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 aPosition)
		{
			Vector3 viewport = WorldToViewportPoint(aPosition);
			return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 aPosition)
		{
			float halfHeight = aPosition.z * TanHalfFieldOfView;
			Vector3 local = new Vector3((aPosition.x - 0.5f) * 2f * halfHeight * Aspect, (aPosition.y - 0.5f) * 2f * halfHeight, aPosition.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToWorldPoint(Vector3 aPosition)
		{
			return ViewportToWorldPoint(new Vector3(aPosition.x / Screen.width, aPosition.y / Screen.height, aPosition.z));
		}

		public Ray ScreenPointToRay(Vector3 aPosition)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(aPosition.x, aPosition.y, nearClipPlane));
			return new Ray(origin, origin - transform.position);
		}
	}
}
