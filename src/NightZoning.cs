using UnityEngine;

/// <summary>
/// A trigger zone that colours the people and items inside it with newColor.
/// </summary>
public class NightZoning : MonoBehaviour
{
    public Color newColor;

    private void OnTriggerEnter(Collider other)
    {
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
        if (other.transform.root.GetComponent<Movement>() && other.transform.root.GetComponent<Movement>().colorizingObject == gameObject)
        {
            other.transform.root.GetComponent<Movement>().colorizingObject = null;
        }
        if (other.GetComponent<ItemScript>() && other.GetComponent<ItemScript>().colorizingObject == gameObject)
        {
            other.GetComponent<ItemScript>().colorizingObject = null;
        }
    }
}
