/*
 * Destroys the object once its ParticleSystem is no longer alive. An object with no ParticleSystem
 * is never removed by this script.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
    ParticleSystem ps;
    public void Start()  // Particle system start, find it
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void Update()  // destroy them
    {
        if (ps)
        {
            if (!ps.IsAlive())
            {
                Destroy(gameObject);
            }
        }
    }
}
