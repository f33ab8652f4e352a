// Stand-in for UnityEngine.Color/Color32, Rect, RectOffset, Bounds, Ray, AnimationCurve/Keyframe: stored values and simple math.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float pR, float pG, float pB, float pA) { r = pR; g = pG; b = pB; a = pA; }
        public Color(float pR, float pG, float pB) { r = pR; g = pG; b = pB; a = 1f; }

        /// <summary>
        /// Only red, white, black and clear are defined; Unity's Color also has green, blue,
        /// yellow, cyan, magenta, gray and others.
        /// </summary>
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static Color Lerp(Color pA, Color pB, float pT)
        {
            pT = Mathf.Clamp01(pT);
            return new Color(pA.r + (pB.r - pA.r) * pT, pA.g + (pB.g - pA.g) * pT, pA.b + (pB.b - pA.b) * pT, pA.a + (pB.a - pA.a) * pT);
        }
        public static Color operator +(Color pA, Color pB) { return new Color(pA.r + pB.r, pA.g + pB.g, pA.b + pB.b, pA.a + pB.a); }
        public static Color operator -(Color pA, Color pB) { return new Color(pA.r - pB.r, pA.g - pB.g, pA.b - pB.b, pA.a - pB.a); }
        public static Color operator *(Color pA, Color pB) { return new Color(pA.r * pB.r, pA.g * pB.g, pA.b * pB.b, pA.a * pB.a); }
        public static Color operator *(Color pA, float pB) { return new Color(pA.r * pB, pA.g * pB, pA.b * pB, pA.a * pB); }
        public static Color operator *(float pB, Color pA) { return pA * pB; }
        public static Color operator /(Color pA, float pB) { return new Color(pA.r / pB, pA.g / pB, pA.b / pB, pA.a / pB); }
        public static bool operator ==(Color pA, Color pB)
        {
            float dr = pA.r - pB.r, dg = pA.g - pB.g, db = pA.b - pB.b, da = pA.a - pB.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }
        public static bool operator !=(Color pA, Color pB) { return !(pA == pB); }

        public bool Equals(Color pOther) { return r.Equals(pOther.r) && g.Equals(pOther.g) && b.Equals(pOther.b) && a.Equals(pOther.a); }
        public override bool Equals(object pOther) { return pOther is Color c && Equals(c); }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte pR, byte pG, byte pB, byte pA) { r = pR; g = pG; b = pB; a = pA; }
        static byte toByte(float pF) { return (byte)Math.Round(Mathf.Clamp01(pF) * 255f); }
        public static implicit operator Color32(Color pC) { return new Color32(toByte(pC.r), toByte(pC.g), toByte(pC.b), toByte(pC.a)); }
        public static implicit operator Color(Color32 pC) { return new Color(pC.r / 255f, pC.g / 255f, pC.b / 255f, pC.a / 255f); }
        public bool Equals(Color32 pOther) { return r == pOther.r && g == pOther.g && b == pOther.b && a == pOther.a; }
        public override bool Equals(object pOther) { return pOther is Color32 c && Equals(c); }
        public override int GetHashCode() { return (r << 24) | (g << 16) | (b << 8) | a; }
        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        float m_XMin;
        float m_YMin;
        float m_Width;
        float m_Height;

        public Rect(float pX, float pY, float pWidth, float pHeight) { m_XMin = pX; m_YMin = pY; m_Width = pWidth; m_Height = pHeight; }
        public Rect(Vector2 pPosition, Vector2 pSize) : this(pPosition.x, pPosition.y, pSize.x, pSize.y) { }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
        public Vector2 center { get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); } }
        public float xMin { get { return m_XMin; } set { float old = xMax; m_XMin = value; m_Width = old - m_XMin; } }
        public float yMin { get { return m_YMin; } set { float old = yMax; m_YMin = value; m_Height = old - m_YMin; } }
        public float xMax { get { return m_XMin + m_Width; } set { m_Width = value - m_XMin; } }
        public float yMax { get { return m_YMin + m_Height; } set { m_Height = value - m_YMin; } }
        public bool Contains(Vector2 pPoint) { return pPoint.x >= xMin && pPoint.x < xMax && pPoint.y >= yMin && pPoint.y < yMax; }
        public bool Contains(Vector3 pPoint) { return Contains((Vector2)pPoint); }
        public bool Overlaps(Rect pOther) { return pOther.xMax > xMin && pOther.xMin < xMax && pOther.yMax > yMin && pOther.yMin < yMax; }
        public static bool operator ==(Rect pA, Rect pB) { return pA.Equals(pB); }
        public static bool operator !=(Rect pA, Rect pB) { return !pA.Equals(pB); }
        public bool Equals(Rect pOther) { return m_XMin == pOther.m_XMin && m_YMin == pOther.m_YMin && m_Width == pOther.m_Width && m_Height == pOther.m_Height; }
        public override bool Equals(object pOther) { return pOther is Rect r && Equals(r); }
        public override int GetHashCode() { return new Vector2(m_XMin, m_YMin).GetHashCode() ^ (size.GetHashCode() << 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    /// <summary>
    /// Only center, extents and size exist here; Unity's Bounds also has min, max, Contains,
    /// Encapsulate and Intersects.
    /// </summary>
    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 pCenter, Vector3 pSize) { center = pCenter; extents = pSize * 0.5f; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
    }

    public struct Ray
    {
        Vector3 mOrigin;
        Vector3 mDirection;

        public Ray(Vector3 pOrigin, Vector3 pDirection) { mOrigin = pOrigin; mDirection = pDirection.normalized; }
        public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
        public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float pTime, float pValue) { time = pTime; value = pValue; }
    }

    // Evaluate interpolates linearly between keys and clamps outside them (tangents are stored only).
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] pKeys)
        {
            m_Curve = new List<Keyframe>(pKeys);
            m_Curve.Sort((a, b) => a.time.CompareTo(b.time));
        }
        public AnimationCurve() { }

        public float Evaluate(float pTime)
        {
            if (m_Curve.Count == 0) return 0f;
            if (pTime <= m_Curve[0].time) return m_Curve[0].value;
            for (int i = 1; i < m_Curve.Count; i++)
            {
                Keyframe a = m_Curve[i - 1], b = m_Curve[i];
                if (pTime <= b.time) return b.time == a.time ? b.value : Mathf.Lerp(a.value, b.value, (pTime - a.time) / (b.time - a.time));
            }
            return m_Curve[m_Curve.Count - 1].value;
        }
    }
}
