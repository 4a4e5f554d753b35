/*
 * Sets visibleByCam on the root's Movement component as this object's renderer enters or leaves a
 * camera's view.
 */
using UnityEngine;

public class RootVisibleByCamera : MonoBehaviour
{
    Movement mainMov;
    void Start()
    {
        mainMov = transform.root.GetComponent<Movement>();
    }

    private void OnBecameVisible()
    {
        mainMov.visibleByCam = true;
    }

    private void OnBecameInvisible()
    {
        mainMov.visibleByCam = false;
    }
}
