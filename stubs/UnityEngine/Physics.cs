// Stand-in for the Unity 4 physics (UnityEngine): rigidbodies over a ground plane at y = 0, sphere and box contacts, Linecast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true, isKinematic;
		public float drag;
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		internal static void Step(float dt)
		{
			List<Collider> colliders = EngineHost.ActiveObjects().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
			// Bodies only integrate velocity and stop at the ground here; unlike Unity, two
			// rigidbodies that overlap are reported but never pushed apart.
			foreach (Rigidbody rb in EngineHost.ActiveObjects().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
			{
				if (rb.isKinematic || rb.destroyed) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
				Vector3 p = rb.transform.position + rb.velocity * dt;
				float bottom = rb.GetComponentInChildren<SphereCollider>()?.WorldRadius ?? 0f;
				if (p.y < bottom)
				{
					p.y = bottom;
					rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y < -1f ? -rb.velocity.y * 0.5f : 0f, rb.velocity.z);
				}
				rb.transform.position = p;
			}

			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (a.attachedRigidbody == null && b.attachedRigidbody == null || a.attachedRigidbody == b.attachedRigidbody && a.attachedRigidbody != null) continue;
					if (!Overlap(a, b)) continue;
					now.Add((a, b));
					if (contacts.Contains((a, b))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					// Only Enter messages are sent, once for each new pair; Unity also sends Stay
					// and Exit messages, which never arrive in this stub.
					Report(a, b, trigger);
					Report(b, a, trigger);
				}
			contacts = now;
		}

		static void Report(Collider self, Collider other, bool trigger)
		{
			if (self.destroyed || other.destroyed) return;
			GameObject target = self.attachedRigidbody?.gameObject ?? self.gameObject;
			foreach (Component c in target.components.ToList())
				if (trigger) EngineHost.Send(c, "OnTriggerEnter", other);
				else EngineHost.Send(c, "OnCollisionEnter", new Collision { collider = other });
		}

		static bool Overlap(Collider a, Collider b)
		{
			if (a is SphereCollider sa && b is SphereCollider sb)
			{
				float r = sa.WorldRadius + sb.WorldRadius;
				return (sa.transform.TransformPoint(sa.center) - sb.transform.TransformPoint(sb.center)).sqrMagnitude <= r * r;
			}
			if (a is BoxCollider && b is SphereCollider) { Collider t = a; a = b; b = t; }
			if (a is SphereCollider s && b is BoxCollider box)
			{
				Vector3 c = s.transform.TransformPoint(s.center);
				Vector3 local = box.transform.InverseTransformPoint(c) - box.center, h = box.size / 2;
				Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
				return (box.transform.TransformPoint(box.center + clamped) - c).sqrMagnitude <= s.WorldRadius * s.WorldRadius;
			}
			if (a is BoxCollider ba && b is BoxCollider bb)
			{
				// Boxes are compared by the world-axis bounds of their corners, so rotated boxes
				// can register contact earlier than in Unity, which tests the oriented boxes.
				Bounds(ba, out Vector3 amin, out Vector3 amax);
				Bounds(bb, out Vector3 bmin, out Vector3 bmax);
				return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
			}
			return false;
		}

		static void Bounds(BoxCollider box, out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = box.center + Vector3.Scale(box.size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = box.transform.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
		}

		/// <summary>The nearest box collider on the mask's layers that the segment crosses.</summary>
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			// Only box colliders are tested, unlike Unity's Linecast, which also hits spheres and
			// other collider shapes.
			foreach (BoxCollider box in EngineHost.ActiveObjects().Where(g => (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<BoxCollider>()))
			{
				if (!box.enabled) continue;
				Vector3 p = box.transform.InverseTransformPoint(start) - box.center, q = box.transform.InverseTransformPoint(end) - box.center;
				Vector3 h = box.size / 2, d = q - p;
				float t0 = 0, t1 = 1;
				bool hit = Slab(p.x, d.x, h.x, ref t0, ref t1) && Slab(p.y, d.y, h.y, ref t0, ref t1) && Slab(p.z, d.z, h.z, ref t0, ref t1);
				if (hit && t0 < best)
				{
					best = t0;
					hitInfo = new RaycastHit { point = start + (end - start) * t0, collider = box };
				}
			}
			return best <= 1;
		}

		static bool Slab(float p, float d, float h, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-8f) return p >= -h && p <= h;
			float a = (-h - p) / d, b = (h - p) / d;
			if (a > b) { float t = a; a = b; b = t; }
			t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
			return t0 <= t1;
		}
	}
}
