/*
 * Builds a flat mesh over a set of 2D points by Delaunay triangulation. Triangulate inserts the
 * points one at a time into a large enclosing triangle, and CreateInfluencePolygon turns the
 * resulting index triples into a mesh. Vertices keep the input order, so triangle indices refer
 * straight to the input array. InCircumcircle is the one geometric test and decides which
 * triangles each new point breaks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delaunay triangulation (Bowyer-Watson) of points on a plane. The mesh keeps each point as the
/// vertex (x, 0, y) with uv (x, y).
/// </summary>
public class Triangulator
{
    private struct Triangle
    {
        public int a, b, c;

        public Triangle(int a, int b, int c)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }
    }

    public Mesh CreateInfluencePolygon(Vector2[] points)
    {
        List<Triangle> triangles = Triangulate(points);

        Vector3[] vertices = new Vector3[points.Length];
        Vector2[] uvs = new Vector2[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            // Points lie on the XZ plane at height 0, and uv repeats the raw coordinates in the
            // same units.
            vertices[i] = new Vector3(points[i].x, 0f, points[i].y);
            uvs[i] = points[i];
        }
        int[] indices = new int[triangles.Count * 3];
        for (int i = 0; i < triangles.Count; i++)
        {
            indices[i * 3] = triangles[i].a;
            indices[i * 3 + 1] = triangles[i].b;
            indices[i * 3 + 2] = triangles[i].c;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = indices;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    private static List<Triangle> Triangulate(Vector2[] input)
    {
        int n = input.Length;
        // The points, then the three corners of a triangle that holds them all.
        List<double[]> p = new List<double[]>();
        double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
        foreach (Vector2 v in input)
        {
            p.Add(new double[] { v.x, v.y });
            minX = System.Math.Min(minX, v.x);
            minY = System.Math.Min(minY, v.y);
            maxX = System.Math.Max(maxX, v.x);
            maxY = System.Math.Max(maxY, v.y);
        }
        // Adding 1 keeps size positive when all points share one spot. E.g. points spanning 0..4
        // by 0..2 give size 5, middle (2,1) and corners (-98,-4), (2,101), (102,-4), far enough
        // out that every point is well inside.
        double size = System.Math.Max(maxX - minX, maxY - minY) + 1.0;
        double midX = (minX + maxX) / 2.0, midY = (minY + maxY) / 2.0;
        p.Add(new double[] { midX - 20 * size, midY - size });
        p.Add(new double[] { midX, midY + 20 * size });
        p.Add(new double[] { midX + 20 * size, midY - size });

        // The enclosing triangle's corners take indices n, n+1 and n+2, after the real points.
        List<Triangle> triangles = new List<Triangle> { new Triangle(n, n + 1, n + 2) };
        for (int i = 0; i < n; i++)
        {
            // Every triangle whose circumcircle holds the new point is removed, leaving a hole
            // around it.
            List<Triangle> bad = triangles.FindAll(t => InCircumcircle(p, t, p[i]));
            // The hole's boundary: edges that belong to one bad triangle only.
            List<int[]> edges = new List<int[]>();
            foreach (Triangle t in bad)
            {
                edges.Add(new[] { t.a, t.b });
                edges.Add(new[] { t.b, t.c });
                edges.Add(new[] { t.c, t.a });
            }
            // An edge shared by two bad triangles appears once in each direction, since neighbours
            // run a shared edge oppositely; both copies are dropped, keeping only the hole's
            // outline.
            edges = edges.FindAll(e => edges.FindAll(x => x[0] == e[1] && x[1] == e[0]).Count == 0);
            triangles.RemoveAll(t => bad.Contains(t));
            foreach (int[] e in edges)
            {
                // Joining each outline edge to point i keeps the edge's direction, so the new
                // triangles keep the winding of those they replace.
                triangles.Add(new Triangle(e[0], e[1], i));
            }
        }
        // Triangles touching a corner of the enclosing triangle are dropped; with fewer than three
        // points none remain.
        return triangles.FindAll(t => t.a < n && t.b < n && t.c < n);
    }

    /// <summary>
    /// Strictly inside, so points on the circle (four corners of a rectangle) keep a valid split.
    /// </summary>
    private static bool InCircumcircle(List<double[]> p, Triangle t, double[] q)
    {
        double ax = p[t.a][0] - q[0], ay = p[t.a][1] - q[1];
        double bx = p[t.b][0] - q[0], by = p[t.b][1] - q[1];
        double cx = p[t.c][0] - q[0], cy = p[t.c][1] - q[1];
        // Incircle determinant with q moved to the origin; its sign flips with the triangle's
        // winding, so orient chooses which sign means inside, and the 1e-9 margin counts points on
        // the circle as outside.
        double det = (ax * ax + ay * ay) * (bx * cy - cx * by)
                   - (bx * bx + by * by) * (ax * cy - cx * ay)
                   + (cx * cx + cy * cy) * (ax * by - bx * ay);
        double orient = (p[t.b][0] - p[t.a][0]) * (p[t.c][1] - p[t.a][1]) - (p[t.b][1] - p[t.a][1]) * (p[t.c][0] - p[t.a][0]);
        return orient > 0 ? det > 1e-9 : det < -1e-9;
    }
}
