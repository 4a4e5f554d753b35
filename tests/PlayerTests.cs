using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class PlayerTests : GameTest
{
    [Fact]
    public void Job3_WMovesThePlayersAgentForwardOnAFloor()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        Host.Run(2);
        Hold(30, KeyCode.W);
        // The camera looks along (-1, -0.77, -1): W walks toward -x and -z.
        Assert.True(player.transform.position.x < -1 && player.transform.position.z < -1, player.transform.position.ToString());
        Assert.Equal(0f, player.transform.position.y, 2);
        NoScriptErrors();
    }
}
