// Stand-in for UnityEngine's physics: box colliders, rigidbodies that move by their velocity, rays and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>
		/// A plain Collider is a zero-size box at its object's position here; Unity gives the world
		/// bounds of the real collider shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!enabled || !gameObject.activeInHierarchy || !Physics.Hit(bounds, ray, maxDistance, out d))
				return false;
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.origin + ray.direction * d };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// The world box: position + scale x center, |scale| x size.
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, z = Vector3.Scale(s, size);
				// Rotation is ignored here, unlike Unity, whose bounds enclose the rotated box.
				return new Bounds(transform.position + Vector3.Scale(s, center), new Vector3(Math.Abs(z.x), Math.Abs(z.y), Math.Abs(z.z)));
			}
		}
	}

	public class BoxCollider2D : Behaviour
	{
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "Collectible", "Powerup", "Vehicle", "Obstacle", "Lane", "Blocker" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public static class Physics
	{
		// The nearest enabled collider on an active object that the ray meets within the distance, on the layers of the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity, d;
			foreach (var c in Engine.Colliders())
				if ((layerMask & 1 << c.gameObject.layer) != 0 && Hit(c.bounds, ray, maxDistance, out d) && d < best)
				{
					best = d;
					hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
				}
			return hitInfo.collider != null;
		}

		// Ray against a box, by slabs; a ray starting inside hits at once.
		internal static bool Hit(Bounds b, Ray r, float max, out float dist)
		{
			float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
			Vector3 bmin = b.min, bmax = b.max;
			float[] lo = { bmin.x, bmin.y, bmin.z }, hi = { bmax.x, bmax.y, bmax.z };
			float t0 = 0, t1 = max;
			dist = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float a = (lo[i] - o[i]) / d[i], e = (hi[i] - o[i]) / d[i];
				t0 = Math.Max(t0, Math.Min(a, e));
				t1 = Math.Min(t1, Math.Max(a, e));
				if (t0 > t1)
					return false;
			}
			// Starting inside gives distance 0 here, while Unity's Physics.Raycast misses a
			// collider that contains the ray's origin.
			dist = t0;
			return true;
		}
	}
}
