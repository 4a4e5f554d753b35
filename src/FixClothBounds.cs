/*
 * Caches the SkinnedMeshRenderers on this object and its active children in Awake, then after each
 * camera render resets every one's local bounds to a 0.2-unit cube at its origin.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class FixClothBounds : MonoBehaviour {
    SkinnedMeshRenderer[] Renderers;

    void Awake() {
        Renderers = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
    }

    void OnRenderObject() {
        foreach (SkinnedMeshRenderer Renderer in Renderers) {
            Renderer.localBounds = new Bounds(Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f));
        }
    }
}
