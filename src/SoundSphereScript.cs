/*
 * Sends every living Enemy or NPC root with EnemyMoves that enters this trigger to investigate the
 * sphere's centre. HitSphereScript spawns these spheres as melee noise.
 */
using UnityEngine;

public class SoundSphereScript : MonoBehaviour
{
    private void OnTriggerEnter(Collider other) {
        if(other.transform.root.gameObject.tag == "Enemy" || other.transform.root.gameObject.tag == "NPC")
        {
            if(other.transform.root.GetComponent<EnemyMoves>())
            {
                if(other.transform.root.GetComponent<Movement>().hp > 0)
                {
                    other.transform.root.GetComponent<EnemyMoves>().StartInvestigating(transform.position);
                }
            }
        }
    }
}
