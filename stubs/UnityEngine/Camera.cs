// Stand-in for the engine's camera: keeps its settings and maps screen and world points for an orthographic view; draws nothing.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool useOcclusionCulling { get; set; } = true;
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect { get => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		public int pixelWidth => targetTexture != null ? targetTexture.width : (int)pixelRect.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : (int)pixelRect.height;
		/// <summary>
		/// The setter ignores its value, unlike Unity, where setting aspect overrides the
		/// width-to-height ratio until ResetAspect; ResetAspect does nothing here either.
		/// </summary>
		public float aspect { get => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set { } }
		public static Camera current => main;
		public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
		public static int allCamerasCount => allCameras.Length;

		// MainCamera の札のもの、無ければ最初の有効なカメラ。シーンにカメラが一つも無ければシーンの "Main Camera" を作る
		public static Camera main
		{
			get
			{
				var cams = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
				// Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this
				// falls back to the first enabled camera and, when there is none, builds an
				// orthographic one.
				var m = cams.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
				if (m != null) return m;
				var go = new GameObject("Main Camera") { tag = "MainCamera" };
				m = go.AddComponent<Camera>();
				m.depth = -1; m.orthographic = true; m.orthographicSize = 1f;
				return m;
			}
		}

		Vector2 HalfSize => new Vector2(orthographicSize * aspect, orthographicSize);
		/// <summary>
		/// Maps the point as for an orthographic, unrotated camera, whatever orthographic is set
		/// to, while Unity projects a perspective camera through its fieldOfView.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position; Vector2 hs = HalfSize; Rect pr = pixelRect;
			float nx = pr.width > 0 ? (p.x - pr.x) / pr.width : 0.5f, ny = pr.height > 0 ? (p.y - pr.y) / pr.height : 0.5f;
			return new Vector3(c.x + (nx * 2 - 1) * hs.x, c.y + (ny * 2 - 1) * hs.y, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position; Vector2 hs = HalfSize; Rect pr = pixelRect;
			float nx = hs.x != 0 ? ((w.x - c.x) / hs.x + 1) / 2 : 0.5f, ny = hs.y != 0 ? ((w.y - c.y) / hs.y + 1) / 2 : 0.5f;
			return new Vector3(pr.x + nx * pr.width, pr.y + ny * pr.height, w.z - c.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect pr = pixelRect; return new Vector3(pr.width > 0 ? (p.x - pr.x) / pr.width : 0, pr.height > 0 ? (p.y - pr.y) / pr.height : 0, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect pr = pixelRect; return new Vector3(pr.x + p.x * pr.width, pr.y + p.y * pr.height, p.z); }
		public Vector3 WorldToViewportPoint(Vector3 w) => ScreenToViewportPoint(WorldToScreenPoint(w));
		public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
		public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(ViewportToScreenPoint(p));
		public void Render() { }
		public void ResetAspect() { }
		public void CopyFrom(Camera other)
		{
			depth = other.depth; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; cullingMask = other.cullingMask;
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; rect = other.rect; targetTexture = other.targetTexture;
		}
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}
}
