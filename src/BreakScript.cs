/*
 * Swaps this object for its broken prefab, keeping the same pose and parent. This happens once a
 * Player or Enemy hierarchy hits it, or once its Rigidbody moves faster than 0.1 units per second.
 */
using UnityEngine;

public class BreakScript : MonoBehaviour
{
    public GameObject BrokenPrefab;
    public bool shouldBreak;

    void OnCollisionEnter(Collision other)
    {
        if (other.transform.root.transform.tag == "Player" || other.transform.root.transform.tag == "Enemy")
        {
            shouldBreak = true;
        }
    }

    void Update()
    {
        if (GetComponent<Rigidbody>().velocity.magnitude > 0.1f || shouldBreak == true)
        {
            GameObject gib = Instantiate(BrokenPrefab, transform.position, transform.rotation);
            gib.transform.parent = transform.parent;
            Destroy(gameObject);
        }
    }
}
