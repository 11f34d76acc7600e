// Engine stand-in: the orthographic camera, box colliders, raycasts and trigger contacts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 12.5f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public Color backgroundColor;

		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.Live())
					if (g.tag == "MainCamera") { Camera c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
				return null;
			}
		}
		float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }
		/// <summary>
		/// The orthographic flag and the camera's rotation are ignored: every camera maps screen to
		/// world as an unrotated orthographic one, unlike Unity's perspective cameras.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (s.x - Screen.width / 2f) * UnitsPerPixel, p.y + (s.y - Screen.height / 2f) * UnitsPerPixel, p.z + s.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			return new Vector3((w.x - p.x) / UnitsPerPixel + Screen.width / 2f, (w.y - p.y) / UnitsPerPixel + Screen.height / 2f, w.z - p.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), Vector3.forward);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override void OnAttached()
		{
			// Like the engine, a new box collider takes the size of the sprite it is added to.
			Renderer r = go.renderer;
			if (r != null && r.size.x > 0) size = new Vector3(r.size.x, r.size.y, 0.2f);
		}
		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(s, center);
			Vector3 h = new Vector3(System.Math.Abs(s.x * size.x), System.Math.Abs(s.y * size.y), System.Math.Abs(s.z * size.z)) / 2;
			min = c - h; max = c + h;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Colliders()
		{
			return Engine.Live().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
		}

		/// <summary>
		/// The direction argument is ignored here, unlike Unity, which casts along it.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
		{
			// Rays from the orthographic camera run along +z: the nearest box under the point is hit.
			hit = new RaycastHit();
			float best = float.MaxValue;
			foreach (Collider c in Colliders())
			{
				Vector3 min, max;
				if (!c.Bounds(out min, out max)) continue;
				if (origin.x < min.x || origin.x > max.x || origin.y < min.y || origin.y > max.y || max.z < origin.z) continue;
				float d = System.Math.Max(0, min.z - origin.z);
				if (d < best) { best = d; hit.collider = c; hit.distance = d; hit.point = new Vector3(origin.x, origin.y, origin.z + d); }
			}
			return hit.collider != null;
		}

		/// <summary>
		/// Only enter and exit messages are sent; Unity also sends OnTriggerStay each physics step
		/// while a pair keeps touching.
		/// </summary>
		internal static void StepTriggers()
		{
			List<Collider> all = Colliders().ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || (a.rigidbody == null && b.rigidbody == null) || a.go == b.go) continue;
					Vector3 amin, amax, bmin, bmax;
					if (!a.Bounds(out amin, out amax) || !b.Bounds(out bmin, out bmax)) continue;
					if (amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z)
						now.Add((a, b));
				}
			foreach (var p in now.Where(p => !touching.Contains(p)).ToList()) Contact(p, "OnTriggerEnter");
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList()) Contact(p, "OnTriggerExit");
			touching = now;
		}
		static void Contact((Collider, Collider) p, string message)
		{
			if (p.Item1.go != null && !p.Item1.go.destroyed) p.Item1.go.SendMessage(message, p.Item2, SendMessageOptions.DontRequireReceiver);
			if (p.Item2.go != null && !p.Item2.go.destroyed) p.Item2.go.SendMessage(message, p.Item1, SendMessageOptions.DontRequireReceiver);
		}
	}
}
