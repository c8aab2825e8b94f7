// Stand-in for Path Creator's BezierPath.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathCreation {
    /// <summary>
    /// Cubic bezier segments through a list of anchors: points run anchor, control, control, anchor, ...
    /// and a closed path's last two controls lead back to the first anchor. Each anchor has a normal
    /// angle (degrees) that banks the path around its tangent.
    /// </summary>
    public class BezierPath {
        internal event Action Modified;

        readonly List<Vector3> points = new List<Vector3>();
        readonly List<float> anchorAngles = new List<float>();
        readonly bool isClosed;
        internal readonly PathSpace space;

        /// <summary>Anchors joined by a smooth curve, with automatically placed control points.</summary>
        public BezierPath(IEnumerable<Vector3> anchors, bool isClosed = false, PathSpace space = PathSpace.xyz) {
            this.isClosed = isClosed;
            this.space = space;
            foreach (Vector3 anchor in anchors) {
                if (points.Count > 0) points.AddRange(new[] { anchor, anchor });
                points.Add(anchor);
                anchorAngles.Add(0);
            }
            if (isClosed) points.AddRange(new[] { points[0], points[0] });
            for (int i = 0; i < NumAnchors; i++) AutoSetControlPoints(i);
        }

        public BezierPath(Transform[] transforms, bool isClosed = false, PathSpace space = PathSpace.xyz)
            : this(transforms.Select(t => t.position), isClosed, space) { }

        public int NumSegments => points.Count / 3;

        int NumAnchors => anchorAngles.Count;

        public void SetAnchorNormalAngle(int anchorIndex, float angle) {
            anchorAngles[anchorIndex] = angle;
            Modified?.Invoke();
        }

        /// <summary>Removes the first anchor and its segment; the other segments keep their shape.</summary>
        public void DeleteFirstSegment() {
            points.RemoveRange(0, 3);
            anchorAngles.RemoveAt(0);
            Modified?.Invoke();
        }

        /// <summary>
        /// Appends an anchor banked by bankAngle. With autoSetControlPoints the last two anchors get
        /// smooth control points, as the constructor gives them; otherwise the new segment is straight.
        /// </summary>
        public void AddSegmentToEnd(Vector3 anchorPos, bool autoSetControlPoints, float bankAngle) {
            Vector3 last = points[points.Count - 1];
            points.Add(Vector3.Lerp(last, anchorPos, 1 / 3f));
            points.Add(Vector3.Lerp(last, anchorPos, 2 / 3f));
            points.Add(anchorPos);
            anchorAngles.Add(bankAngle);
            if (autoSetControlPoints) {
                AutoSetControlPoints(NumAnchors - 2);
                AutoSetControlPoints(NumAnchors - 1);
            }
            Modified?.Invoke();
        }

        /// <summary>Sets an anchor's controls along the line from its previous to its next anchor, a third of each chord away.</summary>
        void AutoSetControlPoints(int anchorIndex) {
            int n = NumAnchors;
            Vector3 anchor = points[anchorIndex * 3];
            bool hasPrev = isClosed || anchorIndex > 0, hasNext = isClosed || anchorIndex < n - 1;
            Vector3 prev = hasPrev ? points[(anchorIndex + n - 1) % n * 3] : anchor;
            Vector3 next = hasNext ? points[(anchorIndex + 1) % n * 3] : anchor;
            Vector3 dir = (next - prev).normalized;
            if (hasPrev) points[(anchorIndex * 3 + points.Count - 1) % points.Count] = anchor - dir * ((anchor - prev).magnitude / 3);
            if (hasNext) points[anchorIndex * 3 + 1] = anchor + dir * ((next - anchor).magnitude / 3);
        }

        Vector3 SegmentPoint(int segment, int k) => points[(segment * 3 + k) % points.Count];

        internal Vector3 GetPoint(int segment, float t) {
            Vector3 p0 = SegmentPoint(segment, 0), p1 = SegmentPoint(segment, 1), p2 = SegmentPoint(segment, 2), p3 = SegmentPoint(segment, 3);
            float u = 1 - t;
            return u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
        }

        internal Vector3 GetDerivative(int segment, float t) {
            Vector3 p0 = SegmentPoint(segment, 0), p1 = SegmentPoint(segment, 1), p2 = SegmentPoint(segment, 2), p3 = SegmentPoint(segment, 3);
            float u = 1 - t;
            return 3 * u * u * (p1 - p0) + 6 * u * t * (p2 - p1) + 3 * t * t * (p3 - p2);
        }

        internal float GetNormalAngle(int segment, float t) =>
            anchorAngles[segment] + (anchorAngles[(segment + 1) % NumAnchors] - anchorAngles[segment]) * t;
    }
}
