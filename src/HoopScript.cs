/*
 * Deforms a hoop mesh while a tagged Item is inside its trigger. Start caches the original
 * vertices, and the trigger callbacks toggle ballInside. Each Update either pushes some of the
 * vertices outward by a slowly growing amount or eases every vertex back toward the cached shape.
 */
using UnityEngine;

public class HoopScript : MonoBehaviour
{

    private Vector3[] verticesMain;
    private bool ballInside;
    private float change;

    void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        verticesMain = mesh.vertices;
    }

    void Update()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = mesh.vertices;
        if(ballInside)
        {
            // The change grows by 0.0003 per frame and reaches its 0.6 cap after 2000 frames.
            if(change < 0.6f)
            {
                change += 0.0003f;
            }
            else
            {
                change = 0.6f;
            }
        }
        for(int i = 0; i < vertices.Length; i++)
        {
            if(ballInside)
            {
                // Only vertices with original z below -0.02 move. At the cap they shift by (0,
                // 0.0036, 0.012) from the cached position.
                if(verticesMain[i].z < -0.02f)
                {
                    vertices[i] = verticesMain[i] + new Vector3(0,change*0.006f,change*0.02f);
                }
            }
            else
            {
                // When no item is inside, the change resets, and each frame moves every vertex
                // halfway back to its cached position.
                change = 0f;
                vertices[i] = Vector3.Lerp(vertices[i], verticesMain[i], 0.5f);
            }
        }
        mesh.vertices = vertices;
    }
    private void OnTriggerEnter(Collider other) {
        // Only colliders tagged Item affect the hoop. Any Item leaving clears the flag.
        if(other.tag == "Item")
        {
            ballInside = true;
        }
    }
    private void OnTriggerExit(Collider other) {
        if(other.tag == "Item")
        {
            ballInside = false;
        }
    }
}
