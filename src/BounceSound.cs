/*
 * Plays a collision sound on this object's AudioSource, picking one of two clips by the tag of
 * what it hit and setting the volume from its own speed. Objects with an ItemScript stay silent
 * while they have an owner and when they strike any of the three hitbox tags. Objects without one
 * play on every collision.
 */
using UnityEngine;

public class BounceSound : MonoBehaviour
{

    public AudioSource audioS;
    public AudioClip bounce0;
    public AudioClip bounce1;
    public string bounceTag1;

    void OnCollisionEnter(Collision other)
    {
        if(GetComponent<ItemScript>())
        {
            if(GetComponent<ItemScript>().itemOwner == null && other.transform.tag != "HitBoxTorso" && other.transform.tag != "HitBoxHead" && other.transform.tag != "HitBoxLimb")
            {
                // Only a tag equal to bounceTag1 selects bounce1; every other surface uses
                // bounce0.
                if(other.transform.tag == bounceTag1)
                {
                    audioS.clip = bounce1;
                }
                else
                {
                    audioS.clip = bounce0;
                }
                // Volume is speed squared over 225, capped at 1. Speeds under 3 give silence. For
                // example, speed 10 gives 100/225, about 0.44, and any speed of 15 or more gives
                // full volume.
                float volumeModifier = GetComponent<Rigidbody>().velocity.magnitude;
                if(volumeModifier < 3)
                {
                    volumeModifier = 0;
                }
                audioS.volume = Mathf.Clamp(((volumeModifier*volumeModifier)/225), 0, 1);
                audioS.PlayOneShot(audioS.clip);
            }
        }
        else
        {
            if(other.transform.tag == bounceTag1)
            {
                audioS.clip = bounce1;
            }
            else
            {
                audioS.clip = bounce0;
            }
            float volumeModifier = GetComponent<Rigidbody>().velocity.magnitude;
            if(volumeModifier < 3)
            {
                volumeModifier = 0;
            }
            audioS.volume = Mathf.Clamp(((volumeModifier*volumeModifier)/225), 0, 1);
            audioS.PlayOneShot(audioS.clip);
        }
    }
}
