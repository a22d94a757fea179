// Stand-in for Unity's Camera: stores its settings and does plain perspective (or orthographic)
// maths for the screen/viewport/world conversions. The camera looks along its transform's forward
// (+Z); the screen is Screen.width x Screen.height pixels, (0, 0) at the bottom left.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public int pixelWidth { get { return Math.Max(1, (int)(Screen.width * rect.width)); } }
		public int pixelHeight { get { return Math.Max(1, (int)(Screen.height * rect.height)); } }
		/// <summary>
		/// Get-only here, unlike Unity, where assigning pixelRect moves and resizes the camera's
		/// viewport on the screen.
		/// </summary>
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
		/// <summary>
		/// Read-only here and always pixelWidth / pixelHeight, unlike Unity, where aspect can be
		/// assigned and the assigned ratio holds until ResetAspect is called.
		/// </summary>
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

		Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = ToCamera(position);
			if (orthographic)
			{
				return new Vector3(l.x / (orthographicSize * aspect) * 0.5f + 0.5f, l.y / orthographicSize * 0.5f + 0.5f, l.z);
			}
			float z = l.z == 0f ? 1E-06f : l.z;
			return new Vector3(l.x / (z * TanHalf * aspect) * 0.5f + 0.5f, l.y / (z * TanHalf) * 0.5f + 0.5f, l.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			float sx = position.x * 2f - 1f, sy = position.y * 2f - 1f;
			if (orthographic)
			{
				Vector3 o = FromCamera(new Vector3(sx * orthographicSize * aspect, sy * orthographicSize, nearClipPlane));
				return new Ray(o, transform.forward);
			}
			Vector3 dir = new Vector3(sx * TanHalf * aspect, sy * TanHalf, 1f);
			return new Ray(FromCamera(dir * nearClipPlane), transform.rotation * dir);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}
}
