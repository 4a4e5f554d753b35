/*
 * Spins the object in place about world up, 0.6 degrees per frame.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class displayRotation : MonoBehaviour {
    private void Update() {
        transform.RotateAround(transform.position, Vector3.up, 0.6f);
    }
}
