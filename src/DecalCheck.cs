/*
 * Keeps a decal only where there is a surface behind both of its edges. At start it copies a
 * Hidden layer from its parent. While wallCheck is set, it casts two 0.5-unit rays backwards from
 * points 0.7 units to either side and destroys itself if either ray misses.
 */
using UnityEngine;

public class DecalCheck : MonoBehaviour
{
    public bool wallCheck;

    void Start()
    {
        if (transform.parent.gameObject.layer == LayerMask.NameToLayer("Hidden"))
        {
            gameObject.layer = LayerMask.NameToLayer("Hidden");
        }
    }

    void Update()
    {
        if (wallCheck == true)
        {
            RaycastHit mRayHit;

            if (!Physics.Raycast(transform.position + (transform.right * 0.7f), -transform.forward, out mRayHit, 0.5f))
            {
                Destroy(gameObject);
            }

            if (!Physics.Raycast(transform.position + (transform.right * -0.7f), -transform.forward, out mRayHit, 0.5f))
            {
                Destroy(gameObject);
            }
        }
    }
}
