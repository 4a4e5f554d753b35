/*
 * Builds the level's geometry and contents at scene start from the grid that the MapGenerator on
 * the same GameObject already holds. Awake first runs CreateWalls, which visits every grid cell
 * and instantiates floor tiles and wall pieces from the cell's floor state and the two wall maps.
 * It then runs AddItems, which places doors, stairs, the player, and per-room waypoints and
 * enemies. Each grid cell maps to an 8 by 8 world square, with levels 7 units apart. Floor, wall,
 * door and stairs objects are parented under the Database component's per-level objects. Wall
 * pieces get their textures through ChangeWallTexture, and Physics.CheckSphere probes decide
 * whether an end piece still needs placing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemsGenerator : MonoBehaviour
{
    /// <summary>
    /// Grid source for every size, room array, floor state and wall map read below; it is fetched
    /// in Awake, so the MapGenerator must already hold its data when this component's Awake runs.
    /// </summary>
    MapGenerator mGen;
    public UnityEngine.AI.NavMeshSurface navMesh;
    /// <summary>
    /// waypointsObject is the parent of every waypoint AddItems spawns; floorPrefab serves both the
    /// tile on a cell's own level and the tile copied onto the level above.
    /// </summary>
    public GameObject waypointPrefab, waypointsObject, floorPrefab;
    /// <summary>
    /// Indexed by CreateWalls as 0–2 for plain or interior tiles, 3–10 in pairs for the four room
    /// edges and 11–14 for the four room corners, so it needs at least 15 entries.
    /// </summary>
    public Texture2D[] floorTexture;
    /// <summary>
    /// wallPrefab is the middle panel placed at ±1.5 along a boundary; wall1Prefab serves as the
    /// end piece at ±3.5 and the corner piece at ±4.5; stairs0Prefab is used for every stair.
    /// </summary>
    public GameObject wallPrefab, wall1Prefab, stairs0Prefab;
    /// <summary>
    /// ChangeWallTexture reads index 1 for the slum_alley biome and index 0 for any other biome
    /// string, so two entries are needed.
    /// </summary>
    public Texture2D[] wallTexture;
    /// <summary>
    /// player holds the instance AddItems spawns from playerObject; enemies are registered on its
    /// PlayerMoves, so it must exist before the room loop in AddItems.
    /// </summary>
    public GameObject gun0Prefab, uzi0Prefab, shotgun0Prefab, enemyPrefab, playerObject, player;
    /// <summary>
    /// AddItems instantiates doorPrefab[0] for every doorway of type 1.
    /// </summary>
    public List<GameObject> clothPrefab, doorPrefab;

    /// <summary>
    /// Runs the whole build exactly once, before any Start of this object, with structure laid
    /// first and items second.
    /// </summary>
    private void Awake()
    {
        // GetComponent looks only on this GameObject, so the MapGenerator has to sit on the same
        // object as this component and the Database that both methods use for level parents.
        mGen = GetComponent<MapGenerator>();
        CreateWalls();
        AddItems();
    }

    /// <summary>
    /// Chooses wallTexture[1] when the biome string equals "slum_alley" and wallTexture[0] for any
    /// other value, including every room biome that is not slum_alley. It sets that texture on the
    /// shader property of the piece's own MeshRenderer and on the renderer of its first child.
    /// Reading renderer.material gives each piece its own material instance, so retexturing one
    /// wall leaves other walls from the same prefab unchanged.
    /// </summary>
    void ChangeWallTexture(GameObject wallObject, string biome)
    {
        int id = 0;
        if (biome == "slum_alley") id = 1;
        // Both the piece and its child 0 need a MeshRenderer; GetChild(0) on a piece with no
        // children throws, which would stop the whole build.
        wallObject.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", wallTexture[id]);
        wallObject.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", wallTexture[id]);

    }

    /// <summary>
    /// Walks the mainSize × mainLevels × mainSize grid once, and for each cell with floor places
    /// its tile and the walls on its four sides. Grid x maps to world x decreasing 8 per step, grid
    /// z to world z decreasing 8 per step, and grid y to world y rising 7 per level. As a result,
    /// px + 4 is the side shared with cell x − 1, px − 4 the side with x + 1, pz + 4 the side with
    /// z − 1 and pz − 4 the side with z + 1. Each cell places the face looking into itself and adds
    /// the outward face only at the grid edge or beside an empty cell.
    /// </summary>
    void CreateWalls()
    {
        for(int x = 0; x < mGen.mainSize; x++) //main map
        {
            for (int y = 0; y < mGen.mainLevels; y++)
            {
                for (int z = 0; z < mGen.mainSize; z++)
                {
                    // Finds the room whose rectangle and level contain this cell, with
                    // roomStart/roomEnd .x giving grid x and .y giving grid z. If rooms overlap
                    // the highest index wins, and roomNow stays −1 when no room matches. The floor
                    // texturing and biome lookups below therefore expect every cell with floor to
                    // lie inside some room.
                    int roomNow = -1;
                    for (int i=0; i < mGen.roomsNumber; i++)
                    {
                        // Bounds are inclusive on both ends and the level must match, so a room
                        // from (2, 3) to (5, 6) on level 1 claims 4 × 4 = 16 cells on level 1
                        // only.
                        if (x >= mGen.roomStart[i].x && x <= mGen.roomEnd[i].x && z >= mGen.roomStart[i].y && z <= mGen.roomEnd[i].y && y == mGen.roomLevel[i])
                        {
                            roomNow = i;
                        }
                    }

                    // World position of the cell. For example, with physDimensions (100, 0, 100),
                    // cell (2, 1, 3) gives px = 100 − 16 = 84, py = 0 + 7 = 7 and pz = 100 − 24 =
                    // 76, while pyUp = 14 is the floor height of the level above.
                    float px = mGen.physDimensions.x - 8 * x;
                    float py = mGen.physDimensions.y + 7 * y;
                    float pz = mGen.physDimensions.z - 8 * z;
                    float pyUp = mGen.physDimensions.y + 7 * (y + 1);

                    //FLOOR
                    if (mGen.floorPresent[x,y,z]==3 && y<mGen.mainLevels-1 && mGen.floorPresent[x,y+1,z]==0)
                    {
                        // Reached only for state 3 cells whose cell directly above has state 0.
                        // The tile goes on the level above at pyUp and nothing is placed on this
                        // level. The y < mainLevels − 1 guard keeps y + 1 inside both the grid and
                        // the Database levels array.
                        GameObject upperFloorTile = Instantiate(floorPrefab, new Vector3(px, pyUp, pz), Quaternion.Euler(-90, -90, 0));
                        // Tiles are parented under the Database object for the level they sit on,
                        // so levels needs at least mainLevels entries.
                        upperFloorTile.transform.parent = this.GetComponent<Database>().levels[y + 1].transform;
                    }
                    // States 1 and 2 get a tile on this level and take part in room-based
                    // texturing; state 3 tiles above stay untextured here.
                    if (mGen.floorPresent[x, y, z] == 1 || mGen.floorPresent[x, y, z] == 2)
                    {
                        GameObject floorTile = Instantiate(floorPrefab, new Vector3(px, py, pz), Quaternion.Euler(-90, -90, 0));
                        floorTile.transform.parent = this.GetComponent<Database>().levels[y].transform;
                        // Same rule as the state 3 case but limited to state 1, so a state 2 cell
                        // never puts a tile on the empty cell above it.
                        if (y < mGen.mainLevels - 1 && mGen.floorPresent[x, y + 1, z] == 0 && mGen.floorPresent[x, y, z] == 1)
                        {
                            GameObject upperFloorTile = Instantiate(floorPrefab, new Vector3(px, pyUp, pz), Quaternion.Euler(-90, -90, 0));
                            upperFloorTile.transform.parent = this.GetComponent<Database>().levels[y + 1].transform;
                        }

                        // A room that is one cell wide in either direction has no separate edges
                        // or corners, so all its tiles take one of the three plain textures.
                        // Random.Range with int arguments excludes the maximum, so Range(0, 3)
                        // yields 0, 1 or 2.
                        if (mGen.roomStart[roomNow].x == mGen.roomEnd[roomNow].x || mGen.roomStart[roomNow].y == mGen.roomEnd[roomNow].y) //room 1x1 or 1xN or Nx1
                        {
                            int tp = Random.Range(0, 3);
                            floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[tp]);
                        }

                        else
                        {
                            // Otherwise the texture follows the cell's place in the room. For a
                            // room from (2, 3) to (5, 6), cell (3, 4) is interior and takes 0–2,
                            // and (2, 4) sits on the start-x edge and takes 3 or 4. (5, 4) takes 5
                            // or 6, (3, 3) takes 7 or 8, and (3, 6) takes 9 or 10. The corners (2,
                            // 3), (5, 3), (2, 6) and (5, 6) take 11, 12, 13 and 14. The edge tests
                            // require the other coordinate strictly inside the bounds, so each
                            // tile matches exactly one branch.
                            if (x > mGen.roomStart[roomNow].x && z > mGen.roomStart[roomNow].y && x < mGen.roomEnd[roomNow].x && z < mGen.roomEnd[roomNow].y)
                            { //Floor
                                int tp = Random.Range(0, 3);
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[tp]);
                            }
                            if (x == mGen.roomStart[roomNow].x && z > mGen.roomStart[roomNow].y && z < mGen.roomEnd[roomNow].y)
                            { //Wall W
                                int tp = Random.Range(0, 2);
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[3 + tp]);
                            }
                            if (x == mGen.roomEnd[roomNow].x && z > mGen.roomStart[roomNow].y && z < mGen.roomEnd[roomNow].y)
                            { //Wall E
                                int tp = Random.Range(0, 2);
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[5 + tp]);
                            }
                            if (z == mGen.roomStart[roomNow].y && x > mGen.roomStart[roomNow].x && x < mGen.roomEnd[roomNow].x)
                            { //Wall N
                                int tp = Random.Range(0, 2);
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[7 + tp]);
                            }
                            if (z == mGen.roomEnd[roomNow].y && x > mGen.roomStart[roomNow].x && x < mGen.roomEnd[roomNow].x)
                            { //Wall S
                                int tp = Random.Range(0, 2);
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[9 + tp]);
                            }
                            if (x == mGen.roomStart[roomNow].x && z == mGen.roomStart[roomNow].y)
                            {
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[11]);
                            }
                            if (x == mGen.roomEnd[roomNow].x && z == mGen.roomStart[roomNow].y)
                            {
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[12]);
                            }
                            if (x == mGen.roomStart[roomNow].x && z == mGen.roomEnd[roomNow].y)
                            {
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[13]);
                            }
                            if (x == mGen.roomEnd[roomNow].x && z == mGen.roomEnd[roomNow].y)
                            {
                                floorTile.GetComponent<MeshRenderer>().material.SetTexture("Texture2D_36FCD54E", floorTexture[14]);
                            }
                        }
                    }

                    
                    // Side toward lower x, at world px + 4. At x = 0 there is no neighbour cell,
                    // so both faces of the boundary are built. The two middle panels at pz ± 1.5
                    // are always placed, while each end piece at pz ± 3.5 is placed only when its
                    // probe finds no collider. The biome-textured set uses rotation 270 and the
                    // slum_alley set uses rotation 90.
                    if (x == 0)
                    {
                        if (mGen.floorPresent[x, y, z] > 0)
                        {
                            // The probe sits 0.5 from the boundary on the side the face looks
                            // into, 1 above the floor, with radius 0.01. It therefore reports only
                            // a collider at that exact spot, such as one from a piece placed
                            // earlier in this pass. Because of this, the loop order and the side
                            // order within a cell decide which piece ends up holding a shared
                            // spot.
                            if (!Physics.CheckSphere(new Vector3(px + 4f - 0.5f, py + 1f, pz - 3.5f), 0.01f))
                            {
                                GameObject w3 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz - 3.5f), Quaternion.Euler(-90, 270, 0));
                                w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w3, mGen.roomBiome[roomNow]);
                            }
                            if (!Physics.CheckSphere(new Vector3(px + 4f - 0.5f, py + 1f, pz + 3.5f), 0.01f))
                            {
                                GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz + 3.5f), Quaternion.Euler(-90, 270, 0));
                                w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w4, mGen.roomBiome[roomNow]);
                            }

                            GameObject w1 = Instantiate(wallPrefab, new Vector3(px + 4f, py, pz + 1.5f), Quaternion.Euler(-90, 270, 0)); //Wall E
                            w1.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w1, mGen.roomBiome[roomNow]);
                            GameObject w2 = Instantiate(wallPrefab, new Vector3(px + 4f, py, pz - 1.5f), Quaternion.Euler(-90, 270, 0)); //Wall W
                            w2.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w2, mGen.roomBiome[roomNow]);

                            // Outward end pieces probe at px + 4.5, half a unit past the boundary
                            // on the side their face looks toward, mirroring the inward probe at
                            // px + 3.5.
                            if (!Physics.CheckSphere(new Vector3(px + 4f + 0.5f, py + 1f, pz - 3.5f), 0.01f))
                            {
                                GameObject w3 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz - 3.5f), Quaternion.Euler(-90, 90, 0));
                                w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w3, "slum_alley");
                            }
                            if (!Physics.CheckSphere(new Vector3(px + 4f + 0.5f, py + 1f, pz + 3.5f), 0.01f))
                            {
                                GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz + 3.5f), Quaternion.Euler(-90, 90, 0));
                                w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w4, "slum_alley");
                            }
                            
                            GameObject w5 = Instantiate(wallPrefab, new Vector3(px + 4f, py, pz + 1.5f), Quaternion.Euler(-90, 90, 0)); //Wall E
                            w5.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w5, "slum_alley");
                            GameObject w6 = Instantiate(wallPrefab, new Vector3(px + 4f, py, pz - 1.5f), Quaternion.Euler(-90, 90, 0)); //Wall W
                            w6.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w6, "slum_alley");

                            // Corner pieces at pz ± 4.5 sit just beyond the cell's z boundaries on
                            // the outward side of the x wall. Each is added when the neighbouring
                            // z cell has no floor, or unconditionally at the first or last z
                            // index. That edge case also keeps z − 1 and z + 1 inside the array.
                            if (z > 0)
                            {
                                if (mGen.floorPresent[x, y, z - 1] == 0)
                                {
                                    GameObject w7 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz + 4.5f), Quaternion.Euler(-90, 90, 0)); //Corners
                                    w7.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w7, "slum_alley");
                                }
                            }
                            else
                            {
                                GameObject w7 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz + 4.5f), Quaternion.Euler(-90, 90, 0)); //Corners
                                w7.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w7, "slum_alley");
                            }
                            if (z < mGen.mainSize - 1)
                            {
                                if (mGen.floorPresent[x, y, z + 1] == 0)
                                {
                                    GameObject w8 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz - 4.5f), Quaternion.Euler(-90, 90, 0)); //Corners
                                    w8.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w8, "slum_alley");
                                }
                            }
                            else
                            {
                                GameObject w8 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz - 4.5f), Quaternion.Euler(-90, 90, 0)); //Corners
                                w8.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w8, "slum_alley");
                            }
                        }
                    }
                    else
                    {
                        // Interior boundary with cell x − 1, read from wallMapVertExpand[x − 1].
                        // That map holds two entries per cell along z: index z*2 for the half at
                        // pz + 1.5 and z*2 + 1 for the half at pz − 1.5. A value of 2 places that
                        // half's panel, and a value of 2 or 3 in either half places both end
                        // pieces. For example, entries (2, 3) give the pz + 1.5 panel and both end
                        // pieces, but no pz − 1.5 panel.
                        if (mGen.floorPresent[x, y, z] > 0)
                        {
                            if (mGen.wallMapVertExpand[x - 1, y, z * 2] == 2 || mGen.wallMapVertExpand[x - 1, y, z * 2] == 3 || mGen.wallMapVertExpand[x - 1, y, z * 2 + 1] == 2 || mGen.wallMapVertExpand[x - 1, y, z * 2 + 1] == 3)
                            {
                                if (!Physics.CheckSphere(new Vector3(px + 4f - 0.5f, py + 1f, pz - 3.5f), 0.01f))
                                {
                                    GameObject w3 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz - 3.5f), Quaternion.Euler(-90, 270, 0));
                                    w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w3, mGen.roomBiome[roomNow]);
                                }
                                if (!Physics.CheckSphere(new Vector3(px + 4f - 0.5f, py + 1f, pz + 3.5f), 0.01f))
                                {
                                    GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz + 3.5f), Quaternion.Euler(-90, 270, 0));
                                    w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w4, mGen.roomBiome[roomNow]);
                                }
                            }
                            if (mGen.wallMapVertExpand[x - 1, y, z * 2] == 2)
                            {
                                GameObject w1 = Instantiate(wallPrefab, new Vector3(px + 4f, py, pz + 1.5f), Quaternion.Euler(-90, 270, 0)); //Wall E
                                w1.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w1, mGen.roomBiome[roomNow]);
                            }
                            if (mGen.wallMapVertExpand[x - 1, y, z * 2 + 1] == 2)
                            {
                                GameObject w2 = Instantiate(wallPrefab, new Vector3(px + 4f, py, pz - 1.5f), Quaternion.Euler(-90, 270, 0)); //Wall W
                                w2.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w2, mGen.roomBiome[roomNow]);
                            }

                            // The outward face is added only when cell x − 1 has no floor. When it
                            // has floor, that cell builds its own facing side from the same
                            // wallMapVertExpand[x − 1] entry while handling its px − 4 side, so
                            // the boundary still ends up with two faces.
                            if (mGen.floorPresent[x - 1, y, z] == 0)
                            {
                                // The same 2-or-3 test as the inward side decides the outward end
                                // pieces, so the outward half mirrors the inward half entry for
                                // entry.
                                if (mGen.wallMapVertExpand[x - 1, y, z * 2] == 2 || mGen.wallMapVertExpand[x - 1, y, z * 2] == 3 || mGen.wallMapVertExpand[x - 1, y, z * 2 + 1] == 2 || mGen.wallMapVertExpand[x - 1, y, z * 2 + 1] == 3)
                                {
                                    if (!Physics.CheckSphere(new Vector3(px + 4f + 0.5f, py + 1f, pz - 3.5f), 0.01f))
                                    {
                                        GameObject w3 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz - 3.5f), Quaternion.Euler(-90, 90, 0));
                                        w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                        ChangeWallTexture(w3, "slum_alley");
                                    }
                                    if (!Physics.CheckSphere(new Vector3(px + 4f + 0.5f, py + 1f, pz + 3.5f), 0.01f))
                                    {
                                        GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz + 3.5f), Quaternion.Euler(-90, 90, 0));
                                        w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                        ChangeWallTexture(w4, "slum_alley");
                                    }
                                }
                                if (mGen.wallMapVertExpand[x - 1, y, z * 2] == 2)
                                {
                                    GameObject w5 = Instantiate(wallPrefab, new Vector3(px + 4f, py, pz + 1.5f), Quaternion.Euler(-90, 90, 0)); //Wall E
                                    w5.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w5, "slum_alley");
                                }
                                if (mGen.wallMapVertExpand[x - 1, y, z * 2 + 1] == 2)
                                {
                                    GameObject w6 = Instantiate(wallPrefab, new Vector3(px + 4f, py, pz - 1.5f), Quaternion.Euler(-90, 90, 0)); //Wall W
                                    w6.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w6, "slum_alley");
                                }
                            }

                            // An interior corner needs both the z neighbour and cell x − 1 empty,
                            // since only then is the outer corner exposed. At the first or last z
                            // index the z check is dropped, but not the x − 1 check.
                            if (z > 0)
                            {
                                if (mGen.floorPresent[x, y, z - 1] == 0 && mGen.floorPresent[x - 1, y, z] == 0)
                                {
                                    GameObject w7 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz + 4.5f), Quaternion.Euler(-90, 90, 0)); //Corners
                                    w7.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w7, "slum_alley");
                                }
                            }
                            else
                            {
                                GameObject w7 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz + 4.5f), Quaternion.Euler(-90, 90, 0)); //Corners
                                w7.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w7, "slum_alley");
                            }

                            if (z < mGen.mainSize - 1)
                            {
                                if (mGen.floorPresent[x, y, z + 1] == 0 && mGen.floorPresent[x - 1, y, z] == 0)
                                {
                                    GameObject w8 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz - 4.5f), Quaternion.Euler(-90, 90, 0)); //Corners
                                    w8.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w8, "slum_alley");
                                }
                            }
                            else
                            {
                                GameObject w8 = Instantiate(wall1Prefab, new Vector3(px + 4f, py, pz - 4.5f), Quaternion.Euler(-90, 90, 0)); //Corners
                                w8.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w8, "slum_alley");
                            }
                        }
                    }

                    // Side toward higher x, at world px − 4, mirroring the x = 0 case. Here
                    // rotation 90 carries the room biome and rotation 270 the outward slum_alley
                    // face. The inward probes sit at px − 3.5, inside this cell, and the outward
                    // probes at px − 4.5.
                    if (x == mGen.mainSize-1)
                    {
                        if (mGen.floorPresent[x, y, z] > 0)
                        {
                            if (!Physics.CheckSphere(new Vector3(px - 4f + 0.5f, py + 1f, pz - 3.5f), 0.01f))
                            {
                                GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz - 3.5f), Quaternion.Euler(-90, 90, 0));
                                w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w3, mGen.roomBiome[roomNow]);
                            }
                            if (!Physics.CheckSphere(new Vector3(px - 4f + 0.5f, py + 1f, pz + 3.5f), 0.01f))
                            {
                                GameObject w4 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz + 3.5f), Quaternion.Euler(-90, 90, 0));
                                w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w4, mGen.roomBiome[roomNow]);
                            }

                            GameObject w1 = Instantiate(wallPrefab, new Vector3(px - 4f, py, pz + 1.5f), Quaternion.Euler(-90, 90, 0)); //Wall E
                            w1.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w1, mGen.roomBiome[roomNow]);
                            GameObject w2 = Instantiate(wallPrefab, new Vector3(px - 4f, py, pz - 1.5f), Quaternion.Euler(-90, 90, 0)); //Wall W
                            w2.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w2, mGen.roomBiome[roomNow]);

                            if (!Physics.CheckSphere(new Vector3(px - 4f - 0.5f, py + 1f, pz - 3.5f), 0.01f))
                            {
                                GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz - 3.5f), Quaternion.Euler(-90, 270, 0));
                                w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w3, "slum_alley");
                            }
                            if (!Physics.CheckSphere(new Vector3(px - 4f - 0.5f, py + 1f, pz + 3.5f), 0.01f))
                            {
                                GameObject w4 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz + 3.5f), Quaternion.Euler(-90, 270, 0));
                                w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w4, "slum_alley");
                            }

                            GameObject w5 = Instantiate(wallPrefab, new Vector3(px - 4f, py, pz + 1.5f), Quaternion.Euler(-90, 270, 0)); //Wall E
                            w5.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w5, "slum_alley");
                            GameObject w6 = Instantiate(wallPrefab, new Vector3(px - 4f, py, pz - 1.5f), Quaternion.Euler(-90, 270, 0)); //Wall W
                            w6.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w6, "slum_alley");


                            // Corners on the last x column follow the x = 0 rule: they depend only
                            // on the z neighbour, or are placed unconditionally at the grid's z
                            // ends.
                            if (z > 0)
                            {
                                if (mGen.floorPresent[x, y, z - 1] == 0)
                                {
                                    GameObject w7 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz + 4.5f), Quaternion.Euler(-90, 270, 0)); //Corners
                                    w7.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w7, "slum_alley");
                                }
                            }
                            else
                            {
                                GameObject w7 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz + 4.5f), Quaternion.Euler(-90, 270, 0)); //Corners
                                w7.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w7, "slum_alley");
                            }
                            if (z < mGen.mainSize - 1)
                            {
                                if (mGen.floorPresent[x, y, z + 1] == 0)
                                {
                                    GameObject w8 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz - 4.5f), Quaternion.Euler(-90, 270, 0)); //Corners
                                    w8.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w8, "slum_alley");
                                }
                            }
                            else
                            {
                                GameObject w8 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz - 4.5f), Quaternion.Euler(-90, 270, 0)); //Corners
                                w8.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w8, "slum_alley");
                            }
                        }
                    }
                    else {
                        // Boundary with cell x + 1, read from wallMapVertExpand[x]. This is the
                        // same entry cell x + 1 reads for its px + 4 side, so the map needs rows
                        // for x indices 0 to mainSize − 2. The two halves follow the same z*2 /
                        // z*2 + 1 layout and 2/3 rule as the lower-x side.
                        if (mGen.floorPresent[x, y, z] > 0)
                        {
                            if (mGen.wallMapVertExpand[x, y, z * 2] == 2 || mGen.wallMapVertExpand[x, y, z * 2+1] == 2 || mGen.wallMapVertExpand[x, y, z * 2] == 3 || mGen.wallMapVertExpand[x, y, z * 2 + 1] == 3)
                            {
                                if (!Physics.CheckSphere(new Vector3(px - 4f + 0.5f, py + 1f, pz - 3.5f), 0.01f))
                                {
                                    GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz - 3.5f), Quaternion.Euler(-90, 90, 0));
                                    w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w3, mGen.roomBiome[roomNow]);
                                }
                                if (!Physics.CheckSphere(new Vector3(px - 4f + 0.5f, py + 1f, pz + 3.5f), 0.01f))
                                {
                                    GameObject w4 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz + 3.5f), Quaternion.Euler(-90, 90, 0));
                                    w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w4, mGen.roomBiome[roomNow]);
                                }
                            }
                            if (mGen.wallMapVertExpand[x, y, z * 2] == 2)
                            {
                                GameObject w1 = Instantiate(wallPrefab, new Vector3(px - 4f, py, pz + 1.5f), Quaternion.Euler(-90, 90, 0)); //Wall E
                                w1.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w1, mGen.roomBiome[roomNow]);
                            }
                            if (mGen.wallMapVertExpand[x, y, z * 2 + 1] == 2)
                            {
                                GameObject w2 = Instantiate(wallPrefab, new Vector3(px - 4f, py, pz - 1.5f), Quaternion.Euler(-90, 90, 0)); //Wall W
                                w2.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w2, mGen.roomBiome[roomNow]);
                            }

                            // The outward face is added only when cell x + 1 has no floor. Index x
                            // + 1 stays in range because this branch runs only for x < mainSize −
                            // 1.
                            if (mGen.floorPresent[x + 1, y, z] == 0)
                            {
                                if (mGen.wallMapVertExpand[x, y, z * 2] == 2 || mGen.wallMapVertExpand[x, y, z * 2 + 1] == 2 || mGen.wallMapVertExpand[x, y, z * 2] == 3 || mGen.wallMapVertExpand[x, y, z * 2 + 1] == 3)
                                {
                                    if (!Physics.CheckSphere(new Vector3(px - 4f - 0.5f, py + 1f, pz - 3.5f), 0.01f))
                                    {
                                        GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz - 3.5f), Quaternion.Euler(-90, 270, 0));
                                        w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                        ChangeWallTexture(w3, "slum_alley");
                                    }
                                    if (!Physics.CheckSphere(new Vector3(px - 4f - 0.5f, py + 1f, pz + 3.5f), 0.01f))
                                    {
                                        GameObject w4 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz + 3.5f), Quaternion.Euler(-90, 270, 0));
                                        w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                        ChangeWallTexture(w4, "slum_alley");
                                    }
                                }
                                if (mGen.wallMapVertExpand[x, y, z * 2] == 2)
                                {
                                    GameObject w5 = Instantiate(wallPrefab, new Vector3(px - 4f, py, pz + 1.5f), Quaternion.Euler(-90, 270, 0)); //Wall E
                                    w5.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w5, "slum_alley");
                                }
                                if (mGen.wallMapVertExpand[x, y, z * 2 + 1] == 2)
                                {
                                    GameObject w6 = Instantiate(wallPrefab, new Vector3(px - 4f, py, pz - 1.5f), Quaternion.Euler(-90, 270, 0)); //Wall W
                                    w6.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w6, "slum_alley");
                                }
                            }
                            // Same corner rule as the lower-x side, checking cell x + 1 instead of
                            // x − 1 and using rotation 270 for the outward corner.
                            if (z > 0)
                            {
                                if (mGen.floorPresent[x, y, z - 1] == 0 && mGen.floorPresent[x + 1, y, z] == 0)
                                {
                                    GameObject w7 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz + 4.5f), Quaternion.Euler(-90, 270, 0)); //Corners
                                    w7.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w7, "slum_alley");
                                }

                            }
                            else
                            {
                                GameObject w7 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz + 4.5f), Quaternion.Euler(-90, 270, 0)); //Corners
                                w7.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w7, "slum_alley");
                            }

                            if (z < mGen.mainSize - 1)
                            {
                                if (mGen.floorPresent[x, y, z + 1] == 0 && mGen.floorPresent[x + 1, y, z] == 0)
                                {
                                    GameObject w8 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz - 4.5f), Quaternion.Euler(-90, 270, 0)); //Corners
                                    w8.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w8, "slum_alley");
                                }
                            }
                            else
                            {
                                GameObject w8 = Instantiate(wall1Prefab, new Vector3(px - 4f, py, pz - 4.5f), Quaternion.Euler(-90, 270, 0)); //Corners
                                w8.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w8, "slum_alley");
                            }

                        }
                    }

                    // Side toward lower z, at world pz + 4. Along z the panels sit at px ± 1.5 and
                    // the end pieces at px ± 3.5. At z = 0 both faces are always built: rotation
                    // 180 carries the room biome and rotation 0 the outward slum_alley face. No
                    // corner pieces are added on either z side.
                    if (z==0)
                    {
                        if (mGen.floorPresent[x, y, z] > 0)
                        {
                            // The inward probe sits at pz + 3.5, half a unit inside this cell, and
                            // the outward probe at pz + 4.5, following the same pattern as the x
                            // sides.
                            if (!Physics.CheckSphere(new Vector3(px - 3.5f, py + 1f, pz + 4f - 0.5f), 0.01f))
                            {
                                GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 3.5f, py, pz + 4f), Quaternion.Euler(-90, 180, 0));
                                w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w3, mGen.roomBiome[roomNow]);
                            }
                            if (!Physics.CheckSphere(new Vector3(px + 3.5f, py + 1f, pz + 4f - 0.5f), 0.01f))
                            {
                                GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 3.5f, py, pz + 4f), Quaternion.Euler(-90, 180, 0));
                                w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w4, mGen.roomBiome[roomNow]);
                            }

                            GameObject w1 = Instantiate(wallPrefab, new Vector3(px - 1.5f, py, pz + 4f), Quaternion.Euler(-90, 180, 0)); //Wall E
                            w1.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w1, mGen.roomBiome[roomNow]);
                            GameObject w2 = Instantiate(wallPrefab, new Vector3(px + 1.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 180)); //Wall W
                            w2.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w2, mGen.roomBiome[roomNow]);

                            if (!Physics.CheckSphere(new Vector3(px - 3.5f, py + 1f, pz + 4f + 0.5f), 0.01f))
                            {
                                GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 3.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 0));
                                w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w3, "slum_alley");
                            }
                            if (!Physics.CheckSphere(new Vector3(px + 3.5f, py + 1f, pz + 4f + 0.5f), 0.01f))
                            {
                                GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 3.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 0));
                                w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w4, "slum_alley");
                            }
                            GameObject w5 = Instantiate(wallPrefab, new Vector3(px - 1.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 0)); //Wall E
                            w5.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w5, "slum_alley");
                            GameObject w6 = Instantiate(wallPrefab, new Vector3(px + 1.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 0)); //Wall W
                            w6.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w6, "slum_alley");
                        }
                    }
                    else
                    {
                        // Interior boundary with cell z − 1, read from wallMapHorExpand[.., z −
                        // 1]. That map holds two entries per cell along x: index x*2 for the half
                        // at px − 1.5 and x*2 + 1 for the half at px + 1.5. It uses the same rule
                        // as the vertical map: 2 places a panel, and 2 or 3 in either half places
                        // both end pieces.
                        if (mGen.floorPresent[x, y, z] > 0)
                        {
                            if (mGen.wallMapHorExpand[x*2, y, z - 1] == 2 || mGen.wallMapHorExpand[x * 2+1, y, z-1] == 2 || mGen.wallMapHorExpand[x*2, y, z - 1] == 3 || mGen.wallMapHorExpand[x * 2 + 1, y, z - 1] == 3)
                            {
                                if (!Physics.CheckSphere(new Vector3(px - 3.5f, py + 1f, pz + 4f - 0.5f), 0.01f))
                                {
                                    GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 3.5f, py, pz + 4f), Quaternion.Euler(-90, 180, 0));
                                    w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w3, mGen.roomBiome[roomNow]);
                                }
                                if (!Physics.CheckSphere(new Vector3(px + 3.5f, py + 1f, pz + 4f - 0.5f), 0.01f))
                                {
                                    GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 3.5f, py, pz + 4f), Quaternion.Euler(-90, 180, 0));
                                    w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w4, mGen.roomBiome[roomNow]);
                                }
                            }
                            if (mGen.wallMapHorExpand[x * 2, y, z - 1] == 2)
                            {
                                GameObject w1 = Instantiate(wallPrefab, new Vector3(px - 1.5f, py, pz + 4f), Quaternion.Euler(-90, 180, 0)); //Wall E
                                w1.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w1, mGen.roomBiome[roomNow]);
                            }
                            if (mGen.wallMapHorExpand[x * 2 + 1, y, z - 1] == 2)
                            {
                                GameObject w2 = Instantiate(wallPrefab, new Vector3(px + 1.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 180)); //Wall W
                                w2.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w2, mGen.roomBiome[roomNow]);
                            }

                            // The outward face is added only when cell z − 1 has no floor.
                            // Otherwise cell z − 1 builds its facing side from this same entry on
                            // its pz − 4 side.
                            if (mGen.floorPresent[x, y, z - 1] == 0)
                            {
                                if (mGen.wallMapHorExpand[x * 2, y, z - 1] == 2 || mGen.wallMapHorExpand[x * 2 + 1, y, z - 1] == 2 || mGen.wallMapHorExpand[x * 2, y, z - 1] == 3 || mGen.wallMapHorExpand[x * 2 + 1, y, z - 1] == 3)
                                {
                                    if (!Physics.CheckSphere(new Vector3(px - 3.5f, py + 1f, pz + 4f + 0.5f), 0.01f))
                                    {
                                        GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 3.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 0));
                                        w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                        ChangeWallTexture(w3, "slum_alley");
                                    }
                                    if (!Physics.CheckSphere(new Vector3(px + 3.5f, py + 1f, pz + 4f + 0.5f), 0.01f))
                                    {
                                        GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 3.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 0));
                                        w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                        ChangeWallTexture(w4, "slum_alley");
                                    }
                                }
                                if (mGen.wallMapHorExpand[x * 2, y, z - 1] == 2)
                                {
                                    GameObject w5 = Instantiate(wallPrefab, new Vector3(px - 1.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 0)); //Wall E
                                    w5.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w5, "slum_alley");
                                }
                                if (mGen.wallMapHorExpand[x * 2 + 1, y, z - 1] == 2)
                                {
                                    GameObject w6 = Instantiate(wallPrefab, new Vector3(px + 1.5f, py, pz + 4f), Quaternion.Euler(-90, 0, 0)); //Wall W
                                    w6.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w6, "slum_alley");
                                }
                            }
                        }
                    }

                    // Side toward higher z, at world pz − 4. At the last z index both faces are
                    // always built. Rotation 0 carries the room biome and 180 the outward
                    // slum_alley face, the reverse of the z = 0 side.
                    if (z == mGen.mainSize - 1)
                    {
                        if (mGen.floorPresent[x, y, z] > 0)
                        {
                            if (!Physics.CheckSphere(new Vector3(px - 3.5f, py + 1f, pz - 4f + 0.5f), 0.01f))
                            {
                                GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 3.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 0));
                                w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w3, mGen.roomBiome[roomNow]);
                            }
                            if (!Physics.CheckSphere(new Vector3(px + 3.5f, py + 1f, pz - 4f + 0.5f), 0.01f))
                            {
                                GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 3.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 0));
                                w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w4, mGen.roomBiome[roomNow]);
                            }

                            GameObject w1 = Instantiate(wallPrefab, new Vector3(px - 1.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 0)); //Wall E
                            w1.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w1, mGen.roomBiome[roomNow]);
                            GameObject w2 = Instantiate(wallPrefab, new Vector3(px + 1.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 0)); //Wall W
                            w2.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w2, mGen.roomBiome[roomNow]);

                            if (!Physics.CheckSphere(new Vector3(px - 3.5f, py + 1f, pz - 4f - 0.5f), 0.01f))
                            {
                                GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 3.5f, py, pz - 4f), Quaternion.Euler(-90, 180, 0));
                                w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w3, "slum_alley");
                            }
                            if (!Physics.CheckSphere(new Vector3(px + 3.5f, py + 1f, pz - 4f - 0.5f), 0.01f))
                            {
                                GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 3.5f, py, pz - 4f), Quaternion.Euler(-90, 180, 0));
                                w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w4, "slum_alley");
                            }
                            GameObject w5 = Instantiate(wallPrefab, new Vector3(px - 1.5f, py, pz - 4f), Quaternion.Euler(-90, 180, 0)); //Wall E
                            w5.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w5, "slum_alley");
                            GameObject w6 = Instantiate(wallPrefab, new Vector3(px + 1.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 180)); //Wall W
                            w6.transform.parent = this.GetComponent<Database>().levels[y].transform;
                            ChangeWallTexture(w6, "slum_alley");
                        }
                    }
                    else
                    {
                        // Boundary with cell z + 1, read from wallMapHorExpand[.., z]. Cell z + 1
                        // reads the same entry for its pz + 4 side, so the map needs layers for z
                        // indices 0 to mainSize − 2.
                        if (mGen.floorPresent[x, y, z] > 0)
                        {
                            if (mGen.wallMapHorExpand[x * 2, y, z] == 2 || mGen.wallMapHorExpand[x * 2 + 1, y, z] == 2 || mGen.wallMapHorExpand[x * 2, y, z] == 3 || mGen.wallMapHorExpand[x * 2 + 1, y, z] == 3)
                            {
                                if (!Physics.CheckSphere(new Vector3(px - 3.5f, py + 1f, pz - 4f + 0.5f), 0.01f))
                                {
                                    GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 3.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 0));
                                    w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w3, mGen.roomBiome[roomNow]);
                                }
                                if (!Physics.CheckSphere(new Vector3(px + 3.5f, py + 1f, pz - 4f + 0.5f), 0.01f))
                                {
                                    GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 3.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 0));
                                    w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w4, mGen.roomBiome[roomNow]);
                                }
                            }
                            if (mGen.wallMapHorExpand[x * 2, y, z] == 2)
                            {
                                GameObject w1 = Instantiate(wallPrefab, new Vector3(px - 1.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 0)); //Wall E
                                w1.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w1, mGen.roomBiome[roomNow]);
                            }
                            if (mGen.wallMapHorExpand[x * 2 + 1, y, z] == 2)
                            {
                                GameObject w2 = Instantiate(wallPrefab, new Vector3(px + 1.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 0)); //Wall W
                                w2.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                ChangeWallTexture(w2, mGen.roomBiome[roomNow]);
                            }

                            // The outward face is added only when cell z + 1 has no floor. Index z
                            // + 1 stays in range because this branch runs only for z < mainSize −
                            // 1.
                            if (mGen.floorPresent[x, y, z + 1] == 0)
                            {
                                if (mGen.wallMapHorExpand[x * 2, y, z] == 2 || mGen.wallMapHorExpand[x * 2 + 1, y, z] == 2 || mGen.wallMapHorExpand[x * 2, y, z] == 3 || mGen.wallMapHorExpand[x * 2 + 1, y, z] == 3)
                                {
                                    if (!Physics.CheckSphere(new Vector3(px - 3.5f, py + 1f, pz - 4f - 0.5f), 0.01f))
                                    {
                                        GameObject w3 = Instantiate(wall1Prefab, new Vector3(px - 3.5f, py, pz - 4f), Quaternion.Euler(-90, 180, 0));
                                        w3.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                        ChangeWallTexture(w3, "slum_alley");
                                    }
                                    if (!Physics.CheckSphere(new Vector3(px + 3.5f, py + 1f, pz - 4f - 0.5f), 0.01f))
                                    {
                                        GameObject w4 = Instantiate(wall1Prefab, new Vector3(px + 3.5f, py, pz - 4f), Quaternion.Euler(-90, 180, 0));
                                        w4.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                        ChangeWallTexture(w4, "slum_alley");
                                    }
                                }
                                if (mGen.wallMapHorExpand[x * 2, y, z] == 2)
                                {
                                    GameObject w5 = Instantiate(wallPrefab, new Vector3(px - 1.5f, py, pz - 4f), Quaternion.Euler(-90, 180, 0)); //Wall E
                                    w5.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w5, "slum_alley");
                                }
                                if (mGen.wallMapHorExpand[x * 2 + 1, y, z] == 2)
                                {
                                    GameObject w6 = Instantiate(wallPrefab, new Vector3(px + 1.5f, py, pz - 4f), Quaternion.Euler(-90, 0, 180)); //Wall W
                                    w6.transform.parent = this.GetComponent<Database>().levels[y].transform;
                                    ChangeWallTexture(w6, "slum_alley");
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places everything that is not structure: doors, stairs, the player, and then per-room
    /// waypoints and enemies. It converts grid cells to world positions with mGen.physVector and
    /// uses this GameObject's Database for level parents and shared lists. The player is spawned
    /// before the room loop because each enemy is added to the player's PlayerMoves as it spawns.
    /// </summary>
    void AddItems()
    {
        for (int i = 0; i < mGen.doorwayStart.Count; i++)
        {
            // Only doorways of type 1 get a door object; doorways of any other type are skipped
            // here.
            if (mGen.doorwayType[i] == 1)
            {
                Vector3 start = mGen.physVector(mGen.doorwayStart[i]);
                Vector3 end = mGen.physVector(mGen.doorwayEnd[i]);
                // The door's orientation follows the doorway's direction. Equal world x at both
                // ends gives rotation 0 with a −1.5 shift in x, and equal z gives rotation 90 with
                // a +1.5 shift in z. For example, ends (10, 0, 20) and (10, 0, 28) give midpoint
                // (10, 0, 24) and a door at (8.5, 0, 24). A doorway with neither coordinate
                // exactly equal gets no door.
                if (start.x == end.x) { 
                    // The grid y of the doorway start selects the level parent, so doorwayStart
                    // values are grid cells with y as the level index.
                    Instantiate(doorPrefab[0] ,start + (end-start)/2+new Vector3(-1.5f,0,0), Quaternion.Euler(-90, 0, 0)).transform.parent = GetComponent<Database>().levels[mGen.doorwayStart[i].y].transform;
                }
                else if (start.z == end.z)
                {
                    Instantiate(doorPrefab[0], start + (end - start) / 2 + new Vector3(0, 0, 1.5f), Quaternion.Euler(-90, 90, 0)).transform.parent = GetComponent<Database>().levels[mGen.doorwayStart[i].y].transform;
                }
            }
        }

        for (int i = 0; i < mGen.stairsStart.Count; i++) //Stairs
        {
            float tilt = 0f; //Rotation of 90 degree steps
            // stairsSide 0, 1, 2 and 3 map to 180, 0, 270 and 90 degrees on the third Euler angle;
            // any other value keeps the initial 0.
            if (mGen.stairsSide[i] == 1)
            {
                tilt = 0f;
            }
            if (mGen.stairsSide[i] == 0)
            {
                tilt = 180f;
            }
            if (mGen.stairsSide[i] == 2)
            {
                tilt = 270f;
            }
            if (mGen.stairsSide[i] == 3)
            {
                tilt = 90f;
            }
            // Stairs are placed at their start cell's world position and parented to that cell's
            // level.
            Instantiate(stairs0Prefab, mGen.physVector(mGen.stairsStart[i]), Quaternion.Euler(-90, 0, tilt)).transform.parent = GetComponent<Database>().levels[mGen.stairsStart[i].y].transform;
        }
        
        // The player is spawned unparented at the map's start cell, and the instance is stored
        // both in this component and on the Database.
        player = Instantiate(playerObject, mGen.physVector(mGen.mainStart), Quaternion.Euler(0, 0, 0));
        GetComponent<Database>().player = player;
        // The player's PlayerMoves receives mGen's focusSign and f2 as they stand at this point.
        player.GetComponent<PlayerMoves>().focusSign = mGen.focusSign;
        player.GetComponent<PlayerMoves>().f2 = mGen.f2;
        // Setting nextPosition to the spawn position lines up the NavMeshAgent's simulated
        // position with the transform it was instantiated at.
        player.GetComponent<UnityEngine.AI.NavMeshAgent>().nextPosition = player.transform.position;

        //EnemyNumber
        for (int i = 0; i < mGen.roomsNumber; i++)
        {
            //Waypoints
            int numWp = Random.Range(0, 3);
            // Each room gets 0, 1 or 2 waypoints from Range(0, 3). roomWaypoints gathers only this
            // room's waypoints, so enemies spawned in this room receive only these, while
            // Database.EnemyWaypoints collects waypoints from every room.
            List<GameObject> roomWaypoints = new List<GameObject>();
            if (numWp > 0)
            {
                for (int j = 0; j < numWp; j++)
                {
                    // Random.Range on ints excludes the maximum, so the + 1 makes roomEnd
                    // inclusive. A room from (2, 3) to (5, 6) yields x in 2–5 and z in 3–6 on the
                    // room's level. Two draws may land on the same cell.
                    Vector3Int cell = new Vector3Int(Random.Range(mGen.roomStart[i].x, mGen.roomEnd[i].x + 1), mGen.roomLevel[i], Random.Range(mGen.roomStart[i].y, mGen.roomEnd[i].y + 1));
                    Vector3 spawnPos = mGen.physVector(cell);
                    GameObject waypoint = Instantiate(waypointPrefab, spawnPos, Quaternion.Euler(0, 0, 0));
                    // Waypoints are parented under waypointsObject rather than a level object.
                    waypoint.transform.parent = waypointsObject.transform;
                    GetComponent<Database>().EnemyWaypoints.Add(waypoint);
                    roomWaypoints.Add(waypoint);
                }
            }

            // Range(0, 2) gives 0 or 1, so a room gets at most one enemy and the inner loop runs
            // at most once.
            int numEnemy = Random.Range(0, 2);
            if (numEnemy > 0)
            {
                for (int j = 0; j < numEnemy; j++)
                {
                    // Enemy cells are drawn the same way as waypoint cells, independently of them,
                    // so an enemy need not start on one of its waypoints.
                    Vector3Int cell = new Vector3Int(Random.Range(mGen.roomStart[i].x, mGen.roomEnd[i].x + 1), mGen.roomLevel[i], Random.Range(mGen.roomStart[i].y, mGen.roomEnd[i].y + 1));
                    Vector3 spawnPos = mGen.physVector(cell);
                    GameObject enemy = Instantiate(enemyPrefab, spawnPos, Quaternion.Euler(0, 0, 0));
                    // Each enemy gets this component's Database and a copy of this room's waypoint
                    // list, which is empty when the room drew no waypoints. It is then added to
                    // the player's enemiesInRange list. Enemies are left unparented, unlike the
                    // level geometry.
                    enemy.GetComponent<Movement>().dBase = GetComponent<Database>();
                    enemy.GetComponent<EnemyMoves>().waypoints.AddRange(roomWaypoints);
                    player.GetComponent<PlayerMoves>().enemiesInRange.Add(enemy);
                }
            }
        }
    }
}
