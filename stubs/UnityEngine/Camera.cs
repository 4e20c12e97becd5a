// Stand-in for UnityEngine.Camera (engine replacement, no rendering: only the screen <-> world mapping, orthographic like the game's cameras).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic;   // set by the host; the mapping is orthographic either way
		public float orthographicSize = 5f;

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

		void Axes(out Vector3 r, out Vector3 u, out Vector3 f) { Quaternion q = transform.rotation; r = q * Vector3.right; u = q * Vector3.up; f = q * Vector3.forward; }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform; Vector3 R, U, F; Axes(out R, out U, out F);
			float hh = Screen.height * 0.5f, k = orthographicSize;
			Vector3 offset = R * ((position.x - Screen.width * 0.5f) / hh * k) + U * ((position.y - hh) / hh * k);
			return new Ray(t.position + offset, F);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform; Vector3 R, U, F; Axes(out R, out U, out F);
			Vector3 d = position - t.position;
			float z = Vector3.Dot(d, F), hh = Screen.height * 0.5f, k = orthographicSize;
			return new Vector3(Screen.width * 0.5f + Vector3.Dot(d, R) / k * hh, hh + Vector3.Dot(d, U) / k * hh, z);
		}
	}
}
