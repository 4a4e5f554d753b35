/*
 * Generates a random multi-level grid map of rectangular rooms when the component wakes, then
 * derives wall and doorway grids from it. Rooms lays down a first room and grows the rest outward
 * through recursive AddRoom calls, which carve rectangles beside existing rooms, and
 * AddRoomUpstairs calls, which copy a room's footprint onto the level above joined by stairs. All
 * of them write the shared floorPresent grid, the per-room arrays and the doorway and stairs
 * lists, with roomsNumber counting the filled room slots. BasicWalls then outlines every room,
 * BasicDoorways opens the recorded doorways in those outlines, and ExpandedWalls splits each wall
 * segment into two halves. physVector converts a grid cell into a world position.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapGenerator : MonoBehaviour
{
    public GameObject focusSign;
    public GameObject f2;
    public GameObject itemTakeIcon;
    /// <summary>
    /// Number of floors, the middle index of floorPresent and the wall maps; upstairs rooms are
    /// only built from rooms below mainLevels - 1.
    /// </summary>
    public int mainLevels = 3;
    /// <summary>
    /// Width and depth of the square grid in cells; each wall map has one fewer slot than cells
    /// along the axis its boundaries separate.
    /// </summary>
    public int mainSize = 14;
    /// <summary>
    /// Base offset for physVector, the world position that cell (0,0,0) maps to.
    /// </summary>
    public Vector3 physDimensions = new Vector3(90, 2, -30);
    /// <summary>
    /// First corner of room 0 as chosen in Rooms, with the level in y.
    /// </summary>
    public Vector3Int mainStart;
    public Vector3Int mainEnd;
    /// <summary>
    /// Capacity of every per-room array; AddRoom and AddRoomUpstairs do nothing once roomsNumber
    /// reaches it, which is also what ends their recursion.
    /// </summary>
    public int roomsMaxNumber = 25;
    /// <summary>
    /// Count of filled room slots; AddRoomToArrays increments it, and the add methods pass its
    /// current value as the next room's index, so slots 0 to roomsNumber - 1 fill in order.
    /// </summary>
    public int roomsNumber;
    /// <summary>
    /// Parallel lists, one entry per doorway at the same index: the two orthogonally adjacent cells
    /// it joins (y is the level) and its type, 3 when created for a slum_alley room and 1
    /// otherwise.
    /// </summary>
    public List<Vector3Int> doorwayStart = new List<Vector3Int>();
    public List<Vector3Int> doorwayEnd = new List<Vector3Int>();
    public List<int> doorwayType = new List<int>();
    /// <summary>
    /// Parallel lists per staircase: its lower cell and a direction index from 0 to 3 chosen in
    /// AddRoomUpstairs.
    /// </summary>
    public List<Vector3Int> stairsStart = new List<Vector3Int>();
    public List<int> stairsSide = new List<int>();

    /// <summary>
    /// Occupancy per cell [x, level, z]: 0 empty, 1 ordinary room, 2 slum_alley room, 3 the landing
    /// cell above a staircase. Placement checks treat any value above 0 as taken.
    /// </summary>
    public int[,,] floorPresent;
    /// <summary>
    /// Per-room parallel arrays indexed by room number: inclusive corner cells (x in .x, z in .y),
    /// level and biome. roomStart always holds the smaller coordinate on both axes.
    /// </summary>
    public Vector2Int[] roomStart;
    public Vector2Int[] roomEnd;
    public int[] roomLevel;
    public string[] roomBiome;
    /// <summary>
    /// Boundary grids: VertBasic[x, level, z] is the edge between columns x and x+1 in row z,
    /// HorBasic[x, level, z] the edge between rows z and z+1 in column x. 0 means no wall, 2 a room
    /// outline, 1 and 3 doorway types.
    /// </summary>
    int[,,] wallMapVertBasic;
    int[,,] wallMapHorBasic;
    /// <summary>
    /// The same boundaries at double resolution along their length, two halves per basic segment,
    /// filled by ExpandedWalls.
    /// </summary>
    public int[,,] wallMapVertExpand;
    public int[,,] wallMapHorExpand;

    /// <summary>
    /// The order matters: the arrays must exist before Rooms writes them, outlines must be drawn
    /// before BasicDoorways overwrites segments with doorway types, and ExpandedWalls reads the
    /// finished basic maps.
    /// </summary>
    void Awake()
    {
        InstantiateArrays();
        Rooms();
        BasicWalls();
        BasicDoorways();
        ExpandedWalls();
    }

    void InstantiateArrays()
    {
        // Sizes come from the inspector values, so mainSize, mainLevels and roomsMaxNumber must be
        // set before Awake; with mainSize 14 the vertical basic map is 13 x levels x 14 and its
        // expanded form 13 x levels x 28.
        floorPresent = new int[mainSize, mainLevels, mainSize];
        roomStart = new Vector2Int[roomsMaxNumber];
        roomEnd = new Vector2Int[roomsMaxNumber];
        roomLevel = new int[roomsMaxNumber];
        roomBiome = new string[roomsMaxNumber];
        wallMapVertBasic = new int[mainSize - 1, mainLevels, mainSize];
        wallMapHorBasic = new int[mainSize, mainLevels, mainSize - 1];
        wallMapVertExpand = new int[(mainSize - 1), mainLevels, mainSize * 2];
        wallMapHorExpand = new int[mainSize * 2, mainLevels, (mainSize - 1)];
    }

    public Vector3 physVector(Vector3Int vector)
    {
        // Each grid step is 8 world units horizontally and 7 vertically, with x and z decreasing
        // as indices grow; with the default offset, cell (1,1,1) maps to (82, 9, -38).
        return new Vector3(physDimensions.x - 8 * vector.x, physDimensions.y + 7 * vector.y, physDimensions.z - 8 * vector.z);
    }

    void Rooms()
    {
        // Room 0 is a random slum_alley rectangle on level 0 and every other room grows from it.
        // Three attempts first try long slum_alley rooms off it, then 600 attempts add random
        // rooms, each recursing into branches until roomsMaxNumber rooms exist.
        int level = 0;
        roomLevel[0] = level;
        int branchRandom0 = Random.Range(0, 5);
        // Integer Random.Range excludes its maximum. Because branchRandom1 exceeds branchRandom0,
        // roomEnd[0].x = branchRandom0 + mainSize - branchRandom1 stays at most mainSize - 1; for
        // example 2 and 5 with size 14 give columns 2 to 11.
        int branchRandom1 = Random.Range(branchRandom0 + 1, mainSize / 2);
        int branchRandom2 = Random.Range(0, 4);
        // The z start lies in mainSize/2 - 4 to mainSize/2 + 3 (3 to 10 for size 14), and adding
        // branchRandom2 (0 to 3) keeps the far z edge within 13 for size 14.
        mainStart = new Vector3Int(branchRandom0, level, Random.Range(mainSize / 2 - 4, mainSize / 2 + 4));
        roomStart[0] = new Vector2Int(mainStart.x, mainStart.z);
        Debug.Log(branchRandom1);
        roomEnd[0] = new Vector2Int(mainStart.x + (mainSize - branchRandom1), mainStart.z + branchRandom2);
        AddRoomToArrays(0, "slum_alley", -1);
        for (int i=0; i<3; i++)
        {
            // A side size of 0 with forward size (mainSize - 2) / 2 asks for one-cell-wide
            // corridors, up to 6 long for size 14.
            AddRoom(roomsNumber, 0, roomLevel[0], "slum_alley", (mainSize - 2) / 2, 0, 2, false);
        }
        for (int i = 0; i < 600; i++)
        {
            AddRoom(roomsNumber, 0, roomLevel[0], "", -1, -1, 2, false);
        }
    }

    /// <summary>
    /// Tries once to attach a rectangle to an edge of room oldRoomNum, growing away from it on
    /// newLevel, which in every call shown equals the old room's level. On success it fills slot
    /// newRoomNum, which must equal roomsNumber, records a doorway, tries a stacked room above, may
    /// add a second doorway, then recurses branches times from the new room. A failed check returns
    /// without writing any field.
    /// </summary>
    void AddRoom(int newRoomNum, int oldRoomNum, int newLevel, string biome, int preferedForwardSize, int preferedSideSize, int branches, bool checkFoundations)
    {
        if (roomsNumber < roomsMaxNumber)
        {
            // Direction vectors in (x, z): 0 toward lower z, 1 higher z, 2 lower x, 3 higher x.
            // The same index picks the old room's edge and the growth direction.
            Vector2Int[] side = { new Vector2Int(0, -1), new Vector2Int(0, 1), new Vector2Int(-1, 0), new Vector2Int(1, 0) };
            // Forward size 1 to 4 and side size 1 to 3 unless a non-negative preference overrides
            // them; a side size of 0 gives a room one cell wide.
            int forwardSize = Random.Range(1, 5);
            if (preferedForwardSize >= 0)
            {
                forwardSize = preferedForwardSize;
            }
            int sideSize = Random.Range(1, 4);
            if (preferedSideSize >= 0)
            {
                sideSize = preferedSideSize;
            }
            Vector2Int roomSizeRandom = new Vector2Int(forwardSize, sideSize);
            int entranceSide = Random.Range(0, 4);
            int entranceRandom = 0;
            // A cell along the chosen edge; the exclusive maximum means the last column or row of
            // an edge longer than one cell is not picked.
            if (entranceSide == 0 || entranceSide == 1)
            {
                entranceRandom = Random.Range(roomStart[oldRoomNum].x, roomEnd[oldRoomNum].x);
            }
            if (entranceSide == 2 || entranceSide == 3)
            {
                entranceRandom = Random.Range(roomStart[oldRoomNum].y, roomEnd[oldRoomNum].y);
            }
            // entrancePos is the old room's edge cell and potentialRoomEntrance the cell just
            // outside it, the new room's first cell. Example: side 3 on x edge 5 at row 4 gives
            // (5,4) and (6,4).
            Vector2Int entrancePos = new Vector2Int(1000, 1000);
            if (entranceSide == 0)
            {
                entrancePos = new Vector2Int(entranceRandom, roomStart[oldRoomNum].y);
            }
            if (entranceSide == 1)
            {
                entrancePos = new Vector2Int(entranceRandom, roomEnd[oldRoomNum].y);
            }
            if (entranceSide == 2)
            {
                entrancePos = new Vector2Int(roomStart[oldRoomNum].x, entranceRandom);
            }
            if (entranceSide == 3)
            {
                entrancePos = new Vector2Int(roomEnd[oldRoomNum].x, entranceRandom);
            }
            Vector2Int potentialRoomEntrance = entrancePos + side[entranceSide];

            // Rejected when a staircase lies in the 3x3x3 block around the old edge cell (see
            // areThereStairs) or when the outside cell leaves the grid.
            if ((!(areThereStairs(entrancePos, oldRoomNum))) && potentialRoomEntrance.x >= 0 && potentialRoomEntrance.x < mainSize && potentialRoomEntrance.y >= 0 && potentialRoomEntrance.y < mainSize)
            {
                bool potentialCanBeEntrance = true;
                // For upstairs growth the cell below the new entrance must be floor of type 1 or
                // 3, so the room does not start over empty space or slum_alley floor.
                if (checkFoundations)
                {
                    if (floorPresent[potentialRoomEntrance.x, newLevel - 1, potentialRoomEntrance.y] == 0 || floorPresent[potentialRoomEntrance.x, newLevel - 1, potentialRoomEntrance.y] == 2)
                    {
                        potentialCanBeEntrance = false;
                    }
                }
                if (floorPresent[potentialRoomEntrance.x, newLevel, potentialRoomEntrance.y] == 0)
                {
                    if (potentialCanBeEntrance)
                    {
                        // length becomes the count of consecutive usable cells starting at the
                        // entrance: j runs downward and every blocked step sets length to j - 1,
                        // so the smallest blocked j wins. Example: forward 4 with j = 3 blocked
                        // gives 2. Usable means inside the grid, empty, and, with foundations,
                        // over type-1 floor.
                        int length = roomSizeRandom.x;
                        //Forward loop
                        for (int j = roomSizeRandom.x; j > 0; j--)
                        {
                            bool endRoomForwardHere = true;
                            // h only takes the value 0, so only the room's centre line is scanned
                            // here.
                            for (int h = 0; h <= 0; h++)
                            {
                                // Swapping the direction's components gives the perpendicular
                                // axis: (0,-1) becomes (-1,0), (1,0) becomes (0,1).
                                Vector2Int sideVert = new Vector2Int(side[entranceSide].y, side[entranceSide].x);
                                Vector2 newXYForward = (Vector2)entrancePos + j * side[entranceSide] + h * sideVert;
                                Vector2Int newPosForward = new Vector2Int((int)Mathf.Floor(newXYForward.x), (int)Mathf.Floor(newXYForward.y));
                                if (newPosForward.x >= 0 && newPosForward.x < mainSize && newPosForward.y >= 0 && newPosForward.y < mainSize)
                                {
                                    if (floorPresent[newPosForward.x, newLevel, newPosForward.y] == 0)
                                    {
                                        if (checkFoundations && floorPresent[newPosForward.x, newLevel - 1, newPosForward.y] != 1)
                                        {
                                            endRoomForwardHere = false;
                                        }
                                    }
                                    else
                                    {
                                        endRoomForwardHere = false;
                                    }
                                }
                                else
                                {
                                    endRoomForwardHere = false;
                                }
                            }
                            if (!(endRoomForwardHere))
                            {
                                length = (j - 1);
                            }
                        }
                        //Left and right loop
                        int minusWidth = roomSizeRandom.y;
                        int plusWidth = roomSizeRandom.y;
                        // Same downward scan per column offset k across the found length:
                        // minusWidth becomes the count of consecutive free columns toward
                        // -sideVert, and the next loop finds plusWidth toward +sideVert. Each side
                        // narrows independently, giving a room minusWidth + plusWidth + 1 cells
                        // across. With length 0 the inner loop never runs.
                        for (int k = roomSizeRandom.y; k > 0; k--)
                        {
                            bool endRoom = true;
                            for (int n = 0; n < length; n++)
                            {
                                Vector2Int sideVert = new Vector2Int(side[entranceSide].y, side[entranceSide].x);
                                Vector2 newXY = potentialRoomEntrance - k * sideVert + n * side[entranceSide];
                                Vector2Int newPos = new Vector2Int((int)Mathf.Floor(newXY.x), (int)Mathf.Floor(newXY.y));
                                if (newPos.x >= 0 && newPos.x < mainSize && newPos.y >= 0 && newPos.y < mainSize)
                                {
                                    if (floorPresent[newPos.x, newLevel, newPos.y] > 0)
                                    {
                                        endRoom = false;
                                    }
                                    else if (checkFoundations && floorPresent[newPos.x, newLevel - 1, newPos.y] != 1)
                                    {
                                        endRoom = false;
                                    }
                                }
                                else
                                {
                                    endRoom = false;
                                }
                            }
                            if (!(endRoom))
                            {
                                minusWidth = (k - 1);
                            }
                        }
                        // Mirror of the previous scan on the +sideVert side.
                        for (int m = roomSizeRandom.y; m > 0; m--)
                        {
                            bool endRoom = true;
                            for (int k = 0; k < length; k++)
                            {
                                Vector2Int sideVert = new Vector2Int(side[entranceSide].y, side[entranceSide].x);
                                Vector2 newXY = potentialRoomEntrance + k * side[entranceSide] + m * sideVert;
                                Vector2Int newPos = new Vector2Int((int)Mathf.Floor(newXY.x), (int)Mathf.Floor(newXY.y));
                                if (newPos.x >= 0 && newPos.x < mainSize && newPos.y >= 0 && newPos.y < mainSize)
                                {
                                    if (floorPresent[newPos.x, newLevel, newPos.y] > 0)
                                    {
                                        endRoom = false;
                                    }
                                    else if (checkFoundations && floorPresent[newPos.x, newLevel - 1, newPos.y] != 1)
                                    {
                                        endRoom = false;
                                    }
                                }
                                else
                                {
                                    endRoom = false;
                                }
                            }
                            if (!(endRoom))
                            {
                                plusWidth = (m - 1);
                            }
                        }
                        // A length of 0 means the entrance cell itself was unusable, so nothing is
                        // built.
                        if (length > 0)
                        {
                            Debug.Log("Created new room, size is: " + length + " forward, " + plusWidth + " minus," + minusWidth + " plus");
                            roomLevel[newRoomNum] = newLevel;
                            // Turns length and widths into inclusive corners with roomStart as the
                            // lower corner. -sideVert is +x for side 0 and -x for side 1, hence
                            // the swapped width roles. Example: side 3 from (6,4) with length 3,
                            // minusWidth 1 and plusWidth 2 gives (6,3) to (8,6).
                            if (entranceSide == 0)
                            {
                                roomStart[newRoomNum] = new Vector2Int(potentialRoomEntrance.x - plusWidth, potentialRoomEntrance.y - (length - 1));
                                roomEnd[newRoomNum] = new Vector2Int(potentialRoomEntrance.x + minusWidth, potentialRoomEntrance.y);
                            }
                            if (entranceSide == 1)
                            {
                                roomStart[newRoomNum] = new Vector2Int(potentialRoomEntrance.x - minusWidth, potentialRoomEntrance.y);
                                roomEnd[newRoomNum] = new Vector2Int(potentialRoomEntrance.x + plusWidth, potentialRoomEntrance.y + (length - 1));
                            }
                            if (entranceSide == 2)
                            {
                                roomStart[newRoomNum] = new Vector2Int(potentialRoomEntrance.x - (length - 1), potentialRoomEntrance.y - plusWidth);
                                roomEnd[newRoomNum] = new Vector2Int(potentialRoomEntrance.x, potentialRoomEntrance.y + minusWidth);
                            }
                            if (entranceSide == 3)
                            {
                                roomStart[newRoomNum] = new Vector2Int(potentialRoomEntrance.x, potentialRoomEntrance.y - minusWidth);
                                roomEnd[newRoomNum] = new Vector2Int(potentialRoomEntrance.x + (length - 1), potentialRoomEntrance.y + plusWidth);
                            }
                            // The doorway joins the old edge cell to the new entrance cell at the
                            // new room's level.
                            doorwayStart.Add(new Vector3Int(entrancePos.x, roomLevel[newRoomNum], entrancePos.y));
                            doorwayEnd.Add(new Vector3Int(potentialRoomEntrance.x, roomLevel[newRoomNum], potentialRoomEntrance.y));
                            // The type follows the biome argument, not the biome AddRoomToArrays
                            // may pick at random, so only rooms requested as slum_alley get type
                            // 3.
                            if (biome == "slum_alley")
                            {
                                doorwayType.Add(3);
                            } else
                            {
                                doorwayType.Add(1);
                            }
                            // Marks the floor and increments roomsNumber, so the slot index passed
                            // onward is the next free one.
                            AddRoomToArrays(newRoomNum, biome, -1);
                            // Thirty tries at a stacked room, each passing the entrance cell so
                            // the staircase avoids it. AddRoomUpstairs needs the whole footprint
                            // above empty, so at most one room is stacked directly above.
                            for (int i = 0; i < 30; i++)
                            {
                                AddRoomUpstairs(roomsNumber, newRoomNum, "", 200, potentialRoomEntrance);
                            }
                            // Picks an edge for an extra doorway. The edge the room was entered
                            // through (1 for side 0, 0 for side 1, 3 for side 2, 2 for side 3) is
                            // rerolled up to four times and is also excluded in the conditions
                            // below, so rerolling makes one of the other three edges likelier.
                            int upstairsConnections = Random.Range(0, 4);
                            if (entranceSide == 0)
                            {
                                if (upstairsConnections == 1) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 1) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 1) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 1) { upstairsConnections = Random.Range(0, 4); }
                            }
                            if (entranceSide == 1)
                            {
                                if (upstairsConnections == 0) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 0) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 0) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 0) { upstairsConnections = Random.Range(0, 4); }
                            }
                            if (entranceSide == 2)
                            {
                                if (upstairsConnections == 3) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 3) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 3) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 3) { upstairsConnections = Random.Range(0, 4); }
                            }
                            if (entranceSide == 3)
                            {
                                if (upstairsConnections == 2) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 2) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 2) { upstairsConnections = Random.Range(0, 4); }
                                if (upstairsConnections == 2) { upstairsConnections = Random.Range(0, 4); }
                            }
                            // Each branch picks a cell along one edge (its last cell excluded when
                            // the edge is longer than one cell), requires an occupied neighbour
                            // outside it and no stairs near either cell, then records a type-1
                            // doorway. Edge 0 is the low-z side, 1 high z, 2 low x, 3 high x.
                            if ((upstairsConnections == 0) && roomStart[newRoomNum].y > 0 && entranceSide != 1 && roomLevel[newRoomNum] < mainLevels)
                            {
                                int randomPossibleConnectionPos = Random.Range(roomStart[newRoomNum].x, roomEnd[newRoomNum].x);
                                if (floorPresent[randomPossibleConnectionPos, roomLevel[newRoomNum], roomStart[newRoomNum].y - 1] > 0 && !(areThereStairs(new Vector2Int(randomPossibleConnectionPos, roomStart[newRoomNum].y - 1), newRoomNum)) && !(areThereStairs(new Vector2Int(randomPossibleConnectionPos, roomStart[newRoomNum].y), newRoomNum)))
                                {
                                    doorwayStart.Add(new Vector3Int(randomPossibleConnectionPos, roomLevel[newRoomNum], roomStart[newRoomNum].y - 1));
                                    doorwayEnd.Add(new Vector3Int(randomPossibleConnectionPos, roomLevel[newRoomNum], roomStart[newRoomNum].y));
                                    doorwayType.Add(1);
                                }
                            }
                            if ((upstairsConnections == 1) && roomEnd[newRoomNum].y < mainSize - 1 && entranceSide != 0 && roomLevel[newRoomNum] < mainLevels)
                            {
                                int randomPossibleConnectionPos = Random.Range(roomStart[newRoomNum].x, roomEnd[newRoomNum].x);
                                if (floorPresent[randomPossibleConnectionPos, roomLevel[newRoomNum], roomEnd[newRoomNum].y + 1] > 0 && !(areThereStairs(new Vector2Int(randomPossibleConnectionPos, roomEnd[newRoomNum].y + 1), newRoomNum)) && !(areThereStairs(new Vector2Int(randomPossibleConnectionPos, roomEnd[newRoomNum].y), newRoomNum)))
                                {
                                    doorwayStart.Add(new Vector3Int(randomPossibleConnectionPos, roomLevel[newRoomNum], roomEnd[newRoomNum].y + 1));
                                    doorwayEnd.Add(new Vector3Int(randomPossibleConnectionPos, roomLevel[newRoomNum], roomEnd[newRoomNum].y));
                                    doorwayType.Add(1);
                                }
                            }
                            if ((upstairsConnections == 2) && roomStart[newRoomNum].x > 0 && entranceSide != 3 && roomLevel[newRoomNum] < mainLevels)
                            {
                                int randomPossibleConnectionPos = Random.Range(roomStart[newRoomNum].y, roomEnd[newRoomNum].y);
                                if (floorPresent[roomStart[newRoomNum].x - 1, roomLevel[newRoomNum], randomPossibleConnectionPos] > 0 && !(areThereStairs(new Vector2Int(roomStart[newRoomNum].x - 1, randomPossibleConnectionPos), newRoomNum)) && !(areThereStairs(new Vector2Int(roomStart[newRoomNum].x, randomPossibleConnectionPos), newRoomNum)))
                                {
                                    doorwayStart.Add(new Vector3Int(roomStart[newRoomNum].x, roomLevel[newRoomNum], randomPossibleConnectionPos));
                                    doorwayEnd.Add(new Vector3Int(roomStart[newRoomNum].x - 1, roomLevel[newRoomNum], randomPossibleConnectionPos));
                                    doorwayType.Add(1);
                                }
                            }
                            if ((upstairsConnections == 3) && roomEnd[newRoomNum].x < mainSize - 1 && entranceSide != 2 && roomLevel[newRoomNum] < mainLevels)
                            {
                                int randomPossibleConnectionPos = Random.Range(roomStart[newRoomNum].y, roomEnd[newRoomNum].y);
                                if (floorPresent[roomEnd[newRoomNum].x + 1, roomLevel[newRoomNum], randomPossibleConnectionPos] > 0 && !(areThereStairs(new Vector2Int(roomEnd[newRoomNum].x + 1, randomPossibleConnectionPos), newRoomNum)) && !(areThereStairs(new Vector2Int(roomEnd[newRoomNum].x, randomPossibleConnectionPos), newRoomNum)))
                                {
                                    doorwayStart.Add(new Vector3Int(roomEnd[newRoomNum].x, roomLevel[newRoomNum], randomPossibleConnectionPos));
                                    doorwayEnd.Add(new Vector3Int(roomEnd[newRoomNum].x + 1, roomLevel[newRoomNum], randomPossibleConnectionPos));
                                    doorwayType.Add(1);
                                }
                            }
                            // Every branch starts from this new room with the same branch count
                            // and foundation rule; the roomsMaxNumber check ends the recursion.
                            for (int i = 0; i < branches; i++)
                            {
                                AddRoom(roomsNumber, newRoomNum, roomLevel[newRoomNum], "", -1, -1, branches, checkFoundations);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tries to copy room oldRoomNum's footprint onto the level above, joined by a staircase.
    /// Proceeds with 80% chance, only below the top level, only for rooms at least two cells each
    /// way, and only if every cell above the footprint is empty. A success recurses upward, looks
    /// for one extra doorway, then grows rooms sideways on the new level with foundation checks.
    /// </summary>
    void AddRoomUpstairs(int newRoomNum, int oldRoomNum, string biome, int branches, Vector2Int oldRoomEntryPos)
    {
        if (roomsNumber < roomsMaxNumber && Random.Range(0f, 100f) > 20f && roomLevel[oldRoomNum] < mainLevels - 1)
        {
            // These are extents minus one, so 1 or more means at least two cells on each axis,
            // e.g. columns 3 to 4.
            float prefferedWidth = roomEnd[oldRoomNum].x - roomStart[oldRoomNum].x;
            float prefferedHeight = roomEnd[oldRoomNum].y - roomStart[oldRoomNum].y;
            if (prefferedWidth >= 1f && prefferedHeight >= 1f)
            {
                bool oldRoomAboveIsOccupied = false;
                // Scans one level up; the level guard above keeps that index inside the array.
                for (int i = roomStart[oldRoomNum].x; i <= roomEnd[oldRoomNum].x; i++)
                {
                    for (int j = roomStart[oldRoomNum].y; j <= roomEnd[oldRoomNum].y; j++)
                    {
                        if (floorPresent[i, roomLevel[oldRoomNum] + 1, j] > 0)
                        {
                            oldRoomAboveIsOccupied = true;
                        }
                    }
                }
                if (!(oldRoomAboveIsOccupied))
                {
                    // Picks the staircase cell; the exclusive maxima keep it off the room's last
                    // column and row. It is rejected if it equals one of the listed corners, the
                    // cell the room was entered from, or lies near existing stairs.
                    Vector2Int randomPos = new Vector2Int(Random.Range(roomStart[oldRoomNum].x, roomEnd[oldRoomNum].x), Random.Range(roomStart[oldRoomNum].y, roomEnd[oldRoomNum].y));
                    if (!(randomPos == new Vector2Int(roomStart[oldRoomNum].x, roomStart[oldRoomNum].y) ||
                        (randomPos == new Vector2Int(roomStart[oldRoomNum].x, roomEnd[oldRoomNum].y)) ||
                        (randomPos == new Vector2Int(roomEnd[oldRoomNum].x, roomEnd[oldRoomNum].y)) ||
                        (randomPos == new Vector2Int(roomStart[oldRoomNum].x, roomEnd[oldRoomNum].y)) ||
                        (randomPos == oldRoomEntryPos) || (areThereStairs(randomPos, oldRoomNum))
                        ))
                    {
                        // Direction of the stairs: a cell on an x edge gets 0 or 1, a cell on a z
                        // edge gets 2 or 3 (overriding when both apply), and stairs near a
                        // neighbouring cell force the direction away from that neighbour. Interior
                        // cells keep 0.
                        int sideRandom = 0;
                        if (randomPos.x == roomStart[oldRoomNum].x || randomPos.x == roomEnd[oldRoomNum].x)
                        {
                            sideRandom = Random.Range(0, 2);
                            if (areThereStairs(randomPos + new Vector2Int(0, -1), oldRoomNum)) { sideRandom = 1; }
                            if (areThereStairs(randomPos + new Vector2Int(0, 1), oldRoomNum)) { sideRandom = 0; }
                        }
                        if (randomPos.y == roomStart[oldRoomNum].y || randomPos.y == roomEnd[oldRoomNum].y)
                        {
                            sideRandom = Random.Range(2, 4);
                            if (areThereStairs(randomPos + new Vector2Int(-1, 0), oldRoomNum)) { sideRandom = 3; }
                            if (areThereStairs(randomPos + new Vector2Int(1, 0), oldRoomNum)) { sideRandom = 2; }
                        }

                        stairsStart.Add(new Vector3Int(randomPos.x, roomLevel[oldRoomNum], randomPos.y));
                        stairsSide.Add(sideRandom);

                        // The landing is marked 3 before the new room is filled; AddRoomToArrays
                        // only writes cells still at 0, so it stays 3, and later foundation checks
                        // accept it as support only under an entrance cell.
                        floorPresent[randomPos.x, roomLevel[oldRoomNum] + 1, randomPos.y] = 3;
                        // The new room shares the old footprint exactly, one level up.
                        roomStart[newRoomNum] = roomStart[oldRoomNum];
                        roomEnd[newRoomNum] = roomEnd[oldRoomNum];
                        roomLevel[newRoomNum] = roomLevel[oldRoomNum] + 1;
                        AddRoomToArrays(newRoomNum, "", roomLevel[newRoomNum]);
                        Debug.Log("Created new upstairs room");
                        // Passing the staircase cell keeps the next staircase from starting on the
                        // same cell.
                        for (int i = 0; i < 30; i++)
                        {
                            AddRoomUpstairs(roomsNumber, newRoomNum, "", 200, randomPos);
                        }
                        // Up to 300 tries, stopping after the first that adds a doorway, to link
                        // the upper room to a neighbour on its own level besides the stairs; if
                        // all fail it keeps only the stairs.
                        bool connectedWithALlBianky = false;
                        for (int i = 0; i < 300; i++)
                        {
                            if (!connectedWithALlBianky)
                            {
                                if (AdditionalEntries(newRoomNum)) { connectedWithALlBianky = true; }
                            }
                        }
                        // Both callers shown pass 200 branches, but each attempt returns at once
                        // after roomsMaxNumber rooms exist.
                        for (int i = 0; i < branches; i++)
                        {
                            AddRoom(roomsNumber, newRoomNum, roomLevel[newRoomNum], "", -1, -1, branches, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when any staircase's lower cell is at Euclidean distance under 2 from pos at the room's
    /// level, which covers the whole 3x3x3 block around it, including the levels above and below.
    /// Example: stairs at (3,0,4) and query (4,4) for a level-1 room give about 1.41, so true.
    /// </summary>
    bool areThereStairs(Vector2Int pos, int roomNum)
    {
        if (stairsStart.Count > 0)
        {
            Vector3Int posNew = new Vector3Int(pos.x, roomLevel[roomNum], pos.y);
            for (int i = 0; i < stairsStart.Count; i++)
            {
                if (Vector3Int.Distance(posNew, stairsStart[i]) < 2.0f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Fills every still-empty footprint cell on the level with 2 for slum_alley or 1 otherwise,
    /// counts the room and stores its biome; a level of -1 means use roomLevel. Cells already set,
    /// such as landings or overlapped rooms, keep their value.
    /// </summary>
    void AddRoomToArrays(int roomNum, string biome, int level)
    {
        int usedLevel = level;
        if (level == -1)
        {
            usedLevel = roomLevel[roomNum];
        }
        for (int j = roomStart[roomNum].x; j <= roomEnd[roomNum].x; j++)
        {
            for (int k = roomStart[roomNum].y; k <= roomEnd[roomNum].y; k++)
            {
                if (floorPresent[j, usedLevel, k] == 0)
                {
                    if (biome == "slum_alley")
                    {
                        floorPresent[j, usedLevel, k] = 2;
                    } else
                    {
                        floorPresent[j, usedLevel, k] = 1;
                    }
                }
            }
        }
        roomsNumber++;
        // An empty biome gets an even pick between chinese_kitchen and an empty string; only the
        // stored biome changes, the floor codes above came from the argument.
        if (biome != "")
        {
            roomBiome[roomNum] = biome;
        } else
        {
            int randomBiome = Random.Range(0, 2);
            string[] biomes = { "chinese_kitchen", "" };
            roomBiome[roomNum] = biomes[randomBiome];
        }
    }

    /// <summary>
    /// Marks each room's outline with 2 in the boundary slot outside each edge cell, skipping grid
    /// borders that have no slot. Rooms sharing a boundary both write 2 there, and only edge cells
    /// write although every cell is visited.
    /// </summary>
    void BasicWalls()
    {
        Debug.Log("THERE IS " + roomsNumber + " ROOMS");
        for (int i = 0; i < roomsNumber; i++)
        {
            for (int j = roomStart[i].x; j <= roomEnd[i].x; j++)
            {
                for (int k = roomStart[i].y; k <= roomEnd[i].y; k++)
                {
                    // Low x edge j uses slot j - 1, between columns j-1 and j; high edge j uses
                    // slot j. Example: columns 2 to 5 write vertical slots 1 and 5.
                    if (j > 0 && j == roomStart[i].x)
                    {
                        wallMapVertBasic[j - 1, roomLevel[i], k] = 2;
                    }
                    if (j < mainSize - 1 && j == roomEnd[i].x)
                    {
                        wallMapVertBasic[j, roomLevel[i], k] = 2;
                    }
                    if (k > 0 && k == roomStart[i].y)
                    {
                        wallMapHorBasic[j, roomLevel[i], k - 1] = 2;
                    }
                    if (k < mainSize - 1 && k == roomEnd[i].y)
                    {
                        wallMapHorBasic[j, roomLevel[i], k] = 2;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overwrites the outline slot between each doorway's two cells with its type. Start and end
    /// come in either order, so the lower coordinate picks the slot; e.g. (4,0,6) to (4,0,5) sets
    /// HorBasic[4,0,5]. Pairs that differ on both x and z, or on neither, write nothing.
    /// </summary>
    void BasicDoorways()
    {
        for (int i = 0; i < doorwayStart.Count; i++)
        {
            if (doorwayStart[i].x == doorwayEnd[i].x)
            {
                if (doorwayStart[i].z > doorwayEnd[i].z)
                {
                    wallMapHorBasic[doorwayEnd[i].x, doorwayEnd[i].y, doorwayEnd[i].z] = doorwayType[i];
                }
                if (doorwayStart[i].z < doorwayEnd[i].z)
                {
                    wallMapHorBasic[doorwayStart[i].x, doorwayStart[i].y, doorwayStart[i].z] = doorwayType[i];
                }
            }
            if (doorwayStart[i].z == doorwayEnd[i].z)
            {
                if (doorwayStart[i].x > doorwayEnd[i].x)
                {
                    wallMapVertBasic[doorwayEnd[i].x, doorwayEnd[i].y, doorwayEnd[i].z] = doorwayType[i];
                }
                if (doorwayStart[i].x < doorwayEnd[i].x)
                {
                    wallMapVertBasic[doorwayStart[i].x, doorwayStart[i].y, doorwayStart[i].z] = doorwayType[i];
                }
            }
        }
    }

    /// <summary>
    /// Splits every basic segment into two halves along its length: a basic 0 becomes 1,1, a 2
    /// becomes 2,2, a 3 becomes 3,3, and a type-1 doorway becomes 1 then 2, because integer
    /// Random.Range(0, 1) can only return 0.
    /// </summary>
    void ExpandedWalls()
    {
        for (int x = 0; x < mainSize - 1; x++)
        {
            for (int y = 0; y < mainLevels; y++)
            {
                for (int z = 0; z < mainSize * 2; z++)
                {
                    if (wallMapVertExpand[x, y, z] == 0)
                    {
                        // z / 2 is integer division, so the Floor comparison holds and the pair
                        // written is z and z + 1. Each even z fills both halves; its odd partner
                        // is then nonzero and skipped by the check above, so each pair is written
                        // once.
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 0)
                        {
                            wallMapVertExpand[x, y, z] = 1;
                            if (Mathf.Floor(z / 2) == z / 2)
                            {
                                wallMapVertExpand[x, y, z + 1] = 1;
                            }
                            else
                            {
                                wallMapVertExpand[x, y, z - 1] = 1;
                            }
                        }
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 1)
                        {
                            if (Random.Range(0, 1) == 0)
                            {
                                wallMapVertExpand[x, y, z] = 1;
                                if (Mathf.Floor(z / 2) == z / 2)
                                {
                                    wallMapVertExpand[x, y, z + 1] = 2;
                                }
                                else
                                {
                                    wallMapVertExpand[x, y, z - 1] = 2;
                                }
                            }
                            else
                            {
                                wallMapVertExpand[x, y, z] = 2;
                                if (Mathf.Floor(z / 2) == z / 2)
                                {
                                    wallMapVertExpand[x, y, z + 1] = 1;
                                }
                                else
                                {
                                    wallMapVertExpand[x, y, z - 1] = 1;
                                }
                            }
                        }
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 2)
                        {
                            wallMapVertExpand[x, y, z] = 2;
                            if (Mathf.Floor(z / 2) == z / 2)
                            {
                                wallMapVertExpand[x, y, z + 1] = 2;
                            }
                            else
                            {
                                wallMapVertExpand[x, y, z - 1] = 2;
                            }
                        }
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 3)
                        {
                            wallMapVertExpand[x, y, z] = 3;
                            if (Mathf.Floor(z / 2) == z / 2)
                            {
                                wallMapVertExpand[x, y, z + 1] = 3;
                            }
                            else
                            {
                                wallMapVertExpand[x, y, z - 1] = 3;
                            }
                        }
                    }
                }
            }
        }
        // The same split for horizontal boundaries, pairing x and x + 1 along the row.
        for (int x = 0; x < mainSize * 2; x++)
        {
            for (int y = 0; y < mainLevels; y++)
            {
                for (int z = 0; z < mainSize - 1; z++)
                {
                    if (wallMapHorExpand[x, y, z] == 0)
                    {
                        if (wallMapHorBasic[(int)Mathf.Floor(x / 2), y, z] == 0)
                        {
                            wallMapHorExpand[x, y, z] = 1;
                            if (Mathf.Floor(x / 2) == x / 2)
                            {
                                wallMapHorExpand[x + 1, y, z] = 1;
                            }
                            else
                            {
                                wallMapHorExpand[x - 1, y, z] = 1;
                            }
                        }
                        if (wallMapHorBasic[(int)Mathf.Floor(x / 2), y, z] == 1)
                        {
                            if (Random.Range(0, 1) == 0)
                            {
                                wallMapHorExpand[x, y, z] = 1;
                                if (Mathf.Floor(x / 2) == x / 2)
                                {
                                    wallMapHorExpand[x + 1, y, z] = 2;
                                }
                                else
                                {
                                    wallMapHorExpand[x - 1, y, z] = 2;
                                }
                            }
                            else
                            {
                                wallMapHorExpand[x, y, z] = 2;
                                if (Mathf.Floor(x / 2) == x / 2)
                                {
                                    wallMapHorExpand[x + 1, y, z] = 1;
                                }
                                else
                                {
                                    wallMapHorExpand[x - 1, y, z] = 1;
                                }
                            }
                        }
                        if (wallMapHorBasic[(int)Mathf.Floor(x / 2), y, z] == 2)
                        {
                            wallMapHorExpand[x, y, z] = 2;
                            if (Mathf.Floor(x / 2) == x / 2)
                            {
                                wallMapHorExpand[x + 1, y, z] = 2;
                            }
                            else
                            {
                                wallMapHorExpand[x - 1, y, z] = 2;
                            }
                        }
                        if (wallMapHorBasic[(int)Mathf.Floor(x / 2), y, z] == 3)
                        {
                            wallMapHorExpand[x, y, z] = 3;
                            if (Mathf.Floor(x / 2) == x / 2)
                            {
                                wallMapHorExpand[x + 1, y, z] = 3;
                            }
                            else
                            {
                                wallMapHorExpand[x - 1, y, z] = 3;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One random try at a type-1 doorway from room newRoomNum to an occupied neighbour across one
    /// edge; returns true only when a doorway was added. Unlike the block in AddRoom it excludes no
    /// edge and checks no level, and both the neighbour and the room's own edge cell must be clear
    /// of nearby stairs.
    /// </summary>
    bool AdditionalEntries(int newRoomNum)
    {
        int upstairsConnection = Random.Range(0, 4);
        if (upstairsConnection == 0 && roomStart[newRoomNum].y > 0)
        {
            int randomPossibleConnectionPos = Random.Range(roomStart[newRoomNum].x, roomEnd[newRoomNum].x);
            if (floorPresent[randomPossibleConnectionPos, roomLevel[newRoomNum], roomStart[newRoomNum].y - 1] > 0 && !(areThereStairs(new Vector2Int(randomPossibleConnectionPos, roomStart[newRoomNum].y - 1), newRoomNum)) && !(areThereStairs(new Vector2Int(randomPossibleConnectionPos, roomStart[newRoomNum].y), newRoomNum)))
            {
                doorwayStart.Add(new Vector3Int(randomPossibleConnectionPos, roomLevel[newRoomNum], roomStart[newRoomNum].y - 1));
                doorwayEnd.Add(new Vector3Int(randomPossibleConnectionPos, roomLevel[newRoomNum], roomStart[newRoomNum].y));
                doorwayType.Add(1);
                return true;
            }
        } else if (upstairsConnection == 1 && roomEnd[newRoomNum].y < mainSize - 1)
        {
            int randomPossibleConnectionPos = Random.Range(roomStart[newRoomNum].x, roomEnd[newRoomNum].x);
            if (floorPresent[randomPossibleConnectionPos, roomLevel[newRoomNum], roomEnd[newRoomNum].y + 1] > 0 && !(areThereStairs(new Vector2Int(randomPossibleConnectionPos, roomEnd[newRoomNum].y + 1), newRoomNum)) && !(areThereStairs(new Vector2Int(randomPossibleConnectionPos, roomEnd[newRoomNum].y), newRoomNum)))
            {
                doorwayStart.Add(new Vector3Int(randomPossibleConnectionPos, roomLevel[newRoomNum], roomEnd[newRoomNum].y + 1));
                doorwayEnd.Add(new Vector3Int(randomPossibleConnectionPos, roomLevel[newRoomNum], roomEnd[newRoomNum].y));
                doorwayType.Add(1);
                return true;
            }
        }

        // Edges 0 and 1 share one else-if chain and edges 2 and 3 another; upstairsConnection
        // holds a single value, so at most one branch runs.
        if (upstairsConnection == 2 && roomStart[newRoomNum].x > 0)
        {
            int randomPossibleConnectionPos = Random.Range(roomStart[newRoomNum].y, roomEnd[newRoomNum].y);
            if (floorPresent[roomStart[newRoomNum].x - 1, roomLevel[newRoomNum], randomPossibleConnectionPos] > 0 && !(areThereStairs(new Vector2Int(roomStart[newRoomNum].x - 1, randomPossibleConnectionPos), newRoomNum)) && !(areThereStairs(new Vector2Int(roomStart[newRoomNum].x, randomPossibleConnectionPos), newRoomNum)))
            {
                doorwayStart.Add(new Vector3Int(roomStart[newRoomNum].x, roomLevel[newRoomNum], randomPossibleConnectionPos));
                doorwayEnd.Add(new Vector3Int(roomStart[newRoomNum].x - 1, roomLevel[newRoomNum], randomPossibleConnectionPos));
                doorwayType.Add(1);
                return true;
            }
        } else if (upstairsConnection == 3 && roomEnd[newRoomNum].x < mainSize - 1)
        {
            int randomPossibleConnectionPos = Random.Range(roomStart[newRoomNum].y, roomEnd[newRoomNum].y);
            if (floorPresent[roomEnd[newRoomNum].x + 1, roomLevel[newRoomNum], randomPossibleConnectionPos] > 0 && !(areThereStairs(new Vector2Int(roomEnd[newRoomNum].x + 1, randomPossibleConnectionPos), newRoomNum)) && !(areThereStairs(new Vector2Int(roomEnd[newRoomNum].x, randomPossibleConnectionPos), newRoomNum)))
            {
                doorwayStart.Add(new Vector3Int(roomEnd[newRoomNum].x, roomLevel[newRoomNum], randomPossibleConnectionPos));
                doorwayEnd.Add(new Vector3Int(roomEnd[newRoomNum].x + 1, roomLevel[newRoomNum], randomPossibleConnectionPos));
                doorwayType.Add(1);
                return true;
            }
        }

        return false;
    }
}
