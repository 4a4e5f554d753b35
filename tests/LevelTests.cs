/*
 * Checks level generation by comparing MapGenerator's grid data with the objects it spawns. The
 * first test builds the full SampleScene, then checks the spawned floors, walls, doors, stairs,
 * player, enemies and waypoints against that data. It then lets enemies patrol and walks the
 * player over a stair with held keys. The second test runs RandomMapGen alone with a floor and a
 * wall prefab and counts the clones. The third checks that generated rooms fit the grid without
 * overlapping and that every doorway joins two adjacent floor cells.
 */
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
        // No intro: its dialogue would stop the player's walk.
        db.playIntroAtStart = false;

        Assert.True(map.roomsNumber > 1);
        Assert.Equal(0, map.roomLevel[0]);
        Transform[] parts = db.levels.SelectMany(l => l.GetComponentsInChildren<Transform>()).ToArray();
        Transform[] floors = parts.Where(t => t.tag == "Floor").ToArray();
        Assert.NotEmpty(floors);
        // Every room cell has its floor tile with a texture; tiles over open cells have none.
        int roomCells = map.floorPresent.Cast<int>().Count(v => v == 1 || v == 2);
        // Only tiles whose material has a texture under that shader property are counted, so the
        // match fails if an open cell's tile gets a texture or a room tile lacks one.
        Assert.Equal(roomCells, floors.Count(f => f.GetComponent<MeshRenderer>().material.GetTexture("Texture2D_36FCD54E") != null));
        Assert.Contains(db.levels[0].GetComponentsInChildren<Transform>(), t => t.tag == "Wall");
        // Only doorways with doorwayType 1 get a door, so their count must equal the number of
        // "Door(Clone)" objects.
        Assert.Equal(map.doorwayType.Count(t => t == 1), parts.Count(t => t.name == "Door(Clone)"));
        // Each door stands in its doorway's gap: no wall half within a unit of it on its floor.
        Vector3[] doors = parts.Where(t => t.name == "Door(Clone)").Select(t => t.position).ToArray();
        // A wall piece counts as blocking a door when it sits at the door's height (within 0.01)
        // and less than one unit away horizontally.
        Assert.DoesNotContain(parts.Where(t => t.name == "Wall(Clone)"), w => doors.Any(d => Mathf.Abs(w.position.y - d.y) < 0.01f
            && new Vector2(w.position.x - d.x, w.position.z - d.z).magnitude < 1));
        // Each stairsStart entry spawns exactly one stairs object.
        Assert.Equal(map.stairsStart.Count, parts.Count(t => t.name == "Stairs(Clone)"));

        Assert.NotNull(db.player);
        // The player spawns exactly at the world point of mainStart, as physVector computes it.
        Assert.Equal(map.physVector(map.mainStart), db.player.transform.position);
        // Enemies and waypoints stand on room cells; each enemy patrols its room's waypoints and
        // is handed to the player's auto-aim, and every waypoint is in the database.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        // Skip(1) drops the waypoints root itself, which GetComponentsInChildren returns first.
        GameObject[] waypoints = scene.ctrl.GetComponent<ItemsGenerator>().waypointsObject.GetComponentsInChildren<Transform>().Skip(1).Select(w => w.gameObject).ToArray();
        Assert.NotEmpty(enemies);
        Assert.NotEmpty(waypoints);
        // Assert.Equal on sequences compares element by element, so order matters here too.
        Assert.Equal(waypoints, db.EnemyWaypoints);
        Assert.Equal(enemies, db.player.GetComponent<PlayerMoves>().enemiesInRange);
        int Room(Vector3 p)
        {
            // Turns a world point back into a grid cell: cells are 8 wide in x and z, counted down
            // from physDimensions, and 7 tall in y, counted up. For example, x = physDimensions.x
            // - 20 gives cell x = (int)(20 / 8) = 2.
            Vector3Int cell = new Vector3Int((int)((map.physDimensions.x - p.x) / 8), (int)((p.y - map.physDimensions.y) / 7), (int)((map.physDimensions.z - p.z) / 8));
            // Single throws unless exactly one room on that level contains the cell.
            return Enumerable.Range(0, map.roomsNumber).Single(i => map.roomLevel[i] == cell.y
                && cell.x >= map.roomStart[i].x && cell.x <= map.roomEnd[i].x && cell.z >= map.roomStart[i].y && cell.z <= map.roomEnd[i].y);
        }
        // The result is discarded: Single's throw is the check that each waypoint lies in exactly
        // one room.
        foreach (GameObject w in waypoints) Room(w.transform.position);
        foreach (GameObject e in enemies)
            Assert.Equal(waypoints.Where(w => Room(w.transform.position) == Room(e.transform.position)), e.GetComponent<EnemyMoves>().waypoints);
        Vector3[] start = enemies.Select(e => e.transform.position).ToArray();
        Host.Run(50);
        // With no key held, the enemies that have waypoints walk between them.
        Assert.Contains(Enumerable.Range(0, enemies.Length), i => enemies[i].GetComponent<EnemyMoves>().waypoints.Count > 0 && enemies[i].transform.position != start[i]);
        NoScriptErrors();

        // The player walks from a stair's foot up to the floor above, then back down.
        foreach (GameObject e in enemies) e.SetActive(false);
        // Uses the stairs placed at the first stairsStart cell, so its level is known from
        // stairsStart[0].y.
        Transform stairs = parts.First(t => t.name == "Stairs(Clone)" && t.position == map.physVector(map.stairsStart[0]));
        Vector3 up = stairs.TransformDirection(Vector3.up);
        PlayerMoves pm = db.player.GetComponent<PlayerMoves>();
        float floor = stairs.position.y;
        // Starts four units down the stairs' local up axis, then one more unit back along it, just
        // below the foot.
        db.player.transform.position = stairs.TransformPoint(new Vector3(0, -4, 0)) - up;
        // The camera looks along (-1, -0.77, -1): W/S walk along it, A/D across it.
        KeyCode[] Keys(Vector3 d) { return new[] { d.x + d.z < 0 ? KeyCode.W : KeyCode.S, d.x - d.z < 0 ? KeyCode.D : KeyCode.A }; }
        // Keys(up) holds one key from W/S and one from A/D, so the player walks diagonally up the
        // stairs.
        Hold(150, Keys(up));
        // Floors are 7 units apart, so the top of the climb is floor + 7, checked to one decimal
        // place.
        Assert.Equal(floor + 7, db.player.transform.position.y, 1);
        Assert.Equal(map.stairsStart[0].y + 1, pm.playerLevel);
        Hold(180, Keys(-up));
        Assert.Equal(floor, db.player.transform.position.y, 1);
        Assert.Equal(map.stairsStart[0].y, pm.playerLevel);
        NoScriptErrors();
    }

    [Fact]
    public void Job2_RandomMapGenSpawnsFloorsWallsAndDoorwaysOnStart()
    {
        // Host.Prefab supplies the two prefabs RandomMapGen clones.
        GameObject floor = Host.Prefab("Floor"), wall = Host.Prefab("Wall");
        GameObject gen = new GameObject("Generator");
        RandomMapGen map = gen.AddComponent<RandomMapGen>();
        map.floorPrefab = floor;
        map.wallPrefab = wall;
        // One Host.Run step lets the generator's start-up code run.
        Host.Run(1);

        int size = map.mainSize, levels = map.mainLevels;
        Assert.Equal(2, levels);
        Assert.InRange(size, 7, 9);
        // Every cell on every level gets one floor, for example 8 × 8 × 2 = 128 floors when size
        // is 8.
        Assert.Equal(size * size * levels, GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == "Floor(Clone)"));
        int walls = GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == "Wall(Clone)");
        // The border has 4 sides × size cells × 2 pieces per level; the inner count takes 4 pieces
        // for each inner edge. With size 8: border = 128 and allEdges = 128 + 2 × 2 × 7 × 8 × 4 =
        // 1024.
        int border = levels * 4 * size * 2;
        int allEdges = border + levels * 2 * (size - 1) * size * 4;
        // The outer border is always walled; the doorways leave some inner halves open.
        Assert.InRange(walls, border + 1, allEdges - 1);
        NoScriptErrors();
    }

    [Fact]
    public void GeneratedRoomsStayInTheGridApartAndJoinedByDoorways()
    {
        scene = SampleScene.Build();
        MapGenerator map = scene.ctrl.GetComponent<MapGenerator>();
        // Each cell stores its room index + 1, so 0 means no room has claimed it yet.
        int[,,] owner = new int[map.mainSize, map.mainLevels, map.mainSize];
        for (int i = 0; i < map.roomsNumber; i++)
        {
            // roomStart.y and roomEnd.y hold the z coordinate, so these four checks keep each room
            // inside the mainSize square with start ≤ end.
            Assert.InRange(map.roomStart[i].x, 0, map.roomEnd[i].x);
            Assert.InRange(map.roomStart[i].y, 0, map.roomEnd[i].y);
            Assert.InRange(map.roomEnd[i].x, 0, map.mainSize - 1);
            Assert.InRange(map.roomEnd[i].y, 0, map.mainSize - 1);
            for (int x = map.roomStart[i].x; x <= map.roomEnd[i].x; x++)
                for (int z = map.roomStart[i].y; z <= map.roomEnd[i].y; z++)
                {
                    Assert.True(owner[x, map.roomLevel[i], z] == 0, "rooms overlap at " + x + "," + z);
                    owner[x, map.roomLevel[i], z] = i + 1;
                    Assert.NotEqual(0, map.floorPresent[x, map.roomLevel[i], z]);
                }
        }
        for (int i = 0; i < map.doorwayStart.Count; i++)
        {
            Vector3Int a = map.doorwayStart[i], b = map.doorwayEnd[i];
            Assert.Equal(a.y, b.y);
            // A Manhattan distance of exactly 1 means the two doorway cells are neighbours on the
            // same level.
            Assert.Equal(1, Mathf.Abs(a.x - b.x) + Mathf.Abs(a.z - b.z));
            Assert.NotEqual(0, map.floorPresent[a.x, a.y, a.z]);
            Assert.NotEqual(0, map.floorPresent[b.x, b.y, b.z]);
        }
    }
}
