/*
 * After a delay, reparents this object under one of the level objects held by the Ctrl object's
 * Database, chosen by its height. It runs at start or when another script calls DoAssign; the
 * break scripts do this for freed pieces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssignElementsToLayer : MonoBehaviour
{
    public float time = 2;
    public bool assignAtStart = true;

    void Start()
    {
        if (assignAtStart == true)
        {
            StartCoroutine(Assign());
        }
    }

    public void DoAssign()
    {
        StartCoroutine(Assign());
    }

    IEnumerator Assign()
    {
        yield return new WaitForSeconds(time);
        Database dBase = GameObject.Find("Ctrl").GetComponent<Database>();

        // Below y 7 the parent is levels[0], from 7 to 15 it is levels[1], and from 15 to 22 it is
        // levels[2]. At 22 or above the parent stays as it was, and y 10 lands on levels[1].
        if (transform.position.y < 7)
        {
            transform.parent = dBase.levels[0].transform;
        }
        if (transform.position.y >= 7 && transform.position.y < 15)
        {
            transform.parent = dBase.levels[1].transform;
        }
        if (transform.position.y >= 15 && transform.position.y < 22)
        {
            transform.parent = dBase.levels[2].transform;
        }
    }
}
