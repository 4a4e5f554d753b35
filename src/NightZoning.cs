/*
 * Colours whoever enters this trigger. On entry, a person's root Movement or the collider's own
 * ItemScript gets this zone as its colorizingObject. On exit, that link is cleared only while it
 * still points at this zone, so a later zone's claim is kept.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger zone that colours the people and items inside it with newColor.
/// </summary>
public class NightZoning : MonoBehaviour
{
    public Color newColor;
    /// <summary>
    /// Colliders now in the zone; the null check in OnTriggerExit skips entries whose collider was
    /// destroyed while inside.
    /// </summary>
    List<Collider> inside = new List<Collider>();

    private void OnTriggerEnter(Collider other)
    {
        inside.Add(other);
        if (other.transform.root.GetComponent<Movement>())
        {
            other.transform.root.GetComponent<Movement>().colorizingObject = gameObject;
        }
        if (other.GetComponent<ItemScript>())
        {
            other.GetComponent<ItemScript>().colorizingObject = gameObject;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        inside.Remove(other);
        // A person leaves with the last of its colliders.
        if (other.transform.root.GetComponent<Movement>() && other.transform.root.GetComponent<Movement>().colorizingObject == gameObject
            && !inside.Exists(c => c != null && c.transform.root == other.transform.root))
        {
            other.transform.root.GetComponent<Movement>().colorizingObject = null;
        }
        if (other.GetComponent<ItemScript>() && other.GetComponent<ItemScript>().colorizingObject == gameObject)
        {
            other.GetComponent<ItemScript>().colorizingObject = null;
        }
    }
}
