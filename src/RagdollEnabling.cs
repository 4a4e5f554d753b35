/*
 * Sets every Rigidbody on this object and its children kinematic at start; SetRagdoll(false) frees
 * them and disables the Animator.
 */
using UnityEngine;

public class RagdollEnabling : MonoBehaviour
{
    void Start()
    {
        SetRagdoll(true);
    }

    public void SetRagdoll(bool newValue)
    {
        Rigidbody[] childrenRigids = GetComponentsInChildren<Rigidbody>();
        foreach(Rigidbody rB in childrenRigids)
        {
            rB.isKinematic = newValue;
        }
        if (!newValue) { transform.GetComponent<Animator>().enabled = false; }
    }
}
