using UnityEngine;

/// <summary>
/// The game pad's D-pad as buttons: each flag is true on the one frame it is pressed that way.
/// </summary>
public class DPadButtons : MonoBehaviour
{
    public static bool IsLeft, IsRight, IsDown;
    float lastX, lastY;

    void Update()
    {
        float x = Input.GetAxis("DPadHorizontal");
        float y = Input.GetAxis("DPadVertical");
        IsRight = x > 0.5f && lastX <= 0.5f;
        IsLeft = x < -0.5f && lastX >= -0.5f;
        IsDown = y < -0.5f && lastY >= -0.5f;
        lastX = x;
        lastY = y;
    }
}
