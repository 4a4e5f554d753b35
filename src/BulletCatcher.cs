/*
 * Handles bullet hits on this object. A FishTankScript on the same object gets each hit passed on,
 * because Start caches whether one exists before any hit arrives. Otherwise a destroyable object
 * breaks on its first hit, and every other hit only has its point recorded.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletCatcher : MonoBehaviour 
{
   public List<Vector3> bulletPos;
   public bool destroyable;
   public bool destroyOnlyCollider;
   public Material destroyNewMaterial;
   public AudioClip destroyAudioClip;
   public GameObject destroyableEffect;
    private bool fishTank;
    /// <summary>
    /// Set on the first breaking hit; after that, hits fall to the else branch and are recorded
    /// instead.
    /// </summary>
    private bool destroyed;

    private void Start()
    {
        if (GetComponent<FishTankScript>())
        {
            fishTank = true;
        }
    }

    public void addBullet(Vector3 hitPoint, Vector3 hitNormal) 
   {
        if (fishTank)
        {
            // The return keeps fish-tank hits out of both the break logic and bulletPos.
            GetComponent<FishTankScript>().addBullet(hitPoint, hitNormal); return;
        }
        if (destroyable && !destroyed)
        {
            destroyed = true;
            if(destroyableEffect != null)
            {
                Instantiate<GameObject>(destroyableEffect, transform.position, transform.rotation);
            }
            if (destroyAudioClip != null)
            {
                AudioSource.PlayClipAtPoint(destroyAudioClip, transform.position);
            }
            // Removing only the collider leaves the object visible.
            if (destroyOnlyCollider) 
            {
                if (GetComponent<Collider>())
                {
                    Destroy(GetComponent<Collider>());
                }
                if (destroyNewMaterial != null) { GetComponent<MeshRenderer>().material = destroyNewMaterial; }
                
            }
            else
            {
                Destroy(gameObject);
            }
            
        }
        else
        {
            // Only the point is stored; hitNormal is dropped.
            bulletPos.Add(hitPoint);
        }
    }
}
