// Stand-in for Unity's Camera: a real perspective (or orthographic) projection over the host's screen size.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60.0f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000.0f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5.0f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return pixelWidth / pixelHeight; } }

		public static Camera main
		{
			get
			{
				return Host.SceneObjects().Where(go => go.activeInHierarchy && go.CompareTag("MainCamera"))
					.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				return Host.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Camera>())
					.Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
			}
		}

		float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		/// <summary>The screen point as -1..1 across the camera's pixel rect.</summary>
		Vector2 Ndc(Vector3 _screen)
		{
			Rect r = pixelRect;
			return new Vector2((_screen.x - r.x) / r.width * 2.0f - 1.0f, (_screen.y - r.y) / r.height * 2.0f - 1.0f);
		}

		/// <summary>The camera-space point at depth _z under the -1..1 point.</summary>
		Vector3 CameraSpace(Vector2 _ndc, float _z)
		{
			if (orthographic) return new Vector3(_ndc.x * orthographicSize * aspect, _ndc.y * orthographicSize, _z);
			return new Vector3(_ndc.x * TanHalf * aspect * _z, _ndc.y * TanHalf * _z, _z);
		}

		public Ray ScreenPointToRay(Vector3 _position)
		{
			Vector2 ndc = Ndc(_position);
			Vector3 near = transform.TransformPoint(CameraSpace(ndc, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : transform.rotation * CameraSpace(ndc, 1.0f);
			return new Ray(near, dir);
		}

		public Vector3 ScreenToWorldPoint(Vector3 _position)
		{
			return transform.position + transform.rotation * CameraSpace(Ndc(_position), _position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 _position)
		{
			Rect r = pixelRect;
			return ScreenToWorldPoint(new Vector3(r.x + _position.x * r.width, r.y + _position.y * r.height, _position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 _position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (_position - transform.position);
			float x, y;
			if (orthographic) { x = local.x / (orthographicSize * aspect); y = local.y / orthographicSize; }
			else
			{
				float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
				x = local.x / (z * TanHalf * aspect); y = local.y / (z * TanHalf);
			}
			Rect r = pixelRect;
			return new Vector3(r.x + (x + 1.0f) * 0.5f * r.width, r.y + (y + 1.0f) * 0.5f * r.height, local.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 _position)
		{
			Vector3 s = WorldToScreenPoint(_position);
			Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}
	}
}
