// Stand-in for Unity's Vector3Int (UnityEngine): integer 3D vector.
namespace UnityEngine
{
    public struct Vector3Int
    {
        public int x, y, z;

        public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3Int zero => new Vector3Int(0, 0, 0);
    }
}
