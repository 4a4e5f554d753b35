/*
 * Runs a shootable tank whose water level drains toward a target level each frame. The level
 * drives the height of child 0 and an animation frame on child 1, and below a threshold it swaps
 * child 3 for child 2. addBullet turns a hit point into a level on the same 0–100 scale, and a hit
 * below the surface lowers the target and spawns a spill. Update then carries the drop out
 * gradually.
 */
using UnityEngine;

public class FishTankScript : MonoBehaviour
{

    [Range(0,100)]
    public float waterLevel = 100;
    /// <summary>
    /// Only addBullet lowers this, and never raises it, so the level can only fall.
    /// </summary>
    private float targetWaterLevel = 100;
    private float lastWaterLevel = 100;
    private bool fishesAlive = true;
    public float sizeZ;
    public Texture2D stillWaterTex;
    public Texture2D waveWaterTex;
    public GameObject waterSpill;
    public AudioSource glassAudioS;
    public AudioSource waterSpillAudioS;

    void Start()
    {

    }

    void Update()
    {
        // The level falls by 0.3 per frame, not per second. At or below the target it snaps to the
        // target.
        if(waterLevel > targetWaterLevel)
        {
            waterLevel -= 0.3f;
        }
        else
        {
            waterLevel = targetWaterLevel;
        }
        // The fishesAlive flag makes this one-time swap happen only once, the first frame the
        // level is under 37.
        if(waterLevel < 37 && fishesAlive)
        {
            Destroy(transform.GetChild(3).gameObject);
            transform.GetChild(2).gameObject.SetActive(true);
            fishesAlive = false;
        }
        // The frame is 10 minus the tens digit, kept within 0–9. Level 100 gives 0, level 55 gives
        // 5, and level 5 gives 9.
        transform.GetChild(1).GetComponent<AnimateTexture>().overrideFrames = (int)Mathf.Clamp(10-Mathf.Floor(waterLevel/10), 0, 9);
        // Level 100 puts child 0 at z 0, and level 50 puts it at sizeZ/2.
        float newZ = (100-waterLevel)*sizeZ/100;
        transform.GetChild(0).transform.localPosition = new Vector3(transform.GetChild(0).transform.localPosition.x, transform.GetChild(0).transform.localPosition.y, newZ);
        // Comparing with last frame's level shows the wave texture and animation only while the
        // water is moving.
        if(waterLevel != lastWaterLevel)
        {
            transform.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_BaseMap", waveWaterTex);
            transform.GetChild(0).GetComponent<AnimateTexture>().enabled = true;

        }
        else
        {
            transform.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_BaseMap", stillWaterTex);
            transform.GetChild(0).GetComponent<AnimateTexture>().enabled = false;

        }
        lastWaterLevel = waterLevel;
    }
    public void addBullet(Vector3 hitPoint, Vector3 hitNormal)
    {
        glassAudioS.Play();

        // This is the inverse of the height formula in Update. Local z 0 maps to 100 and z = sizeZ
        // maps to 0.
        float pointBullet = Mathf.Clamp(100-transform.InverseTransformPoint(hitPoint).z/sizeZ*100, 0, 100);
        if(pointBullet < waterLevel)
        {
            waterSpillAudioS.Play();
            // Taking the lower of the two values keeps an earlier, deeper hole from being
            // overridden by a higher one.
            if(pointBullet < targetWaterLevel)
            {
                targetWaterLevel = pointBullet;
            }
            // The spill faces along the surface normal, turned 90° about Y, and is parented so it
            // moves with the tank.
            GameObject newSpill = Instantiate(waterSpill, hitPoint, Quaternion.LookRotation(hitNormal, Vector3.up)*Quaternion.Euler(0, 90, 0));
            newSpill.transform.parent = transform;
        }
    }


}
