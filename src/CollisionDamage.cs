/*
 * Deals contact damage from a moving body. On a hit it hurts characters through their root
 * Movement, breaks or wears down Destroyable objects, pushes rigidbodies and reports hits to a
 * BulletCatcher. Update can fade both the damage and the material's alpha over time. On an object
 * with a HingeJoint it only does harm while the motor's target velocity is above 25.
 */
using UnityEngine;

public class CollisionDamage : MonoBehaviour
{
    public float damageFull = 100;
    float damageNow = 100;
    public bool loseDamage;
    GameObject Ctrl;
    bool activated = true;

    void Start()  // Start is called before the first frame update
    {
        damageNow = damageFull;
        Ctrl = GameObject.Find("Ctrl");
    }

    void Update()  // Update is called once per frame
    {
        if (loseDamage == true)
        {
            // Damage falls by one per frame and alpha by 0.005 per frame. So damageFull 100
            // reaches zero after 100 frames, while a fully opaque material takes 200 frames to
            // vanish.
            damageNow = Mathf.Max(0f, damageNow - 1f);
            Color col = GetComponent<MeshRenderer>().material.GetColor("_BaseColor");

            if (col.a > 0)
            {
                col.a -= 0.005f;
            } else
            {
                col.a = 0;
            }
            GetComponent<MeshRenderer>().material.SetColor("_BaseColor", col);
        }

        if (GetComponent<HingeJoint>())
        {
            if (GetComponent<HingeJoint>().motor.targetVelocity > 25)
            {
                activated = true;
            }
            else
            {
                activated = false;
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (activated == true)
        {
            if (other.transform.root.gameObject.tag == "Player" || other.transform.root.gameObject.tag == "Enemy" || other.transform.root.gameObject.tag == "Friend" || other.transform.root.gameObject.tag == "NPC")
            {
                // Health is lowered before CheckHealth runs, so the check sees this hit. Every
                // tagged character needs a Movement on its root.
                other.transform.root.GetComponent<Movement>().hp -= damageNow;
                Instantiate(Ctrl.GetComponent<Database>().bloodEffect, other.contacts[0].point, Quaternion.LookRotation((other.transform.position - transform.position).normalized, Vector3.up));
                other.transform.root.GetComponent<Movement>().BloodSpill(40f, 2, (transform.position - other.transform.position).normalized);
                other.transform.root.GetComponent<Movement>().CheckHealth();

                // The part that was hit gets an impulse of five times this body's velocity.
                other.transform.GetComponent<Rigidbody>().AddForce(GetComponent<Rigidbody>().velocity * 5, ForceMode.Impulse);
            } else
            {
                if (other.transform.GetComponent<Rigidbody>())
                {
                    if (other.transform.parent != null && other.transform.parent.tag == "Destroyable")
                    {
                        // Hitting a piece whose parent is tagged Destroyable breaks the parent's
                        // BreakToPieces outright.
                        other.transform.parent.GetComponent<BreakToPieces>().broken = true;
                    }
                    if (other.transform.tag == "Destroyable")
                    {
                        if (other.transform.GetComponent<BreakToPieces>())
                        {
                            // Three points equals the default hp of both break scripts, so one hit
                            // breaks them unless their hp was raised.
                            other.transform.GetComponent<BreakToPieces>().hp -= 3f;
                        }
                        if (other.transform.GetComponent<BreakToBillboards>())
                        {
                            other.transform.GetComponent<BreakToBillboards>().hp -= 3f;
                        }
                    }
                   

                    other.transform.GetComponent<Rigidbody>().AddForce(GetComponent<Rigidbody>().velocity, ForceMode.Impulse);
                }

                if (other.transform.GetComponent<BulletCatcher>())
                {
                    other.transform.GetComponent<BulletCatcher>().addBullet(other.contacts[0].point, other.contacts[0].normal);
                }
            }
        }
    }
}
