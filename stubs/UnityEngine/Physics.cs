// Stand-in for the game engine's API: only what this project calls, headless. Colliders answer
// ray tests; there is no simulation.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float t;
			if (!enabled || !Player.IsLive(gameObject) || !Intersect(ray, out t) || t > distance) return false;
			hitInfo.point = ray.GetPoint(t);
			hitInfo.distance = t;
			hitInfo.collider = this;
			return true;
		}

		internal virtual bool Intersect(Ray ray, out float t) { t = 0f; return false; }
	}

	// A box in the object's own space (scale and rotation included).
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Intersect(Ray ray, out float t)
		{
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin) - center;
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				float half = Mathf.Abs(size[i]) * 0.5f;
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -half || o[i] > half) return false;
					continue;
				}
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far || far < 0f) return false;
			// A ray starting inside the box hits at 0 here; Unity ignores colliders containing the
			// origin.
			t = near >= 0f ? near : 0f;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}
}
