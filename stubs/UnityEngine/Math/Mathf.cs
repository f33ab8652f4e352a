// Stand-in for UnityEngine.Mathf and UnityEngine.Random (seedable System.Random).
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float pF) { return (float)Math.Sin(pF); }
        public static float Cos(float pF) { return (float)Math.Cos(pF); }
        public static float Atan2(float pY, float pX) { return (float)Math.Atan2(pY, pX); }
        public static float Sqrt(float pF) { return (float)Math.Sqrt(pF); }
        public static float Abs(float pF) { return Math.Abs(pF); }
        public static int Abs(int pValue) { return Math.Abs(pValue); }
        public static float Min(float pA, float pB) { return pA < pB ? pA : pB; }
        public static float Min(params float[] pValues) { float m = pValues.Length == 0 ? 0f : pValues[0]; foreach (float v in pValues) if (v < m) m = v; return m; }
        public static int Min(int pA, int pB) { return pA < pB ? pA : pB; }
        public static int Min(params int[] pValues) { int m = pValues.Length == 0 ? 0 : pValues[0]; foreach (int v in pValues) if (v < m) m = v; return m; }
        public static float Max(float pA, float pB) { return pA > pB ? pA : pB; }
        public static float Max(params float[] pValues) { float m = pValues.Length == 0 ? 0f : pValues[0]; foreach (float v in pValues) if (v > m) m = v; return m; }
        public static int Max(int pA, int pB) { return pA > pB ? pA : pB; }
        public static int Max(params int[] pValues) { int m = pValues.Length == 0 ? 0 : pValues[0]; foreach (int v in pValues) if (v > m) m = v; return m; }
        public static float Pow(float pF, float pP) { return (float)Math.Pow(pF, pP); }
        public static int CeilToInt(float pF) { return (int)Math.Ceiling(pF); }
        public static int FloorToInt(float pF) { return (int)Math.Floor(pF); }
        public static int RoundToInt(float pF) { return (int)Math.Round(pF); }
        public static float Clamp(float pValue, float pMin, float pMax) { return pValue < pMin ? pMin : pValue > pMax ? pMax : pValue; }
        public static int Clamp(int pValue, int pMin, int pMax) { return pValue < pMin ? pMin : pValue > pMax ? pMax : pValue; }
        public static float Clamp01(float pValue) { return pValue < 0f ? 0f : pValue > 1f ? 1f : pValue; }
        public static float Lerp(float pA, float pB, float pT) { return pA + (pB - pA) * Clamp01(pT); }
        public static float Repeat(float pT, float pLength) { return Clamp(pT - (float)Math.Floor(pT / pLength) * pLength, 0f, pLength); }
        public static bool Approximately(float pA, float pB)
        {
            return Math.Abs(pB - pA) < Math.Max(1E-06f * Math.Max(Math.Abs(pA), Math.Abs(pB)), Epsilon * 8f);
        }
    }

    public static class Random
    {
        static System.Random sRandom = new System.Random();

        /// <summary>
        /// Gives a value in [0, 1) here, because NextDouble never yields 1; Unity's Random.value
        /// can also return 1.0.
        /// </summary>
        public static float value { get { return (float)sRandom.NextDouble(); } }
        public static int Range(int pMin, int pMax) { return pMax <= pMin ? pMin : sRandom.Next(pMin, pMax); }
        /// <summary>
        /// Never returns pMax here, for the same reason; Unity's float Range includes the maximum.
        /// </summary>
        public static float Range(float pMin, float pMax) { return pMin + (float)sRandom.NextDouble() * (pMax - pMin); }
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }
    }
}
