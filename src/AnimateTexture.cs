/*
 * Plays a sprite-sheet animation on the mesh's base map. The texture is shrunk to the width of one
 * frame, and its horizontal offset is stepped each frame. Start sets the scale once. Update counts
 * down an optional start delay, advances a fractional frame counter, and then loops or removes the
 * component. A non-negative overrideFrames pins one fixed frame.
 */
using UnityEngine;

public class AnimateTexture : MonoBehaviour
{
    public int framesCount = 10;
    public float speed = 0.15f;
    public bool loop = true;
    public bool destroyAtEnd = true;
    public bool activated = true;
    float iX;
    Renderer myRenderer;
    public bool startActivation = true;
    float timeToActivatePassed = 1;
    public float timeToActivate;
    float lastIndex;
    public int overrideFrames = -1;

    void Start()  // Texture animation setup
    {
        myRenderer = GetComponent<MeshRenderer>();

        if (myRenderer == null)
        {
            enabled = false;
            return;
        }

        // With framesCount 10 the scale is 0.1, so one tenth of the strip shows at a time.
        myRenderer.material.SetTextureScale("_BaseMap", new Vector2(1f / framesCount, 1));
    }

    void Update()  // Update is called once per frame
    {
        if (activated == false && startActivation == true)
        {
            if (timeToActivatePassed > 0)
            {
                // The countdown falls by timeToActivate per Update, not per second, so with a
                // value of zero the animation never activates.
                timeToActivatePassed -= timeToActivate;
            } else
            {
                activated = true;
            }
        }

        if (activated == true)
        {
            if (lastIndex < framesCount - 1)
            {
                // The counter steps by speed each Update. With speed 0.15 and 10 frames it takes
                // about 60 updates to pass frame 9, and a counter of 3.0 gives offset 0.3.
                lastIndex += speed;

                int frame = (int)Mathf.Floor(lastIndex);
                {
                    Vector2 frameOffset = new Vector2(0, 0);
                    if (frame > 0)
                    {
                        frameOffset = new Vector2((float)frame / framesCount, 0);
                    }
                    iX = iX + 1;
                    myRenderer.material.SetTextureOffset("_BaseMap", frameOffset);
                }
            }
            else
            {
                if (loop == false)
                {
                    if (destroyAtEnd == true)
                    {
                        // Removes only this component, so the object keeps showing its last frame.
                        Destroy(GetComponent<AnimateTexture>());
                    }
                }
                else
                {
                    lastIndex = 0;
                }
            }
        }

        // This runs after the animation step, so the override wins every frame.
        if (overrideFrames > -1)
        {
            Vector2 overrideOffset = new Vector2((float)overrideFrames / framesCount, 0);
            myRenderer.material.SetTextureOffset("_BaseMap", overrideOffset);
        }
    }
}
