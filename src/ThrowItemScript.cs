/*
 * Manages a throwable item's ground shadow, its throw, and an optional timed explosion. Start
 * spawns the shadow. Update shows the shadow only while the item's plane renders and no one holds
 * it, and keeps it on the ground below. Use detaches the item from its owner and launches it, and
 * it can arm the fuse that Update counts down to Explode.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowItemScript : MonoBehaviour
{
    public float upWardsAngle = 1;
    public float explosionMaxTime = 4;
    private Movement mMent;
    public GameObject shadowPrefab;
    private GameObject shadow;
    /// <summary>
    /// When this is false, a thrown item is never armed, so even an explosive one will not go off.
    /// </summary>
    public bool canBecomeActive = true;
    public bool explosive;
    public GameObject explosion;
    public float explosionTime;
    public bool activated;

    void Start()
    {
        shadow = Instantiate(shadowPrefab, transform.position, transform.rotation);
    }

    void Update()
    {
        //Hacer la sombra
        if(!GetComponent<PartsLook>().Plane.GetComponent<MeshRenderer>().enabled)
        {
            shadow.GetComponent<MeshRenderer>().enabled = false;
        }
        else
        {
            if(GetComponent<ItemScript>().itemOwner != null)
            {
                shadow.GetComponent<MeshRenderer>().enabled = false;
            }
            else
            {
                shadow.GetComponent<MeshRenderer>().enabled = true;
            }
        }
        RaycastHit hitInfo;
        // The ray reaches 11 units. If nothing is hit, the shadow keeps its last position.
        if(Physics.Raycast(transform.position, Vector3.down, out hitInfo, 11))
        {
            shadow.transform.position = hitInfo.point + new Vector3(0f, 0.1f, 0f);
        }
        if(explosive && activated)
        {
            // The fuse is counted per frame in steps of 0.2. The default max of 4 means it
            // explodes on the 21st frame after arming.
            if(explosionTime < explosionMaxTime)
            {
                explosionTime += 0.2f;
            }
            else
            {
                Explode();
            }
        }
    }
    void Explode()
    {
        Instantiate(explosion, transform.position, Quaternion.Euler(0f, 0f, 0f));
        // The shadow is a separate object, so it has to be destroyed along with the item.
        Destroy(shadow);
        Destroy(gameObject);
    }

    public bool Use()
    {
        //Item usado (lanzado en este caso)
        GameObject owner = GetComponent<ItemScript>().itemOwner;
        // Use expects the item to be held. The owner is read before this is cleared because the
        // throw direction and strength come from it.
        GetComponent<ItemScript>().itemOwner = null;
        owner.GetComponent<Movement>().thirdSlot.Remove(gameObject);

        //Soltar item
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Collider>().enabled = true;
        // The item is lifted 1.5 units before the impulse.
        transform.position = transform.position + new Vector3(0, 1.5f, 0);
        //Lanzarlo hacia delante
        GetComponent<Rigidbody>().AddForce((owner.transform.forward + owner.transform.up*upWardsAngle).normalized*(0.15f*owner.GetComponent<PlayerMoves>().powerBar), ForceMode.Impulse );

        //Si tiene la textura animada
        if(transform.GetChild(0) && transform.GetChild(0).GetComponent<AnimateTexture>())
        {
            transform.GetChild(0).GetComponent<AnimateTexture>().startActivation = true;
        }
        if(canBecomeActive)
        {
            activated = true;
        }
        // It returns true on every completed throw.
        return(true);
    }
}
