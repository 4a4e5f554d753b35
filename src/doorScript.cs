/*
 * On touching a collider tagged Wall, WallBottom or Floor, stops all further collisions between
 * that collider and this object's collider. When the touched object's root is tagged Wall or
 * WallBottom, the touched collider also stops colliding with the root's collider.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class doorScript : MonoBehaviour {
    void OnCollisionEnter(Collision col) {
        if (col.gameObject.transform.tag == "Wall" || col.gameObject.transform.tag == "WallBottom" || col.gameObject.transform.tag == "Floor") {
            Physics.IgnoreCollision(col.gameObject.GetComponent<Collider>(), GetComponent<Collider>());
            if (col.gameObject.transform.root.tag != null) {
                if (col.gameObject.transform.root.tag == "WallBottom" || col.gameObject.transform.root.tag == "Wall") {
                    Physics.IgnoreCollision(col.gameObject.GetComponent<Collider>(), col.gameObject.transform.root.GetComponent<Collider>());
                }
            }
        }
    }
}
