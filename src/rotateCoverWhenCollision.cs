/*
 * Swings the parent open about world X once a Player root enters this trigger. Start records the
 * parent's closed rotation, and Update keeps turning until the rotation relative to that rotation
 * passes a threshold.
 */
using UnityEngine;

public class rotateCoverWhenCollision : MonoBehaviour
{

    private bool opened;
    private Quaternion closedRotation;
    void Start()
    {
        closedRotation = transform.parent.transform.rotation;
    }
    void Update()
    {
        // A relative quaternion's x is sin(angle/2). With 9° steps it reads 0.588 at 72° and 0.649
        // at 81°, so the cover stops at 81°.
        if((transform.parent.transform.rotation * Quaternion.Inverse(closedRotation)).x < 0.6 && opened)
        {
            transform.parent.transform.Rotate(new Vector3(9.0f, 0, 0), Space.World);
        }
    }

    private void OnTriggerEnter(Collider other) {
        if(other.transform.root.tag == "Player")
        {
            opened = true;
        }
    }
}
