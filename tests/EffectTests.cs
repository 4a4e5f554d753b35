using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
    [Fact]
    public void Job30_DisplayTurnsAboutWorldUpEachFrame()
    {
        GameObject display = new GameObject("Display");
        display.AddComponent<displayRotation>();
        Host.Run(10);
        Assert.Equal(6f, display.transform.eulerAngles.y, 3);
    }
}
