/*
 * Makes a flat sprite plane face the camera and picks a texture by the angle the camera views the
 * object from. RotatePlane turns the plane toward the camera with chosen axes locked. ChangeFrames
 * picks a texture from one of four direction tables, and ChangeLook shows the first texture. For a
 * character part, this only runs while the root Movement reports visibleByCam, and only such parts
 * fall back to ChangeLook.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PartsLook : MonoBehaviour
{
    public GameObject Plane;
    GameObject mainCam;
    public bool rotationChange;
    public bool simpleCamRot;
    public bool framesChange;
    public int dirType; // 0 - directions, 1 - simpleDirections, 2 - directionsRotated, 3 - simpleDirections2
    public Texture2D[] frames;
    public bool xAxisCanRot;
    public bool yAxisCanRot;
    public bool zAxisCanRot;
    public Vector3 rotationDiffrence;
    public Vector3 bonusRotationDiffrence;
    public bool personRoot;
    /// <summary>
    /// Starts at 100, an index no table reaches, so the first ChangeFrames call always sets a
    /// texture.
    /// </summary>
    int shownFrame = 100;

    void Start()
    {
        mainCam = Camera.main.gameObject;
    }

    void Update()
    {
        if (personRoot == true)
        {
            if (transform.root.GetComponent<Movement>().visibleByCam == true)
            {
                if (rotationChange == true)
                {
                    RotatePlane();
                }

                if (framesChange == true)
                {
                    ChangeFrames(false);
                }
                else
                {
                    ChangeLook();
                }
            }
        }
        else
        {
            if (rotationChange == true)
            {
                RotatePlane();
            }

            if (framesChange == true)
            {
                ChangeFrames(false);
            }
        }
    }

    void RotatePlane()
    {
        // This is the camera position in this object's local space. Zeroing a locked axis keeps
        // the plane turning only around the other axes.
        Vector3 targetDir = transform.InverseTransformPoint(mainCam.transform.position);

        if (xAxisCanRot == false)
        {
            targetDir.x = 0;
        }
        if (yAxisCanRot == false)
        {
            targetDir.y = 0;
        }
        if (zAxisCanRot == false)
        {
            targetDir.z = 0;
        }

        // With z locked, the plane flips 180 degrees on x when the camera is on the +x side. With
        // x locked, the side of z sets both z and x, which overrides x when both axes are locked.
        // For example, with z locked and the camera at local (2, 1, 0), targetDir is (2, 1, 0) and
        // the bonus x is 180.
        if (zAxisCanRot == false)
        {
            if (targetDir.x >= 0)
            {
                bonusRotationDiffrence.x = 180;
            }
            else
            {
                bonusRotationDiffrence.x = 0;
            }
        }
        if (xAxisCanRot == false)
        {
            if (targetDir.z >= 0)
            {
                bonusRotationDiffrence.z = 0;
                bonusRotationDiffrence.x = 180;
            }
            else
            {
                bonusRotationDiffrence.z = 180;
                bonusRotationDiffrence.x = 0;
            }
        }

        if (simpleCamRot == true)
        {
            // Simple mode aligns the plane with the camera's view direction, turned by
            // rotationDiffrence, instead of aiming at the camera position.
            Plane.transform.forward = Quaternion.Euler(rotationDiffrence) * mainCam.transform.forward;
        }
        else
        {
            Plane.transform.localRotation = Quaternion.LookRotation(targetDir) * Quaternion.Euler(rotationDiffrence + bonusRotationDiffrence);
        }
    }

    /// <summary>
    /// Eighteen local view directions: six around the horizontal, six tilted up and six tilted
    /// down. Each index selects the texture at the same index in frames.
    /// </summary>
    Vector3[] _directions = new Vector3[18]
                                        {
                                            new Vector3(1f, 0f, 0.6f),
                                            new Vector3(0f, 0f, 1f),
                                            new Vector3(-1f, 0f, 0.6f),
                                            new Vector3(-1f, 0f, -0.6f),
                                            new Vector3(0f, 0f, -1f),
                                            new Vector3(1f, 0f, -0.6f),

                                            new Vector3(0.6f, 0.6f, 0.6f),
                                            new Vector3(0f, 0.8f, 0.6f),
                                            new Vector3(-0.6f, 0.6f, 0.6f),
                                            new Vector3(-0.6f, 0.6f, -0.6f),
                                            new Vector3(0f, 0.8f, -0.6f),
                                            new Vector3(0.6f, 0.6f, -0.6f),
                                            
                                            new Vector3(0.6f, -0.6f, 0.6f),
                                            new Vector3(0f, -0.8f, 0.6f),
                                            new Vector3(-0.6f, -0.6f, 0.6f),
                                            new Vector3(-0.6f, -0.6f, -0.6f),
                                            new Vector3(0f, -0.8f, -0.6f),
                                            new Vector3(0.6f, -0.6f, -0.6f)

                                        };

    /// <summary>
    /// Only the horizontal ring of six.
    /// </summary>
    Vector3[] _simpleDirections = new Vector3[6]
                                        {
                                            new Vector3(1f, 0f, 0.6f),
                                            new Vector3(0f, 0f, 1f),
                                            new Vector3(-1f, 0f, 0.6f),
                                            new Vector3(-1f, 0f, -0.6f),
                                            new Vector3(0f, 0f, -1f),
                                            new Vector3(1f, 0f, -0.6f)
                                        };

    /// <summary>
    /// Like the full table, but the ring lies in the XY plane and the tilted sets lean toward +z
    /// and -z.
    /// </summary>
    Vector3[] _directionsRotated = new Vector3[18]
{
                                            new Vector3(-1f, 0.6f, 0f),
                                            new Vector3(0f, 1f, 0f),
                                            new Vector3(1f, 0.6f, 0f),
                                            new Vector3(1f, -0.6f, 0f),
                                            new Vector3(0f, -1f, 0f),
                                            new Vector3(-1f, -0.6f, 0f),
                                            
                                            new Vector3(-0.6f, 0.6f, 0.6f),
                                            new Vector3(0f, 0.6f, 0.8f),
                                            new Vector3(0.6f, 0.6f, 0.6f),
                                            new Vector3(0.6f, -0.6f, 0.6f),
                                            new Vector3(0f, -0.6f, 0.8f),
                                            new Vector3(-0.6f, -0.6f, 0.6f),
 
                                            new Vector3(-0.6f, 0.6f, -0.6f),
                                            new Vector3(0f, 0.6f, -0.8f),
                                            new Vector3(0.6f, 0.6f, -0.6f),
                                            new Vector3(0.6f, -0.6f, -0.6f),
                                            new Vector3(0f, -0.6f, -0.8f),
                                            new Vector3(-0.6f, -0.6f, -0.6f)
};

    /// <summary>
    /// Six directions in the YZ plane.
    /// </summary>
    Vector3[] _simpleDirections2 = new Vector3[6]
                                        {
                                            new Vector3(0f, 1f, 0.6f),
                                            new Vector3(0f, 0f, 1f),
                                            new Vector3(0f, -1f, 0.6f),
                                            new Vector3(0f, -1f, -0.6f),
                                            new Vector3(0f, 0f, -1f),
                                            new Vector3(0f, 1f, -0.6f)
                                        };

    void ChangeFrames(bool firstFrame)  // changes frames, depending on normalized direction
    {
        // Any other dirType leaves the table empty, so the index stays 0 and the first texture
        // shows.
        Vector3[] _directionsType = new Vector3[0];
        if (dirType == 0)
        {
            _directionsType = _directions;
        }
        if (dirType == 1)
        {
            _directionsType = _simpleDirections;
        }
        if (dirType == 2)
        {
            _directionsType = _directionsRotated;
        }
        if (dirType == 3)
        {
            _directionsType = _simpleDirections2;
        }

        // frames needs at least as many textures as the chosen table has entries.
        int directionIndex = GetDirectionIndex(Camera.main.transform.position - transform.position, gameObject, _directionsType);
        // The material is only changed when the chosen index differs from the one shown.
        if (directionIndex != shownFrame)
        {
            Plane.GetComponent<MeshRenderer>().material.SetTexture("_BaseMap", frames[directionIndex]);
            shownFrame = directionIndex;
        }
    }

    void ChangeLook()
    {
        if (frames.Length != 0)
        {
            Plane.GetComponent<MeshRenderer>().material.SetTexture("_BaseMap", frames[0]);
        }
    }

    /// <summary>
    /// Returns the table index whose vector, turned into world space by this object's rotation, has
    /// the largest dot product with the direction to the camera; on a tie the earliest index is
    /// kept. The table vectors are not normalized, so their lengths weight the choice. With the
    /// simple table and the camera at distance d along local +z, entry 1 scores d against 0.6d for
    /// entries 0 and 2, so index 1 wins.
    /// </summary>
    int GetDirectionIndex(Vector3 direction, GameObject dirObj, Vector3[] _directionsType)
    {
        int index = 0;
        float bestDot = Mathf.NegativeInfinity;
        for (int i = 0; i < _directionsType.Length; i++)
        {
            float cos = Vector3.Dot(direction, transform.rotation * _directionsType[i]);
            if (cos > bestDot)
            {
                index = i;
                bestDot = cos;
            }
        }
        return index;
    }
}
