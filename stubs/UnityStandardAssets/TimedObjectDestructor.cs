// Stand-in for Unity Standard Assets' TimedObjectDestructor, in the form the game uses: once enabled, it destroys its
// object when timeOut runs out; flagAsInactiveEnemy tells a wave that this enemy no longer holds it up.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class TimedObjectDestructor : MonoBehaviour
    {
        public float timeOut = 1.0f;
        public bool flagAsInactiveEnemy;

        private void OnEnable()
        {
            Destroy(gameObject, timeOut);
        }
    }
}
