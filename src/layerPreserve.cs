/*
 * Holds one layer name string, set in the Inspector, with no behaviour.
 */
using UnityEngine;

public class layerPreserve : MonoBehaviour {

	public string layerString;

}
