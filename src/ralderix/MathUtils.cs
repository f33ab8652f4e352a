using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Small math and random helpers. Random values come from UnityEngine.Random; integer ranges
    /// include both ends.
    /// </summary>
    public static class MathUtils
    {
        public static int abs(int pValue)
        {
            return pValue < 0 ? -pValue : pValue;
        }

        public static float abs(float pValue)
        {
            return pValue < 0 ? -pValue : pValue;
        }

        public static int floorToInt(float pValue)
        {
            return Mathf.FloorToInt(pValue);
        }

        public static int max(int pA, int pB)
        {
            return pA > pB ? pA : pB;
        }

        public static float max(this float pA, float pB)
        {
            return pA > pB ? pA : pB;
        }

        public static int min(int pA, int pB)
        {
            return pA < pB ? pA : pB;
        }

        public static float min(float pA, float pB)
        {
            return pA < pB ? pA : pB;
        }

        public static float pow(float pBase, float pExponent)
        {
            return Mathf.Pow(pBase, pExponent);
        }

        public static float sinDeg(float pDegrees)
        {
            return Mathf.Sin(pDegrees * Mathf.Deg2Rad);
        }

        public static float cosDeg(float pDegrees)
        {
            return Mathf.Cos(pDegrees * Mathf.Deg2Rad);
        }

        public static int random(int pMin, int pMax)
        {
            return Random.Range(pMin, pMax + 1);
        }

        public static float random(float pMin, float pMax)
        {
            return Random.Range(pMin, pMax);
        }

        public static T random<T>(IList<T> pList)
        {
            return pList[Random.Range(0, pList.Count)];
        }

        public static bool randomBoolean()
        {
            return Random.Range(0, 2) == 1;
        }

        /// <summary>
        /// True with probability pChance out of pMax, e.g. (25, 100) is a 25% chance.
        /// </summary>
        public static bool randomChance(float pChance, float pMax)
        {
            return Random.Range(0f, pMax) < pChance;
        }

        /// <summary>
        /// Whether the rectangle touches the elliptic sector centred on pCenter with radii
        /// pRadiusX/pRadiusY. Angles are in degrees from the facing direction (+x when pRightSide,
        /// -x otherwise); a span of 360 or more is the whole ellipse. With pWholeRect false only
        /// the rectangle's centre is tested.
        /// </summary>
        public static bool intersectOrOverlapEllipseRectangle(Vector2 pCenter, float pRadiusX, float pRadiusY, Rect pRect,
            float pFromAngle, float pToAngle, bool pRightSide, bool pWholeRect = true)
        {
            if (!pWholeRect)
            {
                return inSector(pRect.center, pCenter, pRadiusX, pRadiusY, pFromAngle, pToAngle, pRightSide);
            }
            if (pRect.Contains(pCenter))
            {
                return true;
            }
            const int STEPS = 8;
            for (int i = 0; i <= STEPS; i++)
            {
                for (int j = 0; j <= STEPS; j++)
                {
                    Vector2 point = new Vector2(pRect.xMin + pRect.width * i / STEPS, pRect.yMin + pRect.height * j / STEPS);
                    if (inSector(point, pCenter, pRadiusX, pRadiusY, pFromAngle, pToAngle, pRightSide))
                    {
                        return true;
                    }
                }
            }
            // A rectangle smaller than the sampling grid can still hold part of the sector's
            // outline, so points along the arc and the two edges are tested the other way round.
            float side = pRightSide ? 1 : -1;
            for (int i = 0; i <= STEPS; i++)
            {
                float angle = (pFromAngle + (pToAngle - pFromAngle) * i / STEPS) * Mathf.Deg2Rad;
                Vector2 edge = new Vector2(side * Mathf.Cos(angle) * pRadiusX, Mathf.Sin(angle) * pRadiusY);
                for (int j = 1; j <= STEPS; j++)
                {
                    if (pRect.Contains(pCenter + edge * ((float)j / STEPS)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool inSector(Vector2 pPoint, Vector2 pCenter, float pRadiusX, float pRadiusY, float pFromAngle, float pToAngle, bool pRightSide)
        {
            float dx = pPoint.x - pCenter.x;
            float dy = pPoint.y - pCenter.y;
            if (!pRightSide)
            {
                dx = -dx;
            }
            if ((dx * dx) / (pRadiusX * pRadiusX) + (dy * dy) / (pRadiusY * pRadiusY) > 1f)
            {
                return false;
            }
            if (pToAngle - pFromAngle >= 360f)
            {
                return true;
            }
            float angle = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
            while (angle < pFromAngle)
            {
                angle += 360f;
            }
            while (angle >= pFromAngle + 360f)
            {
                angle -= 360f;
            }
            return angle <= pToAngle;
        }
    }
}
