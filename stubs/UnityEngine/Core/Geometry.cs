// Stand-in for UnityEngine.Rect, Bounds and Ray.
using System;

namespace UnityEngine
{
	public partial struct Rect : IEquatable<Rect>
	{
		float mX, mY, mW, mH;
		public Rect(float x, float y, float width, float height) { mX = x; mY = y; mW = width; mH = height; }
		public Rect(Vector2 position, Vector2 size) { mX = position.x; mY = position.y; mW = size.x; mH = size.y; }
		public Rect(Rect source) { this = source; }
		public static Rect zero { get { return new Rect(0, 0, 0, 0); } }
		public void Set(float x, float y, float width, float height) { mX = x; mY = y; mW = width; mH = height; }
		public float x { get { return mX; } set { mX = value; } }
		public float y { get { return mY; } set { mY = value; } }
		public float width { get { return mW; } set { mW = value; } }
		public float height { get { return mH; } set { mH = value; } }
		public Vector2 position { get { return new Vector2(mX, mY); } set { mX = value.x; mY = value.y; } }
		public Vector2 size { get { return new Vector2(mW, mH); } set { mW = value.x; mH = value.y; } }
		public Vector2 center { get { return new Vector2(mX + mW / 2f, mY + mH / 2f); } set { mX = value.x - mW / 2f; mY = value.y - mH / 2f; } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }
		public float xMin { get { return mX; } set { float xm = xMax; mX = value; mW = xm - mX; } }
		public float yMin { get { return mY; } set { float ym = yMax; mY = value; mH = ym - mY; } }
		public float xMax { get { return mW + mX; } set { mW = value - mX; } }
		public float yMax { get { return mH + mY; } set { mH = value - mY; } }
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains((Vector2)p); }
		/// <summary>
		/// Unity's == compares the four floats with ==, but here it goes through Equals, so the two
		/// differ only where a field is NaN: such a rect equals a copy of itself here but not in
		/// Unity.
		/// </summary>
		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }
		public bool Equals(Rect o) { return mX.Equals(o.mX) && mY.Equals(o.mY) && mW.Equals(o.mW) && mH.Equals(o.mH); }
		public override bool Equals(object o) { return o is Rect && Equals((Rect)o); }
		public override int GetHashCode() { return mX.GetHashCode() ^ (mW.GetHashCode() << 2) ^ (mY.GetHashCode() >> 2) ^ (mH.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mW, mH); }
	}

	public partial struct Bounds : IEquatable<Bounds>
	{
		Vector3 mCenter, mExtents;
		public Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }
		public Vector3 center { get { return mCenter; } set { mCenter = value; } }
		public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
		public Vector3 extents { get { return mExtents; } set { mExtents = value; } }
		public Vector3 min { get { return mCenter - mExtents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return mCenter + mExtents; } set { SetMinMax(min, value); } }
		public void SetMinMax(Vector3 mn, Vector3 mx) { mExtents = (mx - mn) * 0.5f; mCenter = mn + mExtents; }
		public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
		public bool Intersects(Bounds o) { Vector3 a = min, b = max, c = o.min, d = o.max; return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z; }
		public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
		public bool Equals(Bounds o) { return mCenter.Equals(o.mCenter) && mExtents.Equals(o.mExtents); }
		public override bool Equals(object o) { return o is Bounds && Equals((Bounds)o); }
		public override int GetHashCode() { return mCenter.GetHashCode() ^ (mExtents.GetHashCode() << 2); }
		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", mCenter, mExtents); }
	}

	public partial struct Ray
	{
		Vector3 mOrigin, mDirection;
		public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }
		public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
		public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
		public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", mOrigin, mDirection); }
	}
}
