// Stand-in for Path Creator's PathSceneTool.
using UnityEngine;

namespace PathCreation.Examples {
    /// <summary>Base for scripts that rebuild something whenever the path creator's path changes.</summary>
    public abstract class PathSceneTool : MonoBehaviour {
        public PathCreator pathCreator;

        protected virtual void OnEnable() {
            if (pathCreator != null) pathCreator.pathUpdated += PathUpdated;
        }

        protected virtual void OnDisable() {
            if (pathCreator != null) pathCreator.pathUpdated -= PathUpdated;
        }

        protected abstract void PathUpdated();
    }
}
