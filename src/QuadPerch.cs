/*
 * Places a perch under a quad, keeps only the children whose names appear in the active scene's
 * name, and removes itself despawnTime seconds after QuadDetached is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuadPerch : MonoBehaviour
{
    public Transform perchPoint;

    [Tooltip("How long after the quad has left the perch to remove this object.")]
    public float despawnTime = 15.0f;

    private bool detached = false;
    private float timeToDespawn;

    public void Initialize(Transform quadTransform)
    {
        // Moves the whole object so perchPoint lands on the quad: a quad at (0,5,0) and a
        // perchPoint at (1,4,0) shift it by (-1,1,0).
        transform.position += quadTransform.position - perchPoint.position;
        string sceneName = SceneManager.GetActiveScene().name.ToLower();
        foreach (Transform child in transform)
        {
            if (sceneName.Contains(child.name.ToLower()))
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    private void Update()
    {
        if (detached && Time.time >= timeToDespawn)
        {
            Destroy(gameObject);
        }
    }

    public void QuadDetached()
    {
        detached = true;
        timeToDespawn = Time.time + despawnTime;
    }

} // class
