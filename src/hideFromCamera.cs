/*
 * While this renderer is seen by any camera, puts this object and its direct children on the
 * Hidden layer when the Player-tagged object is within 6 units of the parent, and on Default
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class hideFromCamera : MonoBehaviour {
    GameObject Player;

    Renderer m_Renderer;
    void Start() {
        Player = GameObject.FindWithTag("Player");
        m_Renderer = GetComponent<Renderer>();
    }

    void Update() {
        // When no camera sees the renderer, the layers keep whatever was last set.
        if (m_Renderer.isVisible) {
            if (Vector3.Distance(Player.transform.position, transform.parent.transform.position) < 6) {
                gameObject.layer = LayerMask.NameToLayer("Hidden");
                foreach (Transform child in transform) {
                    child.gameObject.layer = LayerMask.NameToLayer("Hidden");
                }
            } else {
                gameObject.layer = LayerMask.NameToLayer("Default");
                foreach (Transform child in transform) {
                    child.gameObject.layer = LayerMask.NameToLayer("Default");
                }
            }
        }
    }
}
