// Stands in for Unity's Transform: a 2D hierarchy of position, z rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal static int clock;	// counts changes to any transform
		internal int changed;		// clock at its last change (local values or parent)
		internal Transform up;		// parent
		Vector3 pos, scale = Vector3.one;
		float angle;				// local z rotation in degrees
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return pos; } set { pos = value; changed = ++clock; } }
		public Vector3 localScale { get { return scale; } set { scale = value; changed = ++clock; } }
		public Quaternion localRotation { get { return Quaternion.Euler(0f, 0f, angle); } set { Turned(value.eulerAngles.z); } }

		// World z rotation in degrees.
		internal float worldAngle { get { return (object)up == null ? angle : up.worldAngle + angle; } }

		public Vector3 position
		{
			get { return (object)up == null ? localPosition : up.TransformPoint(localPosition); }
			set { localPosition = (object)up == null ? value : up.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return Quaternion.Euler(0f, 0f, worldAngle); }
			set { Turned(value.eulerAngles.z - ((object)up == null ? 0f : up.worldAngle)); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { Vector3 s = localScale; return (object)up == null ? s : Vector3.Scale(up.lossyScale, s); }
		}

		public Transform parent { get { return up; } set { SetParent(value, true); } }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == up) return;
			Vector3 pos = position, scale = lossyScale;
			float a = worldAngle;
			if ((object)up != null) up.children.Remove(this);
			up = p;
			changed = ++clock;
			if ((object)p != null) p.children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			Turned(a - ((object)p == null ? 0f : p.worldAngle));
			Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		// A direct child by name.
		public Transform Find(string name)
		{
			// A path such as "a/b" matches nothing here, unlike Unity, which follows it down the
			// hierarchy.
			foreach (Transform c in children) if (c.gameObject.name == name) return c;
			return null;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = Turn(angle, Vector3.Scale(localScale, p)) + localPosition;
			return (object)up == null ? v : up.TransformPoint(v);
		}

		public Vector3 TransformVector(Vector3 p)
		{
			Vector3 v = Turn(angle, Vector3.Scale(localScale, p));
			return (object)up == null ? v : up.TransformVector(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Turn(-angle, ((object)up == null ? p : up.InverseTransformPoint(p)) - localPosition);
			Vector3 s = localScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		void Turned(float degrees) { angle = degrees; changed = ++clock; }

		// Whether it or a parent changed after the given clock value.
		internal bool ChangedSince(int stamp)
		{
			for (Transform t = this; (object)t != null; t = t.up) if (t.changed > stamp) return true;
			return false;
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		internal static Vector3 Turn(float degrees, Vector3 v)
		{
			if (degrees == 0f) return v;
			double r = degrees * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
			return new Vector3((float)(c * v.x - s * v.y), (float)(s * v.x + c * v.y), v.z);
		}
	}
}
