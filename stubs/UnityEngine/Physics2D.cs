// Stands in for Unity's 2D physics: colliders, rigidbodies that move by velocity and stop at solid colliders,
// trigger enter/exit messages and raycasts, with grid broad phases (one for static colliders, one for the bodies').
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		Vector2 off;
		public bool isTrigger { get; set; }
		public Vector2 offset { get { return off; } set { off = value; shaped = -1; } }

		// The Rigidbody2D on its object or the nearest parent.
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.up)
					foreach (Component c in t.gameObject.components) if (c is Rigidbody2D rb) return rb;
				return null;
			}
		}

		// World shape, set by Refresh: centre c, and half axes u, v (boxes) or radius r (circles; r < 0 for boxes).
		internal Vector2 c, u, v;
		internal float r = -1f, minX, minY, maxX, maxY;
		internal Rigidbody2D rb;			// attachedRigidbody at the last physics step
		internal int id, stamp;
		internal int shaped = -1;			// Transform.clock when Gather last refreshed the shape; -1: changed since
		internal bool isStatic, inGrid;		// live without a rigidbody at the last step; in the grid

		internal bool live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
		internal virtual void Refresh() { }

		protected void Bounds(float ex, float ey) { minX = c.x - ex; maxX = c.x + ex; minY = c.y - ey; maxY = c.y + ey; }
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 sz = new Vector2(1f, 1f);
		public Vector2 size { get { return sz; } set { sz = value; shaped = -1; } }

		// The box turns and scales with its object (a mirrored scale mirrors it).
		internal override void Refresh()
		{
			c = transform.TransformPoint(offset);
			u = transform.TransformVector(new Vector3(size.x / 2f, 0f, 0f));
			v = transform.TransformVector(new Vector3(0f, size.y / 2f, 0f));
			Bounds(Math.Abs(u.x) + Math.Abs(v.x), Math.Abs(u.y) + Math.Abs(v.y));
		}
	}

	public class CircleCollider2D : Collider2D
	{
		float rad = 0.5f;
		public float radius { get { return rad; } set { rad = value; shaped = -1; } }

		internal override void Refresh()
		{
			c = transform.TransformPoint(offset);
			Vector3 s = transform.lossyScale;
			r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			Bounds(r, r);
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; }
		public float distance { get; }
		public Vector2 point { get; }

		internal RaycastHit2D(Collider2D collider, float distance, Vector2 point) { this.collider = collider; this.distance = distance; this.point = point; }
	}

	public static class Physics2D
	{
		const float Eps = 1e-4f;	// shapes must sink deeper than this to overlap: touching edges don't count
		const float Cell = 2f;		// grid cell size in world units
		const int BigCells = 64;	// colliders covering more cells than this are kept out of the grids and checked with all

		static int nextId, stamp;
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		static readonly Dictionary<int, List<Collider2D>> grid = new Dictionary<int, List<Collider2D>>();	// cells by Pack(x, y)
		static readonly Dictionary<int, List<Collider2D>> dynGrid = new Dictionary<int, List<Collider2D>>();	// the same for dyn
		static readonly List<Collider2D> statics = new List<Collider2D>(), big = new List<Collider2D>(), dynBig = new List<Collider2D>();
		static readonly List<Collider2D> loose = new List<Collider2D>();	// not in the grid: bodies', dead ones, new ones
		static readonly List<Collider2D> dyn = new List<Collider2D>(), dynSolid = new List<Collider2D>();	// live ones with a rigidbody
		static readonly List<Collider2D> own = new List<Collider2D>(), near = new List<Collider2D>(), rayNear = new List<Collider2D>();
		static readonly HashSet<(Collider2D, Collider2D)> before = new HashSet<(Collider2D, Collider2D)>();
		static HashSet<(Collider2D, Collider2D)> pairs = new HashSet<(Collider2D, Collider2D)>(), lastPairs = new HashSet<(Collider2D, Collider2D)>();
		static List<(Collider2D, Collider2D)> pairList = new List<(Collider2D, Collider2D)>(), lastPairList = new List<(Collider2D, Collider2D)>();

		static readonly bool[,] ignored = new bool[32, 32];	// the project's layer collision matrix

		internal static void Add(Collider2D c) { c.id = ++nextId; colliders.Add(c); loose.Add(c); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}

		// The matrix is the project's setting: it outlives scene switches and goes only with Engine.Reset.
		internal static void ClearMatrix() { Array.Clear(ignored); }

		static bool Ignores(Collider2D a, Collider2D b) { return ignored[a.gameObject.layer, b.gameObject.layer]; }

		internal static void Clear()
		{
			colliders.Clear(); bodies.Clear(); grid.Clear(); dynGrid.Clear(); statics.Clear(); big.Clear(); dynBig.Clear(); loose.Clear();
			dyn.Clear(); dynSolid.Clear(); pairs.Clear(); lastPairs.Clear(); pairList.Clear(); lastPairList.Clear();
			nextId = 0;
		}

		// Nearest hit among enabled colliders of active objects in layerMask (triggers too); a ray starting inside hits at 0.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = default(RaycastHit2D);
			if (direction.sqrMagnitude == 0f || distance < 0f) return best;
			Vector2 d = direction.normalized, end = origin + d * Math.Min(distance, 1e5f);
			rayNear.Clear();
			Query(Math.Min(origin.x, end.x), Math.Min(origin.y, end.y), Math.Max(origin.x, end.x), Math.Max(origin.y, end.y), rayNear);
			rayNear.AddRange(loose);
			float bestT = float.PositiveInfinity;
			foreach (Collider2D col in rayNear)
			{
				if (!col.live || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
				col.Refresh();
				float t = col.r >= 0f ? RayCircle(col, origin, d) : RayBox(col, origin, d);
				if (t >= 0f && t <= distance && t < bestT) { bestT = t; best = new RaycastHit2D(col, t, origin + d * t); }
			}
			return best;
		}

		// One fixed step, in Box2D's order: triggers at the positions the step starts from (so a shot that appears inside
		// an enemy hits it), then bodies move by velocity (an axis at a time, undone if it makes a new solid overlap).
		internal static void Simulate(float dt)
		{
			Gather();
			Triggers();
			foreach (Rigidbody2D body in bodies)
			{
				if (body.destroyed || !body.gameObject.activeInHierarchy) continue;
				Vector2 vel = body.velocity;
				own.Clear();
				foreach (Collider2D c in dynSolid) if ((object)c.rb == body) own.Add(c);
				MoveAxis(body, new Vector3(vel.x * dt, 0f, 0f));
				MoveAxis(body, new Vector3(0f, vel.y * dt, 0f));
			}
			foreach (Collider2D c in dyn) c.Refresh();
		}

		// Refreshes the shapes that changed and sorts the live colliders: static ones (no rigidbody) go in the grid, which
		// is rebuilt when one of them changed, came or went; the rest are 'loose'.
		static void Gather()
		{
			bool rebuild = false;
			dyn.Clear(); dynSolid.Clear(); loose.Clear();
			foreach (Collider2D c in colliders)
			{
				bool live = c.live;
				if (live)
				{
					c.rb = c.attachedRigidbody;
					if (c.shaped < 0 || c.transform.ChangedSince(c.shaped))
					{
						c.Refresh();
						c.shaped = Transform.clock;
						rebuild |= c.inGrid;
					}
				}
				c.isStatic = live && (object)c.rb == null;
				rebuild |= c.isStatic != c.inGrid;
				if (c.isStatic) continue;
				loose.Add(c);
				if (!live) continue;
				dyn.Add(c);
				if (!c.isTrigger) dynSolid.Add(c);
			}
			if (!rebuild) return;
			foreach (List<Collider2D> cell in grid.Values) cell.Clear();
			statics.Clear(); big.Clear();
			foreach (Collider2D c in colliders)
			{
				c.inGrid = c.isStatic;
				if (!c.inGrid) continue;
				if (Insert(grid, c)) statics.Add(c);
				else big.Add(c);
			}
		}

		// Puts c in the cells its bounds meet; false (and nowhere) if they are more than BigCells.
		static bool Insert(Dictionary<int, List<Collider2D>> g, Collider2D c)
		{
			int x0 = Key(c.minX), x1 = Key(c.maxX), y0 = Key(c.minY), y1 = Key(c.maxY);
			if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > BigCells) return false;
			for (int x = x0; x <= x1; x++)
				for (int y = y0; y <= y1; y++)
				{
					List<Collider2D> cell;
					if (!g.TryGetValue(Pack(x, y), out cell)) g[Pack(x, y)] = cell = new List<Collider2D>();
					cell.Add(c);
				}
			return true;
		}

		// Adds the colliders in g's cells that meet the box and are not stamped yet (then stamps them).
		static void Collect(Dictionary<int, List<Collider2D>> g, float minX, float minY, float maxX, float maxY, List<Collider2D> result)
		{
			int x0 = Key(minX), x1 = Key(maxX), y0 = Key(minY), y1 = Key(maxY);
			for (int x = x0; x <= x1; x++)
				for (int y = y0; y <= y1; y++)
				{
					List<Collider2D> cell;
					if (!g.TryGetValue(Pack(x, y), out cell)) continue;
					foreach (Collider2D c in cell) if (c.stamp != stamp) { c.stamp = stamp; result.Add(c); }
				}
		}

		// Cells 65536 apart share a key: that only adds candidates.
		static int Pack(int x, int y) { return (x << 16) | (y & 0xFFFF); }

		static int Key(float f) { return (int)Math.Floor(Math.Clamp(f, -1e8f, 1e8f) / Cell); }

		// Static colliders whose grid cells meet the box, each once (plus the big ones).
		static void Query(float minX, float minY, float maxX, float maxY, List<Collider2D> result)
		{
			stamp++;
			if ((long)(Key(maxX) - Key(minX) + 1) * (Key(maxY) - Key(minY) + 1) > grid.Count) result.AddRange(statics);
			else Collect(grid, minX, minY, maxX, maxY, result);
			result.AddRange(big);
		}

		static void MoveAxis(Rigidbody2D body, Vector3 delta)
		{
			if (delta.x == 0f && delta.y == 0f) return;
			Transform t = body.transform;
			if (own.Count == 0) { t.position = t.position + delta; return; }
			before.Clear();
			Solids(null);
			Vector3 old = t.localPosition;
			t.position = t.position + delta;
			foreach (Collider2D c in own) c.Refresh();
			if (!Solids(before)) return;
			t.localPosition = old;
			foreach (Collider2D c in own) c.Refresh();
		}

		// Pairs of the moving body's solid colliders with other solid colliders that overlap. Without a 'was' set they are
		// put in 'before'; with one, returns true at the first pair that is not in it.
		static bool Solids(HashSet<(Collider2D, Collider2D)> was)
		{
			foreach (Collider2D a in own)
			{
				near.Clear();
				Query(a.minX, a.minY, a.maxX, a.maxY, near);
				foreach (Collider2D b in dynSolid) if ((object)b.rb != a.rb) near.Add(b);
				foreach (Collider2D b in near)
				{
					if (b.isTrigger || Ignores(a, b) || !Overlap(a, b)) continue;
					if (was == null) before.Add((a, b));
					else if (!was.Contains((a, b))) return true;
				}
			}
			return false;
		}

		// Pairs of live colliders, one with a rigidbody and one a trigger, compared with the last step's. A pair of two
		// bodies' colliders is met from both sides; the ordered key keeps it once.
		static void Triggers()
		{
			pairs.Clear(); pairList.Clear();
			foreach (List<Collider2D> cell in dynGrid.Values) cell.Clear();
			dynBig.Clear();
			foreach (Collider2D c in dyn) if (!Insert(dynGrid, c)) dynBig.Add(c);
			foreach (Collider2D a in dyn)
			{
				near.Clear();
				Query(a.minX, a.minY, a.maxX, a.maxY, near);
				Collect(dynGrid, a.minX, a.minY, a.maxX, a.maxY, near);
				near.AddRange(dynBig);
				foreach (Collider2D b in near)
				{
					if ((object)b.rb == a.rb || !(a.isTrigger || b.isTrigger) || Ignores(a, b) || !Overlap(a, b)) continue;
					var p = a.id < b.id ? (a, b) : (b, a);
					if (pairs.Add(p)) pairList.Add(p);
				}
			}
			foreach (var p in lastPairList) if (!pairs.Contains(p)) Notify(p, Engine.Msg.OnTriggerExit2D);
			foreach (var p in pairList) if (!lastPairs.Contains(p)) Notify(p, Engine.Msg.OnTriggerEnter2D);
			var set = lastPairs; lastPairs = pairs; pairs = set;
			var list = lastPairList; lastPairList = pairList; pairList = list;
		}

		static void Notify((Collider2D, Collider2D) p, Engine.Msg msg)
		{
			Deliver(p.Item1, p.Item2, msg);
			Deliver(p.Item2, p.Item1, msg);
		}

		// To the scripts of the collider's object and, where different, of its rigidbody's object.
		static void Deliver(Collider2D self, Collider2D other, Engine.Msg msg)
		{
			Tell(self.gameObject, other, msg);
			if (self.rb != null && self.rb.gameObject != self.gameObject) Tell(self.rb.gameObject, other, msg);
		}

		static void Tell(GameObject g, Collider2D other, Engine.Msg msg)
		{
			if (g.destroyed || !g.activeInHierarchy) return;
			for (int i = 0; i < g.components.Count; i++) if (g.components[i] is MonoBehaviour m) Engine.Call(m, msg, other);
		}

		static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		static Vector2 Perp(Vector2 a) { return new Vector2(-a.y, a.x); }

		static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a.minX >= b.maxX - Eps || b.minX >= a.maxX - Eps || a.minY >= b.maxY - Eps || b.minY >= a.maxY - Eps) return false;
			if (a.r >= 0f && b.r >= 0f) return (a.c - b.c).magnitude < a.r + b.r - Eps;
			if (a.r >= 0f) return CircleBox(a, b);
			if (b.r >= 0f) return CircleBox(b, a);
			return !Apart(a, b, Perp(a.u)) && !Apart(a, b, Perp(a.v)) && !Apart(a, b, Perp(b.u)) && !Apart(a, b, Perp(b.v));
		}

		// Separating axis test of two boxes on one axis.
		static bool Apart(Collider2D a, Collider2D b, Vector2 axis)
		{
			float len = axis.magnitude;
			if (len == 0f) return false;
			axis = axis / len;
			float ra = Math.Abs(Dot(a.u, axis)) + Math.Abs(Dot(a.v, axis)), rb = Math.Abs(Dot(b.u, axis)) + Math.Abs(Dot(b.v, axis));
			return Math.Abs(Dot(a.c - b.c, axis)) >= ra + rb - Eps;
		}

		static bool CircleBox(Collider2D circle, Collider2D box)
		{
			Vector2 p = Closest(box.c, box.u, circle.c - box.c);
			return (circle.c - Closest(p, box.v, circle.c - box.c)).magnitude < circle.r - Eps;
		}

		// p moved along the box's half axis by d's projection on it, clamped to the box.
		static Vector2 Closest(Vector2 p, Vector2 axis, Vector2 d)
		{
			float len = axis.magnitude;
			if (len == 0f) return p;
			Vector2 n = axis / len;
			return p + n * Math.Clamp(Dot(d, n), -len, len);
		}

		static float RayCircle(Collider2D col, Vector2 o, Vector2 d)
		{
			Vector2 f = o - col.c;
			float b = Dot(f, d), cc = Dot(f, f) - col.r * col.r;
			if (cc <= 0f) return 0f;
			float disc = b * b - cc;
			if (disc < 0f) return -1f;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0f ? t : -1f;
		}

		// Slab test in the box's own frame, where it spans -1..1 on both axes.
		static float RayBox(Collider2D col, Vector2 o, Vector2 d)
		{
			float det = col.u.x * col.v.y - col.u.y * col.v.x;
			if (det == 0f) return -1f;
			Vector2 p = o - col.c;
			float tmin = 0f, tmax = float.PositiveInfinity;
			bool hit = Slab((p.x * col.v.y - p.y * col.v.x) / det, (d.x * col.v.y - d.y * col.v.x) / det, ref tmin, ref tmax)
				&& Slab((col.u.x * p.y - col.u.y * p.x) / det, (col.u.x * d.y - col.u.y * d.x) / det, ref tmin, ref tmax);
			return hit && tmin <= tmax ? tmin : -1f;
		}

		static bool Slab(float o, float d, ref float tmin, ref float tmax)
		{
			if (d == 0f) return Math.Abs(o) <= 1f;
			float t1 = (-1f - o) / d, t2 = (1f - o) / d;
			tmin = Math.Max(tmin, Math.Min(t1, t2));
			tmax = Math.Min(tmax, Math.Max(t1, t2));
			return true;
		}
	}
}
