/*
 * Animates a short-lived effect and removes it when a per-frame timer runs out. Each Update it
 * grows, fades its mesh colour or the TextMesh on its first child, and drifts up and then down.
 */
using UnityEngine;

public class destroyObject : MonoBehaviour
{
    public float timeToDestroy;
    public float speedOfDestroy;
    public float scalePlus;
    public float alphaMinus;

    public float upWards;
    public float upWardsSlow;
    public float downWards;
    public float downWardsSlow;

    public bool rotateOnYAxis;

    void Start()  // Blood start, random spawn rotation
    {
        if (rotateOnYAxis)
        {
            // The random whole-degree angle turns the object around its local x axis.
            transform.Rotate(new Vector3(Random.Range(0, 360), 0, 0), Space.Self);
        }
    }

    void Update()
    {
        // The check runs before the decrement, so timeToDestroy 1 with speedOfDestroy 0.1 lasts
        // about ten updates.
        if (timeToDestroy <= 0)
        {
            Destroy(gameObject);
        }
        timeToDestroy -= speedOfDestroy;

        transform.localScale += new Vector3(scalePlus, scalePlus, scalePlus);

        if (alphaMinus != 0)
        {
            if (transform.GetComponent<MeshRenderer>())
            {
                Color col = transform.GetComponent<MeshRenderer>().material.GetColor("_BaseColor");

                // Alpha only drops while it is above alphaMinus, so the fade stops just short of
                // zero.
                if (col.a > alphaMinus)
                {
                    col.a -= alphaMinus;
                    transform.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", col);
                }
            } else
            {
                Color col = transform.GetChild(0).GetComponent<TextMesh>().color;
                if (col.a > alphaMinus)
                {
                    col.a -= alphaMinus;
                    transform.GetChild(0).GetComponent<TextMesh>().color = col;
                }
            }
        }

        transform.position = new Vector3(transform.position.x, transform.position.y + upWards, transform.position.z);
        // The rise slows by upWardsSlow while upWards exceeds it, then drops by downWards each
        // frame and goes negative. For example, 0.1 with 0.02 and 0.01 runs roughly 0.08, 0.06,
        // 0.04, 0.02, 0.01, 0, and then sinks.
        if (upWards > upWardsSlow)
        {
            upWards -= upWardsSlow;
        }
        else
        {
            upWards -= downWards;
        }
    }
}
