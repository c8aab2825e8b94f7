/*
 * Wraps one road piece as a Unity object. The constructor builds a tagged, layered GameObject
 * under the holder and gives it a filter, a renderer and an empty Mesh. Callers then assign
 * materials and call UpdateCollider once the mesh has data. The path index and position fields are
 * never set here.
 */
using UnityEngine;

public class RoadMeshChunk
{
    public int id;
    public GameObject meshObject;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    public Mesh mesh;
    public MeshCollider collider;
    public int firstPathIndex;
    public int lastPathIndex;
    public Vector3 firstPathPosition;
    public Vector3 lastPathPosition;

    public RoadMeshChunk(GameObject meshHolder, int index, int roadLayer)
    {
        id = index;

        // A new instance has no object yet, so this always creates one, named after the index.
        if (meshObject == null)
        {
            meshObject = new GameObject("Road Chunk " + index);
            meshObject.tag = "RoadChunk";
            meshObject.layer = roadLayer;
        }

        // The transform is reset before parenting, and setting parent keeps the world pose, so the
        // chunk stays at the world origin.
        meshObject.transform.rotation = Quaternion.identity;
        meshObject.transform.position = Vector3.zero;
        meshObject.transform.localScale = Vector3.one;
        meshObject.transform.parent = meshHolder.transform;

        meshFilter = meshObject.GetComponent<MeshFilter>();

        if (!meshFilter)
        {
            meshFilter = meshObject.AddComponent<MeshFilter>();
        }

        meshRenderer = meshObject.GetComponent<MeshRenderer>();

        if (!meshRenderer)
        {
            meshRenderer = meshObject.AddComponent<MeshRenderer>();
        }

        if (mesh == null)
        {
            mesh = new Mesh();
        }

        // The filter holds this same Mesh instance, so later edits to mesh show without
        // reassigning.
        meshFilter.sharedMesh = mesh;
    }

    public void AssignMaterials(Material roadMaterial, Material barrierMaterial, float textureTiling)
    {

        // If either material is null, the renderer keeps its earlier materials. Slot 0 is road and
        // slot 1 is barrier.
        if (roadMaterial != null && barrierMaterial != null)
        {
            meshRenderer.sharedMaterials = new Material[] {roadMaterial, barrierMaterial};
            // These are shared material assets, so the tiling reaches every renderer using them. X
            // stays 1 and Y repeats textureTiling times.
            meshRenderer.sharedMaterials[0].mainTextureScale = new Vector3(1, textureTiling);
            meshRenderer.sharedMaterials[1].mainTextureScale = new Vector3(1, textureTiling);
        }
    }

    public void AssignMaterials(Material roadMaterial, Material barrierMaterial, Material wallMaterial, float textureTiling)
    {
        if (roadMaterial != null && barrierMaterial != null && wallMaterial != null)
        {
            meshRenderer.sharedMaterials = new Material[] {roadMaterial, barrierMaterial, wallMaterial};
            meshRenderer.sharedMaterials[0].mainTextureScale = new Vector3(1, textureTiling);
            meshRenderer.sharedMaterials[1].mainTextureScale = new Vector3(1, textureTiling);
            meshRenderer.sharedMaterials[2].mainTextureScale = new Vector3(1, textureTiling);
        }
    }

    public void UpdateCollider()
    {
        // The collider is added only on the first call; later calls reuse it.
        if (collider == null)
        {
            collider = meshObject.AddComponent<MeshCollider>();
        }

        // Reassigning sharedMesh makes the collider rebuild from the current mesh, so call this
        // after the mesh changes.
        collider.sharedMesh = mesh;
    }
}
