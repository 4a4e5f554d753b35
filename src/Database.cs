/*
 * Holds the scene's shared references, prefabs and layer masks for other scripts to read, and
 * keeps the score. AddPoints adds points plus bonus to the total and combo to the running combo.
 * When a points-text prefab is set, it also spawns one at the given position showing the gain
 * rounded up.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's shared settings and references, on the object named "Ctrl".
/// </summary>
public class Database : MonoBehaviour
{
    [Header("Scene")]
    public GameObject player;
    public GameObject dialogueBar;
    public GameObject[] levels;
    public List<GameObject> EnemyWaypoints;
    public Color mainLevelColor = Color.white;
    public bool playIntroAtStart;
    public bool introOn;

    [Header("Prefabs")]
    public GameObject soundSpherePrefab;
    public GameObject bloodEffect;
    public GameObject bloodPlane;
    public GameObject bloodPlaneVertical;
    public GameObject fastNightZonePrefab;
    public GameObject pointsTextPrefab;
    public Texture2D[] bloodPlaneTexture;
    public Texture2D[] bloodPlaneTextureWall;

    [Header("Layer masks")]
    public LayerMask bloodCheckLayers;
    public LayerMask enemySeeExLayers;
    public LayerMask friendSeeExLayers;
    public LayerMask bodySeeExLayers;
    public LayerMask playerShootExLayers;
    public LayerMask enemyShootExLayers;

    [Header("Points")]
    public float points;
    public float pointsCombo;

    public void AddPoints(float newPoints, float bonus, float combo, Vector3 position)
    {
        points += newPoints + bonus;
        pointsCombo += combo;
        if (pointsTextPrefab != null)
        {
            GameObject text = Instantiate(pointsTextPrefab, position, Quaternion.Euler(0, 0, 0));
            // For example, newPoints 12.3 and bonus 5 add 17.3 to points and show "+18". The text
            // sits on the spawned object's first child, so the prefab must have a child with a
            // TextMesh there.
            text.transform.GetChild(0).GetComponent<TextMesh>().text = "+" + Mathf.Ceil(newPoints + bonus);
        }
    }
}
