// Stand-in for UnityEngine.Camera (engine replacement, no rendering: only the screen <-> world mapping).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		// The first enabled camera of an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// World units per screen pixel-from-centre, divided by the distance for perspective cameras.
		float HalfHeightScale { get { return orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * System.Math.PI / 180.0); } }

		void Axes(out Vector3 r, out Vector3 u, out Vector3 f) { Quaternion q = transform.rotation; r = q * Vector3.right; u = q * Vector3.up; f = q * Vector3.forward; }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform; Vector3 R, U, F; Axes(out R, out U, out F);
			float hh = Screen.height * 0.5f, k = HalfHeightScale;
			Vector3 offset = R * ((position.x - Screen.width * 0.5f) / hh * k) + U * ((position.y - hh) / hh * k);
			if (orthographic) return new Ray(t.position + offset, F);
			Vector3 dir = (F + offset).normalized;
			return new Ray(t.position + dir * (nearClipPlane / Vector3.Dot(dir, F)), dir);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform; Vector3 R, U, F; Axes(out R, out U, out F);
			Vector3 d = position - t.position;
			float z = Vector3.Dot(d, F), hh = Screen.height * 0.5f;
			float k = orthographic ? HalfHeightScale : HalfHeightScale * z;
			return new Vector3(Screen.width * 0.5f + Vector3.Dot(d, R) / k * hh, hh + Vector3.Dot(d, U) / k * hh, z);
		}

		// Inverse of WorldToScreenPoint: position.z is the distance along the camera's forward axis.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Transform t = transform; Vector3 R, U, F; Axes(out R, out U, out F);
			float hh = Screen.height * 0.5f, k = orthographic ? HalfHeightScale : HalfHeightScale * position.z;
			return t.position + F * position.z + R * ((position.x - Screen.width * 0.5f) / hh * k) + U * ((position.y - hh) / hh * k);
		}
	}
}
