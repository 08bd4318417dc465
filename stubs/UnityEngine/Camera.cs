// Stand-in for the game engine's API: only what this project calls, headless. A real perspective
// projection from the camera's transform; screen pixels start bottom-left.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float depth;
		public int cullingMask = -1;
		float fixedAspect = -1f;

		public float aspect
		{
			get { return fixedAspect > 0f ? fixedAspect : (float)Screen.width / Screen.height; }
			set { fixedAspect = value; }
		}

		public void ResetAspect() { fixedAspect = -1f; }

		/// <summary>
		/// This is always the full screen here, as the stub has no viewport rect; Unity gives the
		/// width and height of the camera's own pixel rect.
		/// </summary>
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])Player.FindAll(typeof(Camera)))
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public static Camera[] allCameras { get { return (Camera[])Player.FindAll(typeof(Camera)); } }

		float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		// Camera-space point for a viewport point: x, y in 0..1 and z the depth.
		Vector3 ViewportToLocal(Vector3 v)
		{
			float t = TanHalf;
			return new Vector3((v.x * 2f - 1f) * t * aspect * v.z, (v.y * 2f - 1f) * t * v.z, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float t = TanHalf, z = local.z == 0f ? 1e-6f : local.z;
			return new Vector3((local.x / (z * t * aspect) + 1f) * 0.5f, (local.y / (z * t) + 1f) * 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) { return transform.position + transform.rotation * ViewportToLocal(position); }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			// The ray starts at the camera's position in this stub; Unity starts it on the near
			// clip plane.
			return new Ray(transform.position, transform.rotation * ViewportToLocal(new Vector3(position.x, position.y, 1f)));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 1f));
		}
	}
}
