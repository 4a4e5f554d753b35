/*
 * Breaks a compound object into its physics pieces. Start collects every Rigidbody in the
 * hierarchy, including the root's own, and can switch off the piece colliders so the whole acts as
 * one body. When hp reaches zero or broken is set, each piece is freed, optional debris is
 * spawned, and the root is destroyed.
 */
using UnityEngine;

public class BreakToPieces : MonoBehaviour
{
    public float hp = 3;
    public bool broken = false;
    Rigidbody[] childRigidbodies;
    public bool disableCollidersInChildren;
    public GameObject objectToDestroy;
    public int debrisNumber;
    public GameObject debrisObject;
    public Vector3 debrisOffset; 
    public float debrisRandomOffset; 

    void Start()
    {
        childRigidbodies = GetComponentsInChildren<Rigidbody>();

        if (disableCollidersInChildren == true)
        {
            for (int i = 0; i < childRigidbodies.Length; i++)
            {
                if (childRigidbodies[i] != GetComponent<Rigidbody>())
                {
                    childRigidbodies[i].GetComponent<Collider>().enabled = false;
                }
            }
        }
    }

    void Update()
    {
        if (hp <= 0)
        {
            broken = true;
        }
        if (broken == true)
        {
            for (int i = 0; i < childRigidbodies.Length; i++)
            {
                childRigidbodies[i].isKinematic = false;
                // Each piece is unparented before the root is destroyed; without this, destroying
                // the root would take its children with it.
                childRigidbodies[i].transform.parent = null;
                childRigidbodies[i].constraints = RigidbodyConstraints.None;
                childRigidbodies[i].GetComponent<Collider>().enabled = true;
                childRigidbodies[i].useGravity = true;

                if (childRigidbodies[i].GetComponent<AssignElementsToLayer>())
                {
                    childRigidbodies[i].GetComponent<AssignElementsToLayer>().DoAssign();
                }
            }

            if (objectToDestroy != null)
            {
                Destroy(objectToDestroy);
            }

            if (debrisNumber > 0)
            {
                for (int i = 0; i < debrisNumber; i++)
                {
                    // Each axis gets an offset between 0 and debrisRandomOffset, so debris
                    // scatters only toward the positive axes from the position plus debrisOffset.
                    Vector3 randDeb = new Vector3(Random.Range(0, debrisRandomOffset), Random.Range(0, debrisRandomOffset), Random.Range(0, debrisRandomOffset));
                    Instantiate(debrisObject, transform.position + debrisOffset + randDeb, Random.rotation);
                }
            }

            Destroy(gameObject);
        }
    }
}
