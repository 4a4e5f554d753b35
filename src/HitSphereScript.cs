/*
 * Acts as a short-lived melee hit volume spawned for the Movement in mMent. It plays that
 * character's swing sound when created, stays pinned to its parent's origin, and removes itself
 * after a fixed number of frames. On its first valid contact with a hitbox, it damages the
 * opposing side's root Movement. It also spawns blood, pushes the struck part, alerts EnemyMoves,
 * and plays sounds. Player or Friend hits can also award points and raise a noise sphere, and
 * every valid hit deactivates and destroys the volume.
 */
using UnityEngine;

public class HitSphereScript : MonoBehaviour
{

    /// <summary>
    /// This counts frames, not seconds. At 0.5 per frame it reaches 0 on the 26th Update.
    /// </summary>
    private float timeToDestroy = 13;
    public Movement mMent;
    public GameObject bloodEffect;
    public int bloodSize;
    public bool active;

    // Start is called before the first frame update
    void Start()
    {
        AudioSource audioS = GetComponent<AudioSource>();
        audioS.clip = mMent.swingSound;
        // A random pitch from 0.7 to 1.2 varies repeated swings.
        audioS.pitch = Random.Range(0.7f, 1.2f);
        audioS.Play();
    }

    // Update is called once per frame
    void Update()
    {
        timeToDestroy -= 0.5f;
        if(timeToDestroy <= 0)
        {
            Destroy(gameObject);
        }
        // Resetting the local position each frame keeps the volume at its parent's origin, even
        // after physics pushes it.
        transform.localPosition = Vector3.zero;
    }

