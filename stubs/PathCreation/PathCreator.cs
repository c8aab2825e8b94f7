// Stand-in for Path Creator's PathCreator.
using System;
using UnityEngine;

namespace PathCreation {
    /// <summary>Holds a bezier path and the vertex path sampled from it, in this object's world space.</summary>
    public class PathCreator : MonoBehaviour {
        /// <summary>Raised whenever the bezier path is set or changed.</summary>
        public event Action pathUpdated;

        BezierPath _bezierPath;
        VertexPath _path;

        public BezierPath bezierPath {
            get => _bezierPath;
            set {
                if (_bezierPath != null) _bezierPath.Modified -= BezierPathModified;
                _bezierPath = value;
                _bezierPath.Modified += BezierPathModified;
                BezierPathModified();
            }
        }

        /// <summary>Rebuilt from the bezier path on first read after a change.</summary>
        public VertexPath path => _path ??= new VertexPath(_bezierPath, transform);

        void BezierPathModified() {
            _path = null;
            pathUpdated?.Invoke();
        }
    }
}
