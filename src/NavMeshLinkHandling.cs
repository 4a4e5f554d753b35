/*
 * Holds an integer area and a deactivation time, 3 by default.
 */
using UnityEngine;

public class NavMeshLinkHandling : MonoBehaviour
{
    public int linkArea;
    public float timeToDeactivate = 3f;
}