    public void OnCollisionEnter(Collision other)
    {
        if(other.transform.tag == "HitBoxHead" || other.transform.tag == "HitBoxTorso" || other.transform.tag == "HitBoxLimb")
        {
            if(mMent != null)
            {
                if(active)
                {
                    // A hit is ignored while the target's rolling value is above 0, or once the
                    // attacker's hp is 0 or less.
                    if(other.transform.root.GetComponent<Movement>().rolling <= 0 && mMent.hp > 0)
                    {
                        if (mMent.transform.tag == "Player" || mMent.transform.tag == "Friend")
                        {
                            if(other.transform.root.tag == "Enemy" || other.transform.root.tag == "NPC")
                            {
                                // The damage is a random amount between fistPower-10 and
                                // fistPower+20. A fixed 60 applies in the Enemy branch below.
                                other.transform.root.GetComponent<Movement>().hp -= Random.Range(mMent.fistPower-10, mMent.fistPower+20);
                                Instantiate(bloodEffect, other.GetContact(0).point, Quaternion.LookRotation(mMent.transform.forward));
                                Instantiate(bloodEffect, other.GetContact(0).point, Quaternion.LookRotation(mMent.transform.forward));

                                //Comprobar si el enemigo ha muerto
                                if(other.transform.root.GetComponent<Movement>())
                                {
                                    other.transform.root.GetComponent<Movement>().CheckHealth();
                                    // The pointsChecked flag keeps a kill from being scored twice
                                    // when several hits land after hp reaches 0.
                                    if(other.transform.root.GetComponent<Movement>().hp <= 0 && !other.transform.root.GetComponent<Movement>().pointsChecked)
                                    {
                                        if (mMent.transform.tag == "Player")
                                        {
                                            // A Player kill passes points*0.9 as the second
                                            // argument, and a Friend kill passes points*0.3. For
                                            // example, 100 points gives 90 or 30.
                                            mMent.dBase.AddPoints(other.transform.root.GetComponent<Movement>().points, other.transform.root.GetComponent<Movement>().points*0.9f, 1f, other.transform.root.transform.position + new Vector3(0, 4, 0));
                                        }
                                        if (mMent.transform.tag == "Friend")
                                        {
                                            mMent.dBase.AddPoints(other.transform.root.GetComponent<Movement>().points, other.transform.root.GetComponent<Movement>().points*0.3f, 1f, other.transform.root.transform.position + new Vector3(0, 4, 0));
                                        }
                                        other.transform.root.GetComponent<Movement>().pointsChecked = true;
                                    }
                                }

                                //Crear esfera de ruido
                                GameObject soundSphere = Instantiate(mMent.dBase.soundSpherePrefab, transform.position, Quaternion.Euler(0, 0, 0));
                                // The noise sphere is scaled to 20 so its trigger reaches nearby
                                // Enemy and NPC roots, which then investigate its position.
                                soundSphere.transform.localScale = new Vector3(20, 20, 20);

                                if(other.transform.GetComponent<Rigidbody>())
                                {
                                    // The impulse of 150 along the attacker's forward is applied 3
                                    // units above the struck part, which also tips it.
                                    other.transform.GetComponent<Rigidbody>().AddForceAtPosition(mMent.transform.forward*150, other.transform.position + new Vector3(0, 3, 0), ForceMode.Impulse);
                                }

                                //Ponerle en modo investigacion
                                other.transform.root.GetComponent<EnemyMoves>().StartInvestigating(mMent.transform.position);
                                other.transform.root.GetComponent<Movement>().BloodSpill(bloodSize, 2, -mMent.transform.forward);

                                // An NPC whose hitToEnemy flag is set turns into an enemy when
                                // hit.
                                if(other.transform.root.GetComponent<EnemyMoves>().hitToEnemy && other.transform.root.tag == "NPC")
                                {
                                    other.transform.root.GetComponent<EnemyMoves>().TransformIntoEnemy();
                                }
                                other.transform.root.GetComponent<EnemyMoves>().enemySpy = false;
                                // Random.Range with integers excludes the maximum, so this picks
                                // hitSound[0] or hitSound[1].
                                AudioSource.PlayClipAtPoint(mMent.hitSound[Random.Range(0, 2)], transform.position);
                                // Values 11 to 99 pass, so a surviving target cries out on 89 of
                                // every 100 hits.
                                if(Random.Range(0, 100) > 10 && other.transform.root.GetComponent<Movement>().hp > 0)
                                {
                                    AudioSource.PlayClipAtPoint(other.transform.root.GetComponent<Movement>().ouchClips[Random.Range(0, other.transform.root.GetComponent<Movement>().ouchClips.Length)], transform.position);
                                }
                                // Clearing active matters because Destroy takes effect only at the
                                // end of the frame. Without it, further contacts in the same frame
                                // could land again.
                                active = false;
                                Destroy(gameObject);
                            }
                        }
                        // Enemy attackers hit only Player or Friend roots. They award no points
                        // and make no noise sphere, and the EnemyMoves call is guarded because the
                        // target may lack that component.
                        if (mMent.transform.tag == "Enemy")
                        {
                            if(other.transform.root.tag == "Player" || other.transform.root.tag == "Friend")
                            {
                                other.transform.root.GetComponent<Movement>().hp -= 60;
                                Instantiate(bloodEffect, other.GetContact(0).point, Quaternion.LookRotation(mMent.transform.forward));
                                Instantiate(bloodEffect, other.GetContact(0).point, Quaternion.LookRotation(mMent.transform.forward));

                                //Comprobar si el enemigo ha muerto
                                if(other.transform.root.GetComponent<Movement>())
                                {
                                    other.transform.root.GetComponent<Movement>().CheckHealth();
                                }

                                if(other.transform.GetComponent<Rigidbody>())
                                {
                                    other.transform.GetComponent<Rigidbody>().AddForceAtPosition(mMent.transform.forward*150, other.transform.position + new Vector3(0, 3, 0), ForceMode.Impulse);
                                }

                                //Ponerle en modo investigacion
                                if(other.transform.root.GetComponent<EnemyMoves>())
                                {
                                    other.transform.root.GetComponent<EnemyMoves>().StartInvestigating(mMent.transform.position);
                                }
                                other.transform.root.GetComponent<Movement>().BloodSpill(bloodSize, 2, -mMent.transform.forward);
                                AudioSource.PlayClipAtPoint(mMent.hitSound[Random.Range(0, 2)], transform.position);
                                if(Random.Range(0, 100) > 10 && other.transform.root.GetComponent<Movement>().hp > 0)
                                {
                                    AudioSource.PlayClipAtPoint(other.transform.root.GetComponent<Movement>().ouchClips[Random.Range(0, other.transform.root.GetComponent<Movement>().ouchClips.Length)], transform.position);
                                }
                                active = false;
                                Destroy(gameObject);
                            }
                        }
                    }
                }
            }
        }
    }
}
