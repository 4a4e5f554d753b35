/*
 * Plays audioS when a collider with a HingeJoint enters this trigger, at a volume of the joint's
 * current force clamped to 0 to 1.5. Nothing plays until activationTime seconds after Start. Each
 * play sets load to timeToLoad, which Update lowers by one per frame, blocking replays until it
 * reaches 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class collisionSound : MonoBehaviour
{

    public AudioSource audioS;
    public float timeToLoad;
    public float activationTime;
    float load;
    public bool active;

    void Start()
    {
        StartCoroutine(Activate());
    }

    private void OnTriggerEnter(Collider other)
    {
        if(load == 0 && active && other.transform.GetComponent<HingeJoint>())
        {
            float force = other.transform.GetComponent<HingeJoint>().currentForce.magnitude;
            audioS.volume = Mathf.Clamp(force, 0, 1.5f);
            audioS.Play();
            load = timeToLoad;
        }
    }

    private void Update()
    {
        if (load > 0)
        {
            load -= 1;
        }
        else
        {
            load = 0;
        }
    }

    IEnumerator Activate()
    {
        yield return new WaitForSeconds(activationTime);
        active = true;
    }
}
