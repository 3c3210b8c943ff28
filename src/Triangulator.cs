using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits a simple outline, convex or concave, in either winding, into triangles by ear clipping.
/// n points give n-2 triangles, as indices into the points.
/// </summary>
public class Triangulator
{
    private readonly Vector2[] points;

    public Triangulator(Vector2[] points)
    {
        this.points = points;
    }

    public int[] Triangulate()
    {
        List<int> indices = new List<int>();
        List<int> left = new List<int>();
        for (int i = 0; i < points.Length; i++)
        {
            left.Add(i);
        }

        // Ears are found on a counter-clockwise outline, where each one is a left turn.
        if (Area() < 0)
        {
            left.Reverse();
        }

        int v = 0, misses = 0;
        while (left.Count > 2)
        {
            int count = left.Count;
            v %= count;
            int a = left[(v + count - 1) % count], b = left[v], c = left[(v + 1) % count];

            // A full round with no ear means a degenerate outline: the vertex is clipped anyway.
            if (IsEar(a, b, c, left) || misses >= count)
            {
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                left.RemoveAt(v);
                misses = 0;
            }
            else
            {
                v++;
                misses++;
            }
        }

        return indices.ToArray();
    }

    private float Area()
    {
        float area = 0;
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 p = points[i], q = points[(i + 1) % points.Length];
            area += p.x * q.y - q.x * p.y;
        }
        return area / 2;
    }

    private bool IsEar(int a, int b, int c, List<int> left)
    {
        if (Cross(points[a], points[b], points[c]) <= 0)
        {
            return false;
        }

        foreach (int p in left)
        {
            if (p != a && p != b && p != c && Inside(points[p], points[a], points[b], points[c]))
            {
                return false;
            }
        }
        return true;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    private static bool Inside(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
    {
        return Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0;
    }
}
