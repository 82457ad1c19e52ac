// Stand-in for UnityEngine's Camera and Time: an orthographic view of one world unit per pixel of a 1024x768 screen centred on the camera.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (var c in Engine.Cameras())
					if (c.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + p.x - Screen.width / 2, c.y + p.y - Screen.height / 2, c.z + p.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward); }

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; } = 1 / 30f;
		public static float time { get; internal set; }
		public static float timeScale = 1;
	}
}
