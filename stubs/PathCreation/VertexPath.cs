// Stand-in for Path Creator's VertexPath.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation {
    /// <summary>
    /// Vertices sampled from a bezier path, in the creator's world space. Each bezier segment is split
    /// into equal arc lengths of at most Spacing, so deleting or appending a segment leaves the other
    /// segments' vertices in place. Queries between vertices interpolate linearly.
    /// </summary>
    public class VertexPath {
        /// <summary>
        /// This spacing is fixed here, but Path Creator's VertexPath takes either a vertex spacing
        /// or a maximum angle error and minimum vertex distance as constructor arguments.
        /// </summary>
        const float Spacing = 5;
        const int Samples = 1000;

        public readonly PathSpace space;
        public readonly Vector3 up;
        public readonly float length;
        /// <summary>Bezier time of each vertex: (segment index + time within the segment) / segment count.</summary>
        public readonly float[] times;
        public readonly float[] cumulativeLengthAtEachVertex;
        readonly Vector3[] points, tangents, normals;

        public VertexPath(BezierPath bezierPath, Transform transform) {
            space = bezierPath.space;
            up = transform.TransformDirection(Vector3.up);
            int segments = bezierPath.NumSegments;
            var pts = new List<Vector3>();
            var tans = new List<Vector3>();
            var norms = new List<Vector3>();
            var ts = new List<float>();
            void Add(int s, float t) {
                Vector3 tangent = bezierPath.GetDerivative(s, t).normalized;
                Vector3 normal = Quaternion.AngleAxis(bezierPath.GetNormalAngle(s, t), tangent) * Vector3.Cross(Vector3.up, tangent).normalized;
                pts.Add(transform.TransformPoint(bezierPath.GetPoint(s, t)));
                tans.Add(transform.TransformDirection(tangent));
                norms.Add(transform.TransformDirection(normal));
                ts.Add((s + t) / segments);
            }

            var arc = new float[Samples + 1];
            for (int s = 0; s < segments; s++) {
                Vector3 prev = bezierPath.GetPoint(s, 0);
                for (int k = 1; k <= Samples; k++) {
                    Vector3 p = bezierPath.GetPoint(s, (float)k / Samples);
                    arc[k] = arc[k - 1] + (p - prev).magnitude;
                    prev = p;
                }
                int n = Math.Max(1, (int)MathF.Ceiling(arc[Samples] / Spacing));
                for (int j = 0, k = 0; j < n; j++) {
                    float target = arc[Samples] * j / n;
                    while (arc[k + 1] < target) k++;
                    float span = arc[k + 1] - arc[k];
                    Add(s, (k + (span > 0 ? (target - arc[k]) / span : 0)) / Samples);
                }
            }
            Add(segments - 1, 1);

            points = pts.ToArray();
            tangents = tans.ToArray();
            normals = norms.ToArray();
            times = ts.ToArray();
            cumulativeLengthAtEachVertex = new float[points.Length];
            for (int i = 1; i < points.Length; i++) {
                cumulativeLengthAtEachVertex[i] = cumulativeLengthAtEachVertex[i - 1] + (points[i] - points[i - 1]).magnitude;
            }
            length = cumulativeLengthAtEachVertex[points.Length - 1];
        }

        public int NumPoints => points.Length;
        public Vector3 GetPoint(int index) => points[index];
        public Vector3 GetTangent(int index) => tangents[index];
        public Vector3 GetNormal(int index) => normals[index];

        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction end = EndOfPathInstruction.Loop) =>
            Interpolate(points, AtDistance(dst, end));

        public Vector3 GetDirectionAtDistance(float dst, EndOfPathInstruction end = EndOfPathInstruction.Loop) =>
            Interpolate(tangents, AtDistance(dst, end)).normalized;

        public Vector3 GetNormalAtDistance(float dst, EndOfPathInstruction end = EndOfPathInstruction.Loop) =>
            Interpolate(normals, AtDistance(dst, end)).normalized;

        public Quaternion GetRotationAtDistance(float dst, EndOfPathInstruction end = EndOfPathInstruction.Loop) =>
            Quaternion.LookRotation(GetDirectionAtDistance(dst, end), GetNormalAtDistance(dst, end));

        /// <summary>Index of the last vertex whose time is at or before t.</summary>
        public int GetPreviousIndexAtTime(float t, EndOfPathInstruction end = EndOfPathInstruction.Loop) =>
            Math.Clamp(PreviousIndex(times, Wrap(t, 1, end)), 0, NumPoints - 1);

        public Vector3 GetClosestPointOnPath(Vector3 point) => Interpolate(points, Closest(point));

        public float GetClosestDistanceAlongPath(Vector3 point) {
            var (i, f) = Closest(point);
            return cumulativeLengthAtEachVertex[i] + (cumulativeLengthAtEachVertex[i + 1] - cumulativeLengthAtEachVertex[i]) * f;
        }

        /// <summary>Index of the vertex nearest the closest point on the path.</summary>
        public int GetClosestIndexOnPath(Vector3 point) {
            var (i, f) = Closest(point);
            return f < 0.5f ? i : i + 1;
        }

        /// <summary>
        /// Any instruction but Loop clamps to the ends. Path Creator also has Reverse, which runs
        /// back along the path, and this stub's enum lacks that value.
        /// </summary>
        static float Wrap(float value, float max, EndOfPathInstruction end) =>
            end == EndOfPathInstruction.Loop ? (value % max + max) % max : Math.Clamp(value, 0, max);

        static int PreviousIndex(float[] values, float value) {
            int i = Array.BinarySearch(values, value);
            return i < 0 ? ~i - 1 : i;
        }

        static Vector3 Interpolate(Vector3[] values, (int i, float f) at) => Vector3.Lerp(values[at.i], values[at.i + 1], at.f);

        /// <summary>The vertex at or before a distance along the path, and the fraction of the way to the next.</summary>
        (int, float) AtDistance(float dst, EndOfPathInstruction end) {
            dst = Wrap(dst, length, end);
            int i = Math.Clamp(PreviousIndex(cumulativeLengthAtEachVertex, dst), 0, NumPoints - 2);
            float span = cumulativeLengthAtEachVertex[i + 1] - cumulativeLengthAtEachVertex[i];
            return (i, span > 0 ? (dst - cumulativeLengthAtEachVertex[i]) / span : 0);
        }

        /// <summary>The edge between two vertices that passes nearest the point, and the fraction along it.</summary>
        (int, float) Closest(Vector3 point) {
            (int, float) best = (0, 0);
            float bestSqr = float.MaxValue;
            for (int i = 0; i < NumPoints - 1; i++) {
                Vector3 edge = points[i + 1] - points[i];
                float sqr = edge.sqrMagnitude;
                float f = sqr > 0 ? Math.Clamp(Vector3.Dot(point - points[i], edge) / sqr, 0, 1) : 0;
                float d = (points[i] + edge * f - point).sqrMagnitude;
                if (d < bestSqr) {
                    bestSqr = d;
                    best = (i, f);
                }
            }
            return best;
        }
    }
}
