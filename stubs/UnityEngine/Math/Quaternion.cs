// Stand-in for UnityEngine.Quaternion: rotation math (Unity's ZXY Euler convention, degrees).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float pX, float pY, float pZ, float pW) { x = pX; y = pY; z = pZ; w = pW; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion operator *(Quaternion pA, Quaternion pB)
        {
            return new Quaternion(
                pA.w * pB.x + pA.x * pB.w + pA.y * pB.z - pA.z * pB.y,
                pA.w * pB.y + pA.y * pB.w + pA.z * pB.x - pA.x * pB.z,
                pA.w * pB.z + pA.z * pB.w + pA.x * pB.y - pA.y * pB.x,
                pA.w * pB.w - pA.x * pB.x - pA.y * pB.y - pA.z * pB.z);
        }
        public static Vector3 operator *(Quaternion pQ, Vector3 pV)
        {
            float x2 = pQ.x * 2f, y2 = pQ.y * 2f, z2 = pQ.z * 2f;
            float xx = pQ.x * x2, yy = pQ.y * y2, zz = pQ.z * z2, xy = pQ.x * y2, xz = pQ.x * z2, yz = pQ.y * z2;
            float wx = pQ.w * x2, wy = pQ.w * y2, wz = pQ.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * pV.x + (xy - wz) * pV.y + (xz + wy) * pV.z,
                (xy + wz) * pV.x + (1f - (xx + zz)) * pV.y + (yz - wx) * pV.z,
                (xz - wy) * pV.x + (yz + wx) * pV.y + (1f - (xx + yy)) * pV.z);
        }
        public static bool operator ==(Quaternion pA, Quaternion pB) { return Dot(pA, pB) > 0.999999f; }
        public static bool operator !=(Quaternion pA, Quaternion pB) { return !(pA == pB); }

        public static float Dot(Quaternion pA, Quaternion pB) { return pA.x * pB.x + pA.y * pB.y + pA.z * pB.z + pA.w * pB.w; }
        public static Quaternion Inverse(Quaternion pQ)
        {
            float n = Dot(pQ, pQ);
            if (n == 0f) return identity;
            return new Quaternion(-pQ.x / n, -pQ.y / n, -pQ.z / n, pQ.w / n);
        }
        public static Quaternion AngleAxis(float pAngle, Vector3 pAxis)
        {
            Vector3 a = pAxis.normalized;
            float half = pAngle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half);
            return new Quaternion(a.x * s, a.y * s, a.z * s, (float)Math.Cos(half));
        }
        public static Quaternion Euler(float pX, float pY, float pZ)
        {
            // Unity applies Z, then X, then Y: q = qY * qX * qZ.
            return AngleAxis(pY, Vector3.up) * AngleAxis(pX, Vector3.right) * AngleAxis(pZ, Vector3.forward);
        }
        public static Quaternion Euler(Vector3 pEuler) { return Euler(pEuler.x, pEuler.y, pEuler.z); }
        public Vector3 eulerAngles
        {
            get
            {
                float sinX = 2f * (w * x - y * z);
                float ex = Math.Abs(sinX) >= 1f ? Math.Sign(sinX) * 90f : (float)Math.Asin(sinX) * Mathf.Rad2Deg;
                float ey = (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * Mathf.Rad2Deg;
                float ez = (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * Mathf.Rad2Deg;
                return new Vector3(Mathf.Repeat(ex, 360f), Mathf.Repeat(ey, 360f), Mathf.Repeat(ez, 360f));
            }
            set { this = Euler(value); }
        }
        public bool Equals(Quaternion pOther) { return x == pOther.x && y == pOther.y && z == pOther.z && w == pOther.w; }
        public override bool Equals(object pOther) { return pOther is Quaternion q && Equals(q); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w); }
    }
}
