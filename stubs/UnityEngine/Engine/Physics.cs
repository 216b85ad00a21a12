// Stand-in for UnityEngine's physics queries: 2D colliders (box, circle, polygon) answer overlap and ray queries from their shapes in world space; 3D box colliders answer Physics.Raycast. No bodies are simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial struct LayerMask
	{
		static readonly string[] sNames = new string[32];
		static LayerMask()
		{
			sNames[0] = "Default"; sNames[1] = "TransparentFX"; sNames[2] = "Ignore Raycast"; sNames[4] = "Water"; sNames[5] = "UI";
		}

		int mMask;
		public int value { get { return mMask; } set { mMask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.mMask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.mMask = intVal; return m; }


		public static int NameToLayer(string layerName)
		{
			// Only the built-in layer names set in the static constructor are known here, so a
			// project layer name that Unity would resolve gives -1.
			lock (sNames) for (int i = 0; i < 32; i++) if (sNames[i] != null && sNames[i] == layerName) return i;
			return -1;
		}
	}

	public partial struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public partial struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// A plain collider here is a zero-size box at its transform's position, whereas Unity
		/// gives the world bounds of the collider's actual shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++) b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
				return b;
			}
		}
	}

	public partial class Rigidbody2D : Component
	{
		public bool isKinematic { get; set; }
	}

	public partial class Joint2D : Behaviour { }
	public partial class AnchoredJoint2D : Joint2D { }
	public sealed partial class DistanceJoint2D : AnchoredJoint2D { }
	public sealed partial class HingeJoint2D : AnchoredJoint2D { }
	public sealed partial class SliderJoint2D : AnchoredJoint2D { }
	public sealed partial class SpringJoint2D : AnchoredJoint2D { }

	// A 2D collider is a circle or a polygon in world space (x, y); the tests below work on either.
	public partial class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		internal virtual bool IsCircle { get { return false; } }
		internal virtual void GetCircle(out Vector2 center, out float radius) { center = Vector2.zero; radius = 0f; }
		internal virtual Vector2[] GetWorldPolygon() { return new Vector2[0]; }

		internal Vector2 WorldPoint(Vector2 local) { return transform.TransformPoint(new Vector3(local.x + offset.x, local.y + offset.y, 0f)); }

		public Bounds bounds
		{
			get
			{
				float z = transform.position.z;
				if (IsCircle)
				{
					Vector2 c; float r;
					GetCircle(out c, out r);
					return new Bounds(new Vector3(c.x, c.y, z), new Vector3(2f * r, 2f * r, 0f));
				}
				Vector2[] poly = GetWorldPolygon();
				if (poly.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Bounds b = new Bounds(new Vector3(poly[0].x, poly[0].y, z), Vector3.zero);
				foreach (Vector2 p in poly) b.Encapsulate(new Vector3(p.x, p.y, z));
				return b;
			}
		}

		public bool OverlapPoint(Vector2 point)
		{
			if (IsCircle) { Vector2 c; float r; GetCircle(out c, out r); return (point - c).sqrMagnitude <= r * r; }
			return Shapes.Inside(GetWorldPolygon(), point);
		}

		internal bool OverlapCircle(Vector2 point, float radius)
		{
			if (IsCircle) { Vector2 c; float r; GetCircle(out c, out r); return (point - c).magnitude <= r + radius; }
			Vector2[] poly = GetWorldPolygon();
			if (Shapes.Inside(poly, point)) return true;
			for (int i = 0; i < poly.Length; i++) if (Shapes.SegmentDistance(point, poly[i], poly[(i + 1) % poly.Length]) <= radius) return true;
			return false;
		}

		internal bool OverlapArea(Vector2 min, Vector2 max)
		{
			if (IsCircle)
			{
				Vector2 c; float r;
				GetCircle(out c, out r);
				Vector2 nearest = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
				return (nearest - c).sqrMagnitude <= r * r;
			}
			Vector2[] poly = GetWorldPolygon();
			Vector2[] box = { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) };
			foreach (Vector2 p in poly) if (p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y) return true;
			foreach (Vector2 p in box) if (Shapes.Inside(poly, p)) return true;
			for (int i = 0; i < poly.Length; i++)
				for (int j = 0; j < 4; j++)
					if (Shapes.SegmentsCross(poly[i], poly[(i + 1) % poly.Length], box[j], box[(j + 1) % 4])) return true;
			return false;
		}
	}

	public partial class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2[] GetWorldPolygon()
		{
			Vector2 h = size * 0.5f;
			return new[] { WorldPoint(new Vector2(-h.x, -h.y)), WorldPoint(new Vector2(h.x, -h.y)), WorldPoint(new Vector2(h.x, h.y)), WorldPoint(new Vector2(-h.x, h.y)) };
		}
	}

	public partial class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override bool IsCircle { get { return true; } }
		internal override void GetCircle(out Vector2 center, out float r)
		{
			center = WorldPoint(Vector2.zero);
			Vector3 s = transform.lossyScale;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
		}
	}

	// Without a sprite to trace, a new polygon collider is a unit square, as a box collider is.
	public partial class PolygonCollider2D : Collider2D
	{
		Vector2[] mPoints = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		public Vector2[] points { get { return (Vector2[])mPoints.Clone(); } set { mPoints = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		internal override Vector2[] GetWorldPolygon()
		{
			Vector2[] r = new Vector2[mPoints.Length];
			for (int i = 0; i < r.Length; i++) r[i] = WorldPoint(mPoints[i]);
			return r;
		}
	}

	internal static class Shapes
	{
		internal static bool Inside(Vector2[] poly, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
			{
				if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x) inside = !inside;
			}
			return inside;
		}

		internal static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float l2 = ab.sqrMagnitude;
			float t = l2 > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / l2) : 0f;
			return (p - (a + ab * t)).magnitude;
		}

		static float Cross(Vector2 a, Vector2 b, Vector2 c) { return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x); }
		internal static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
			return ((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f));
		}

		internal static bool InMask(Component c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }
	}

	public sealed partial class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		static List<Collider2D> Candidates(int layerMask)
		{
			List<Collider2D> r = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) if (c.isActiveAndEnabled && Shapes.InMask(c, layerMask)) r.Add(c);
			return r;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			return Candidates(layerMask).FindAll(c => c.OverlapCircle(point, radius)).ToArray();
		}

		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results) { return OverlapAreaNonAlloc(pointA, pointB, results, DefaultRaycastLayers); }
		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask)
		{
			Vector2 min = Vector2.Min(pointA, pointB), max = Vector2.Max(pointA, pointB);
			int n = 0;
			foreach (Collider2D c in Candidates(layerMask))
			{
				if (n >= results.Length) break;
				if (c.OverlapArea(min, max)) results[n++] = c;
			}
			return n;
		}

		// A ray meets a 2D collider where it crosses the collider's z plane inside its shape.
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray) { return GetRayIntersectionAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance) { return GetRayIntersectionAll(ray, distance, DefaultRaycastLayers); }
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector3 o = ray.origin, d = ray.direction;
			if (d.z == 0f) return hits.ToArray();
			foreach (Collider2D c in Candidates(layerMask))
			{
				float t = (c.transform.position.z - o.z) / d.z;
				if (t < 0f || t > distance) continue;
				Vector3 p = o + d * t;
				if (!c.OverlapPoint(p)) continue;
				RaycastHit2D h = new RaycastHit2D();
				h.collider = c; h.point = p; h.distance = t;
				hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}

	public sealed partial class Physics
	{
		public const int DefaultRaycastLayers = -5;


		// The nearest enabled collider whose bounds the ray enters within the distance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy || !Shapes.InMask(c, layerMask)) continue;
				float t;
				if (!Enter(c.bounds, ray, out t) || t > maxDistance || t >= best) continue;
				best = t;
				// Only the axis-aligned bounds box is tested and hitInfo.normal stays zero,
				// whereas Unity hits the collider's own shape and reports the surface normal.
				hitInfo.collider = c; hitInfo.distance = t; hitInfo.point = ray.origin + ray.direction * t;
			}
			return hitInfo.collider != null;
		}

		static bool Enter(Bounds b, Ray ray, out float t)
		{
			// Starting tMin at 0 makes a ray that begins inside a box hit it at distance 0,
			// whereas Unity's Physics.Raycast does not report colliders that contain the ray's
			// origin.
			float tMin = 0f, tMax = float.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) { t = 0f; return false; } continue; }
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax) { t = 0f; return false; }
			}
			t = tMin;
			return true;
		}
	}
}
