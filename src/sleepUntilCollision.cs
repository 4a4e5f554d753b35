/*
 * On any collision, makes this object's Rigidbody non-kinematic so physics moves it.
 */
using UnityEngine;

public class sleepUntilCollision : MonoBehaviour
{

    private void OnCollisionEnter(Collision col)
    {
        GetComponent<Rigidbody>().isKinematic = false;

    }
}
