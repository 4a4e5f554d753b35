/*
 * Turns the object into textured debris once hp reaches zero; other scripts cause this by lowering
 * hp or setting broken. The three arrays are read in parallel by texture index, so debrisNum and
 * debrisMass need at least as many entries as debrisTex.
 */
using UnityEngine;

public class BreakToBillboards : MonoBehaviour
{
    public float hp = 3f;
    public bool broken = false;
    public GameObject debrisPrefab;
    public Texture2D[] debrisTex;
    public int[] debrisNum;
    public float[] debrisMass;

    void Update()
    {
        if (hp <= 0)
        {
            broken = true;
        }
        if (broken == true)
        {
            for (int i = 0; i < debrisTex.Length; i++)
            {
                for (int k = 0; k < debrisNum[i]; k++)
                {
                    Vector3 randDeb = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                    GameObject newDeb = Instantiate(debrisPrefab, transform.position + randDeb, Random.rotation);
                    newDeb.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_BaseMap", debrisTex[i]);
                    newDeb.GetComponent<Rigidbody>().mass = debrisMass[i];
                    if (newDeb.GetComponent<AssignElementsToLayer>())
                    {
                        newDeb.GetComponent<AssignElementsToLayer>().DoAssign();
                    }
                }
            }
            // Destroying the object right away means the spawn loop runs on one frame only. With
            // debrisNum {3, 5}, eight pieces appear, each within one unit per axis of the centre.
            Destroy(gameObject);
        }
    }
}
