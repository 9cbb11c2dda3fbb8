/*
 * Static geometry helpers for a grid laid out on the XZ plane: converting 3D points to 2D, testing
 * whether a point is inside a polygon, rotating points and measuring flat distance.
 */
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem {
    public static class GridHelper {

        public static bool IsPointInPolygon(Vector2 p, Vector2[] poly)
        {
            Vector2 p1, p2;

            bool inside = false;

            // Fewer than three vertices cannot enclose an area, so the result is false.
            if (poly.Length < 3) {
                return (inside);
            }

            // Starting from the last vertex makes the first edge the one that closes the polygon.
            Vector2 oldPoint = new Vector2(
              poly[poly.Length - 1].x, poly[poly.Length - 1].y);

            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 newPoint = new Vector2(poly[i].x, poly[i].y);

                if (newPoint.x > oldPoint.x)
                {
                    p1 = oldPoint;
                    p2 = newPoint;
                }
                else
                {
                    p1 = newPoint;
                    p2 = oldPoint;
                }

                // This is an even-odd crossing test. The first part holds when p.x lies in the
                // edge's half-open x span, which vertical edges never satisfy; the second holds
                // when the edge is above p at that x. Each such edge flips the result.
                if ((newPoint.x < p.x) == (p.x <= oldPoint.x)
                && (p.y - p1.y) * (p2.x - p1.x)
                 < (p2.y - p1.y) * (p.x - p1.x))
                {
                    inside = !inside;
                }

                oldPoint = newPoint;
            }

            return (inside);
        }





        public static Vector2[] VectorArray3To2(Vector3[] ar)
        {
            Vector2[] res = new Vector2[ar.Length];
            for (int i = 0; i < ar.Length; i++)
            {
                // The z component becomes the 2D y, matching the XZ plane used by rotatePoint and
                // Distance.
                res[i] = new Vector2(ar[i].x, ar[i].z);
            }
            return res;
        }

        public static Vector3 rotatePoint(Vector3 point, float angle)
        {
            // The angle is in degrees, and rotating (1,0,0) by 90 gives about (0,0,1). The input y
            // is dropped, so the result always sits at y 0.
            float a = angle * Mathf.PI / 180.0f;
            float x = Mathf.Cos(a) * point.x - Mathf.Sin(a) * point.z;
            float z = Mathf.Sin(a) * point.x + Mathf.Cos(a) * point.z;
            return new Vector3(x, 0, z);
        }

        public static float Distance(Vector3 p1, Vector3 p2)
        {
            return Vector2.Distance(new Vector2(p1.x, p1.z), new Vector2(p2.x, p2.z));
        }
    }
}
