// Stand-in for Unity's Vector2/Vector3: plain float math.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float pX, float pY) { x = pX; y = pY; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 right { get { return new Vector2(1f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public float sqrMagnitude { get { return x * x + y * y; } }

        public static float Distance(Vector2 pA, Vector2 pB) { return (pA - pB).magnitude; }
        public static float Dot(Vector2 pA, Vector2 pB) { return pA.x * pB.x + pA.y * pB.y; }
        public static float Angle(Vector2 pFrom, Vector2 pTo)
        {
            float d = (float)Math.Sqrt(pFrom.sqrMagnitude * pTo.sqrMagnitude);
            if (d < 1E-15f) return 0f;
            return (float)Math.Acos(Mathf.Clamp(Dot(pFrom, pTo) / d, -1f, 1f)) * Mathf.Rad2Deg;
        }
        public static Vector2 Scale(Vector2 pA, Vector2 pB) { return new Vector2(pA.x * pB.x, pA.y * pB.y); }

        public static Vector2 operator +(Vector2 pA, Vector2 pB) { return new Vector2(pA.x + pB.x, pA.y + pB.y); }
        public static Vector2 operator -(Vector2 pA, Vector2 pB) { return new Vector2(pA.x - pB.x, pA.y - pB.y); }
        public static Vector2 operator *(Vector2 pA, Vector2 pB) { return new Vector2(pA.x * pB.x, pA.y * pB.y); }
        public static Vector2 operator /(Vector2 pA, Vector2 pB) { return new Vector2(pA.x / pB.x, pA.y / pB.y); }
        public static Vector2 operator -(Vector2 pA) { return new Vector2(-pA.x, -pA.y); }
        public static Vector2 operator *(Vector2 pA, float pD) { return new Vector2(pA.x * pD, pA.y * pD); }
        public static Vector2 operator *(float pD, Vector2 pA) { return new Vector2(pA.x * pD, pA.y * pD); }
        public static Vector2 operator /(Vector2 pA, float pD) { return new Vector2(pA.x / pD, pA.y / pD); }
        public static bool operator ==(Vector2 pA, Vector2 pB) { return (pA - pB).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 pA, Vector2 pB) { return !(pA == pB); }
        public static implicit operator Vector2(Vector3 pV) { return new Vector2(pV.x, pV.y); }
        public static implicit operator Vector3(Vector2 pV) { return new Vector3(pV.x, pV.y, 0f); }

        public bool Equals(Vector2 pOther) { return x.Equals(pOther.x) && y.Equals(pOther.y); }
        public override bool Equals(object pOther) { return pOther is Vector2 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
        public string ToString(string pFormat) { return "(" + x.ToString(pFormat, CultureInfo.InvariantCulture) + ", " + y.ToString(pFormat, CultureInfo.InvariantCulture) + ")"; }
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }
        public Vector3(float pX, float pY) { x = pX; y = pY; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public Vector3 normalized { get { return Normalize(this); } }
        public void Normalize() { this = Normalize(this); }
        public static Vector3 Normalize(Vector3 pV)
        {
            float m = pV.magnitude;
            return m > 1E-05f ? pV / m : zero;
        }
        public void Set(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }

        public static float Distance(Vector3 pA, Vector3 pB) { return (pA - pB).magnitude; }
        public static float Dot(Vector3 pA, Vector3 pB) { return pA.x * pB.x + pA.y * pB.y + pA.z * pB.z; }
        public static Vector3 Lerp(Vector3 pA, Vector3 pB, float pT) { pT = Mathf.Clamp01(pT); return pA + (pB - pA) * pT; }
        public static Vector3 LerpUnclamped(Vector3 pA, Vector3 pB, float pT) { return pA + (pB - pA) * pT; }
        public static Vector3 MoveTowards(Vector3 pCurrent, Vector3 pTarget, float pMaxDelta)
        {
            Vector3 d = pTarget - pCurrent;
            float m = d.magnitude;
            return m <= pMaxDelta || m == 0f ? pTarget : pCurrent + d / m * pMaxDelta;
        }
        public static Vector3 Scale(Vector3 pA, Vector3 pB) { return new Vector3(pA.x * pB.x, pA.y * pB.y, pA.z * pB.z); }

        public static Vector3 operator +(Vector3 pA, Vector3 pB) { return new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z); }
        public static Vector3 operator -(Vector3 pA, Vector3 pB) { return new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z); }
        public static Vector3 operator -(Vector3 pA) { return new Vector3(-pA.x, -pA.y, -pA.z); }
        public static Vector3 operator *(Vector3 pA, float pD) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
        public static Vector3 operator *(float pD, Vector3 pA) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
        public static Vector3 operator /(Vector3 pA, float pD) { return new Vector3(pA.x / pD, pA.y / pD, pA.z / pD); }
        public static bool operator ==(Vector3 pA, Vector3 pB) { return (pA - pB).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 pA, Vector3 pB) { return !(pA == pB); }

        public bool Equals(Vector3 pOther) { return x.Equals(pOther.x) && y.Equals(pOther.y) && z.Equals(pOther.z); }
        public override bool Equals(object pOther) { return pOther is Vector3 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
        public string ToString(string pFormat)
        {
            return "(" + x.ToString(pFormat, CultureInfo.InvariantCulture) + ", " + y.ToString(pFormat, CultureInfo.InvariantCulture) + ", " + z.ToString(pFormat, CultureInfo.InvariantCulture) + ")";
        }
    }
}
