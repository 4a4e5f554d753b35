/*
 * A short-lived trigger that writes into the material of each MeshRenderer it overlaps. On entry
 * it writes its position and moreLight, and sets Vector1_90513977 to 1. While the overlap lasts it
 * lowers that value by 0.1 per physics step, and on exit it zeroes it. A write is skipped when the
 * material lacks that property.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class FlashMakerScript : MonoBehaviour {
    /// <summary>
    /// alive drops by 0.05 per rendered frame, not per second, so the object is destroyed after
    /// about 20 frames whatever the frame rate.
    /// </summary>
    private float alive = 1;
    public int moreLight = 0;
    void Update() {
        alive -= 0.05f;
        if (alive <= 0) {
            Destroy(this.gameObject);
        }
    }

    private void OnTriggerEnter(Collider col) {
        // Renderer.material gives the renderer its own material instance, so these writes reach
        // only the touched object.
        if (col.GetComponent<MeshRenderer>()) {
            if (col.transform.GetComponent<MeshRenderer>().material.HasProperty("Vector3_343CD1E6")) {
                col.transform.GetComponent<MeshRenderer>().material.SetVector("Vector3_343CD1E6", transform.position);
            }
            if (col.transform.GetComponent<MeshRenderer>().material.HasProperty("Vector1_90513977")) {
                col.transform.GetComponent<MeshRenderer>().material.SetFloat("Vector1_90513977", 1);
            }
            if (col.transform.GetComponent<MeshRenderer>().material.HasProperty("Boolean_CD6B6313")) {
                col.transform.GetComponent<MeshRenderer>().material.SetInt("Boolean_CD6B6313", moreLight);
            }
        }
    }

    private void OnTriggerStay(Collider col) {
        if (col.GetComponent<MeshRenderer>()) {
            if (col.transform.GetComponent<MeshRenderer>().material.HasProperty("Vector1_90513977")) {
                float light = col.transform.GetComponent<MeshRenderer>().material.GetFloat("Vector1_90513977");
                // Clamping at 0 keeps the value from going negative: from 1 it reaches 0 in about
                // ten steps, and 0.05 becomes 0 rather than -0.05.
                if (light >= 0.1f) {
                    col.transform.GetComponent<MeshRenderer>().material.SetFloat("Vector1_90513977", light - 0.1f);
                } else {
                    col.transform.GetComponent<MeshRenderer>().material.SetFloat("Vector1_90513977", 0f);
                }
            }
        }
    }

    private void OnTriggerExit(Collider col) {
        if (col.GetComponent<MeshRenderer>()) {
            if (col.transform.GetComponent<MeshRenderer>().material.HasProperty("Vector1_90513977")) {
                col.transform.GetComponent<MeshRenderer>().material.SetFloat("Vector1_90513977", 0f);
            }
        }
    }
}
