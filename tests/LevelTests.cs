using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void Job1_StartingTheSceneBuildsAMultiFloorLevel()
    {
        scene = SampleScene.Build();
        MapGenerator map = scene.ctrl.GetComponent<MapGenerator>();
        Database db = scene.dBase;

        Assert.True(map.roomsNumber > 1);
        Assert.Equal(0, map.roomLevel[0]);
        Transform[] parts = db.levels.SelectMany(l => l.GetComponentsInChildren<Transform>()).ToArray();
        Transform[] floors = parts.Where(t => t.tag == "Floor").ToArray();
        Assert.NotEmpty(floors);
        // Every room cell has its floor tile with a texture; tiles over open cells have none.
        int roomCells = map.floorPresent.Cast<int>().Count(v => v == 1 || v == 2);
        Assert.Equal(roomCells, floors.Count(f => f.GetComponent<MeshRenderer>().material.GetTexture("Texture2D_36FCD54E") != null));
        Assert.Contains(db.levels[0].GetComponentsInChildren<Transform>(), t => t.tag == "Wall");
        Assert.Equal(map.doorwayType.Count(t => t == 1), parts.Count(t => t.name == "Door"));
        Assert.Equal(map.stairsStart.Count, parts.Count(t => t.name == "Stairs"));

        Assert.NotNull(db.player);
        Assert.Equal(map.physVector(map.mainStart), db.player.transform.position);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Enemy"));
        Host.Run(5);
        NoScriptErrors();
    }
}
