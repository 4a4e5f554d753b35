/*
 * Turns the plane each frame. The normal type aligns it with the camera's view turned 90 degrees
 * about x, the flat type aims it along this object's forward with world up, and any other type
 * leaves it alone.
 */
using UnityEngine;

public class SimpleBilloards : MonoBehaviour
{
    public GameObject Plane;
    public string billboardType = "flat";

    void Update()
    {
        if (billboardType == "normal")
        {
            Plane.transform.forward = Quaternion.Euler(90, 0, 0) * Camera.main.transform.forward;
        }
        if (billboardType == "flat")
        {
            Plane.transform.rotation = Quaternion.LookRotation(transform.forward, new Vector3(0, 1, 0));
        }
    }
}
