/*
 * Generates a random grid of rooms over two floors and builds it from floor and wall prefabs when
 * the object starts. Start runs the steps in one order: pick the grid size, size the arrays from
 * it, carve each floor into up to 40 rectangular rooms beginning with a full-width middle band,
 * wall every room's border, open at most one doorway per room, split each cell edge into two
 * halves, then instantiate a prefab for every cell and every walled half. Rooms live as corner
 * pairs in roomStart and roomEnd. Walls pass from the per-edge basic maps into the half-edge
 * expanded maps that CreateWalls reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomMapGen : MonoBehaviour
{
    /// <summary>
    /// RandomBasics sets mainLevels to 2, mainSize to 7, 8 or 9 and roomNumber to 40 at Start,
    /// replacing any Inspector values before InstantiateArrays reads them.
    /// </summary>
    public int mainLevels = 1;
    public int mainSize = 10;
    public Vector3 mainStart, mainFinish;
    public int roomNumber;

    /// <summary>
    /// Indexed by floor and room slot, these hold the inclusive lower and upper corner cells of
    /// each room. Slots never filled keep the start (0,0) and get the end (-1,-1), so they hold no
    /// cell.
    /// </summary>
    Vector2Int[,] roomStart, roomEnd;

    int[,,] itemMapBasic;
    /// <summary>
    /// Index [x, floor, row] is the edge between column x and x+1 in that row. The grid's outer
    /// border has no entry, and CreateWalls walls it instead.
    /// </summary>
    int[,,] wallMapVertBasic; // 0=no wall, 1=door, 2=wall
    /// <summary>
    /// Index [column, floor, y] is the edge between rows y and y+1 in that column; its codes match
    /// the vertical map.
    /// </summary>
    int[,,] wallMapHorBasic;


    int[,,] itemMapExpand;
    /// <summary>
    /// These are the same edges split into two halves along their length: row r's edge owns halves
    /// 2r and 2r+1. The codes differ from the basic maps: 0 is not yet filled, 1 is open and 2 is
    /// walled, and CreateWalls places a piece only for 2.
    /// </summary>
    int[,,] wallMapVertExpand;
    /// <summary>
    /// This is the horizontal counterpart: column c's edge owns halves 2c and 2c+1, with the same
    /// codes.
    /// </summary>
    int[,,] wallMapHorExpand;

    /// <summary>
    /// CreateWalls spawns one floorPrefab per cell and floor, and one wallPrefab per walled
    /// half-edge or border half, none of them parented to this object.
    /// </summary>
    public GameObject wallPrefab;
    public GameObject floorPrefab;

    // Start is called before the first frame update
    void Start()
    {
        // The calls share the fields above, and each reads what the one before wrote. RandomBasics
        // must size the grid before InstantiateArrays allocates from it, and Rooms must fill the
        // room corners before any wall pass.
        RandomBasics();
        InstantiateArrays();
        Rooms();
        // Doorways only lowers wall codes that BasicWalls has already set, so swapping the two
        // would let the room walls cover the doors. ExpandedWalls then copies the final codes.
        BasicWalls();
        Doorways();
        ExpandedWalls();
        CreateWalls();
    }

    void RandomBasics()
    {
        // Random.Range with ints excludes its max, so mainSize is 7, 8 or 9.
        mainLevels = 2;
        mainSize = Random.Range(7, 10);

        mainStart = new Vector3(Random.Range(0, mainSize - 1), Random.Range(0, mainLevels - 1), Random.Range(0, mainSize - 1));
        int finishX = 0;
        // (mainSize - 1) / 2 is integer division, giving the midpoint column, and the finish is
        // drawn on the other side of it. For mainSize 9 the midpoint is 4. A start x of 6 draws a
        // float in [0, 4] and truncates it, giving 0 to 3 unless the draw is exactly 4. A start x
        // of 2 draws in [4, 8], giving 4 to 7 unless the draw is exactly 8. The z coordinate
        // repeats this below.
        if (mainStart.x > (mainSize - 1) / 2)
        { finishX = (int)Random.Range(0, Mathf.Floor((mainSize - 1) / 2)); }
        else 
        { finishX = (int)Random.Range(Mathf.Ceil((mainSize - 1) / 2), mainSize - 1); }
        int finishZ = 0;
        if (mainStart.z > (mainSize - 1) / 2)
        { finishZ = (int)Random.Range(0, Mathf.Floor((mainSize - 1) / 2)); }
        else
        { finishZ = (int)Random.Range(Mathf.Ceil((mainSize - 1) / 2), mainSize - 1); }
        mainFinish = new Vector3(finishX, Random.Range(0, mainLevels - 1), finishZ);
        // InstantiateArrays sizes the room arrays from this count, so each floor has 40 slots
        // whether or not the grid fills up before they run out.
        roomNumber = 40;

    }

    void InstantiateArrays()
    {
        // Each floor and slot holds one corner pair. Rooms writes an end into every slot, either a
        // room's corner or the empty (-1, -1).
        roomStart = new Vector2Int[mainLevels, roomNumber];
        roomEnd = new Vector2Int[mainLevels, roomNumber];

        itemMapBasic = new int[mainSize, mainLevels, mainSize];
        // A grid of n columns has n-1 interior vertical edges per row, so for mainSize 9 this map
        // is 8 by 2 by 9. The horizontal map has the same shape turned.
        wallMapVertBasic = new int[mainSize-1, mainLevels, mainSize];
        wallMapHorBasic = new int[mainSize, mainLevels, mainSize-1];


        itemMapExpand = new int[mainSize*2, mainLevels, mainSize*2];
        // Only the axis along the edge doubles, since each edge becomes two halves; the count of
        // edges across stays mainSize - 1.
        wallMapVertExpand = new int[mainSize-1, mainLevels, mainSize*2];
        wallMapHorExpand = new int[mainSize*2, mainLevels, mainSize-1];

    }

    void Rooms()
    {
        // Each floor is carved on its own, from a fresh list of every cell.
        for (int levels = 0; levels < mainLevels; levels++)
        {
            // This list holds the cells of this floor not yet in any room. Each room draws its
            // start from here and removes the cells it covers.
            List<Vector2Int> freeCells = new List<Vector2Int>();
            for (int x = 0; x < mainSize; x++)
            {
                for (int y = 0; y < mainSize; y++)
                {
                    freeCells.Add(new Vector2Int(x, y));
                }
            }
            for (int i = 0; i < roomNumber; i++)
            {
                // Once every cell is taken, the remaining slots are marked empty rather than
                // drawn. Cells still free after the last slot belong to no room, and they get
                // walls only from neighbouring rooms.
                if (freeCells.Count != 0)
                {
                    if (i == 0)
                    {
                        // Slot 0 is a band across the full width, covering rows midpoint-1 to
                        // midpoint+1, where the midpoint is (mainSize-1)/2 in integer division.
                        // That gives rows 3 to 5 for mainSize 9, and rows 2 to 4 for 7 or 8. Every
                        // later room is placed around it.
                        roomStart[levels, i] = new Vector2Int(0, (int)Mathf.Floor((mainSize - 1) / 2 - 1));
                        roomEnd[levels, i] = new Vector2Int(mainSize - 1, (int)Mathf.Ceil((mainSize - 1) / 2 + 1));
                        for (int x = roomStart[levels, i].x; x <= roomEnd[levels, i].x; x++)
                        {
                            for (int y = roomStart[levels, i].y; y <= roomEnd[levels, i].y; y++)
                            {
                                
                                if (freeCells.Contains(new Vector2Int(x, y)))
                                {
                                    freeCells.Remove(new Vector2Int(x, y));
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        roomStart[levels, i] = freeCells[Random.Range(0, freeCells.Count - 1)];

                        // Up to three redraws replace a start whose diagonal neighbour (x+1, y+1)
                        // is already taken, which favours starts with room to grow both ways.
                        // Starts in the last column or row are kept, and the third redraw is kept
                        // whatever it finds.
                        if (roomStart[levels, i].x < mainSize - 1 && roomStart[levels, i].y < mainSize - 1 && !(freeCells.Contains(new Vector2Int((roomStart[levels, i].x + 1), (roomStart[levels, i].y + 1)))))
                        { roomStart[levels, i] = freeCells[Random.Range(0, freeCells.Count - 1)]; }
                        if (roomStart[levels, i].x < mainSize - 1 && roomStart[levels, i].y < mainSize - 1 && !(freeCells.Contains(new Vector2Int((roomStart[levels, i].x + 1), (roomStart[levels, i].y + 1)))))
                        { roomStart[levels, i] = freeCells[Random.Range(0, freeCells.Count - 1)]; }
                        if (roomStart[levels, i].x < mainSize - 1 && roomStart[levels, i].y < mainSize - 1 && !(freeCells.Contains(new Vector2Int((roomStart[levels, i].x + 1), (roomStart[levels, i].y + 1)))))
                        { roomStart[levels, i] = freeCells[Random.Range(0, freeCells.Count - 1)]; }
                      


                        // This adds 2 or 3 extra cells, so a room spans 3 or 4 cells. It is
                        // clipped to end at the last column. For example, a start at x 7 on a
                        // size-9 grid gives extraX = 9-1-7 = 1.
                        int extraX = Random.Range(2, 4);
                        if ((roomStart[levels, i].x + extraX) >= mainSize) 
                        { extraX = mainSize - 1 - roomStart[levels, i].x; }
                        int extraY = Random.Range(2, 4);
                        if ((roomStart[levels, i].y + extraY) >= mainSize) 
                        { extraY = mainSize - 1 - roomStart[levels, i].y; }
                        // This shrinks extraX and extraY to stop before the first occupied cell met in the
                        // scan, so the room keeps clear of cells claimed earlier.
                        for (int x = 0; x <= extraX; x++)
                        { 
                            for (int y = 0; y <= extraY; y++)
                            {
                                
                                // Worked example: the start is (2,2), extraX and extraY are both
                                // 3, and cell (2,4) is already taken. At x 0, y 2 the check fails,
                                // so extraX becomes -1, clamped to 0, and extraY becomes 1. Both
                                // loops then end, giving a room from (2,2) to (2,3). The start
                                // cell itself came from freeCells, so the first blocked cell
                                // always has x or y above 0.
                                if (!freeCells.Contains(new Vector2Int((roomStart[levels, i].x + x), (roomStart[levels, i].y + y))))
                                { 
                                    if (x <= extraX)
                                    {
                                        extraX = x - 1;
                                        if (extraX < 0) { extraX = 0; }
                                    }

                                    if (y <= extraY)
                                    {
                                        extraY = y - 1;
                                        if (extraY < 0) { extraY = 0; }
                                    }

                                    
                                }

                            }
                        }
                        // The end corner comes from the shrunk extents, and the covered cells
                        // leave freeCells so later rooms can't start on them.
                        roomEnd[levels, i] = new Vector2Int(roomStart[levels, i].x + extraX, roomStart[levels, i].y + extraY);
                        for (int x = roomStart[levels, i].x; x <= roomEnd[levels, i].x; x++)
                        {
                            for (int y = roomStart[levels, i].y; y <= roomEnd[levels, i].y; y++)
                            {
                                if (freeCells.Contains(new Vector2Int(x, y)))
                                {
                                    freeCells.Remove(new Vector2Int(x, y));

                                   

                                }
                            }
                        }
                        // A one-cell room tries to become two cells by taking the first free
                        // neighbour in the order x-1, x+1, y-1, y+1. It moves the start for x-1
                        // and y-1 and the end for x+1 and y+1. Each later try runs only when the
                        // ones before found nothing and their edge checks passed, so a room in
                        // column 0 stays one cell. Example: a lone cell at (5,7) with (4,7) free
                        // becomes (4,7) to (5,7).
                        if (roomStart[levels, i] == roomEnd[levels, i] && roomStart[levels, i].x != 0)
                        {
                            
                            if (freeCells.Contains(new Vector2Int(roomStart[levels, i].x-1, roomStart[levels, i].y)))
                            {
                                roomStart[levels, i] = new Vector2Int(roomStart[levels, i].x - 1, roomStart[levels, i].y);
                                freeCells.Remove(roomStart[levels, i]);
                            }
                            else if (roomStart[levels, i].x != mainSize - 1)
                            {
                                
                                if (freeCells.Contains(new Vector2Int(roomStart[levels, i].x + 1, roomStart[levels, i].y)))
                                {
                                    roomEnd[levels, i] = new Vector2Int(roomStart[levels, i].x + 1, roomStart[levels, i].y);
                                    freeCells.Remove(roomEnd[levels, i]);
                                }
                                else if (roomStart[levels, i].y != 0)
                                {
                                    if (freeCells.Contains(new Vector2Int(roomStart[levels, i].x, roomStart[levels, i].y -1)))
                                    {
                                        roomStart[levels, i] = new Vector2Int(roomStart[levels, i].x, roomStart[levels, i].y - 1);
                                        freeCells.Remove(roomStart[levels, i]);
                                    }
                                    else if (roomStart[levels, i].y != mainSize - 1)
                                    {
                                        
                                        if (freeCells.Contains(new Vector2Int(roomStart[levels, i].x, roomStart[levels, i].y + 1)))
                                        {
                                            roomEnd[levels, i] = new Vector2Int(roomStart[levels, i].x, roomStart[levels, i].y + 1);
                                            freeCells.Remove(roomEnd[levels, i]);
                                            
                                        }
                                    }


                                }
                            }
                        }

                    }

                    
                }
                else
                {
                    // The start stays at its default (0,0). With the end at (-1,-1), every
                    // start-to-end loop in later passes runs zero times for this slot.
                    roomEnd[levels, i] = new Vector2Int(-1, -1);
                }
            }
        }
        
    }
    /// <summary>
    /// Rebuilds each floor's room list by joining small rooms to a neighbour. A room of more than 6
    /// cells is kept as it is. A smaller one is joined to the first later slot, up to slot 6, whose
    /// span matches along one axis and which touches it along the other, and the pair is written as
    /// one room.
    /// </summary>
    void RoomsMerge()
    {
        List<Vector2Int> newStarts = new List<Vector2Int>();
        List<Vector2Int> newEnds = new List<Vector2Int>();
        List<Vector2Int> handledRooms = new List<Vector2Int>();

        for (int levels = 0; levels < mainLevels; levels++)
        {
            newStarts.Clear();
            newEnds.Clear();
            for (int i = 0; i < roomNumber; i++)
            {
                // handledRooms records rooms already written out as (floor, index), so a room
                // absorbed into a merge is not added again.
                if (!handledRooms.Contains(new Vector2Int(levels, i)))
                {
                    // This is the cell count of the inclusive rectangle. For example, (3,2) to
                    // (4,4) gives 2 * 3 = 6, which goes on to the merge attempt, since only rooms
                    // of more than 6 are kept.
                    int area = (roomEnd[levels, i].x - roomStart[levels, i].x + 1) * (roomEnd[levels, i].y - roomStart[levels, i].y + 1);

                    if (area>6)
                    {
                        Debug.Log("room number: "+ i+ "size "+area+ ", room is the same");
                        handledRooms.Add(new Vector2Int(levels, i));
                        newStarts.Add(roomStart[levels, i]);
                        newEnds.Add(roomEnd[levels, i]);
                        
                    }
                    else
                    {
                        Debug.Log("room number: " +i + " size " + area+", trying to merge rooms");
                        bool merged = false;

                        for (int j = i+1; j < roomNumber && !merged; j++)
                        {
                            if (j < roomNumber)
                            {
                                if (j <= 6)
                                {
                                    
                                    // Same columns, adjacent rows: room i (2,0)-(3,1) and room j
                                    // (2,2)-(3,3) share x 2 to 3, and i ends at row 1 = 2 - 1, so
                                    // they join as (2,0)-(3,3). The else branch does the same with
                                    // rows matched and columns adjacent.
                                    if (roomStart[levels, i].x == roomStart[levels, j].x && roomEnd[levels, i].x == roomEnd[levels, j].x)
                                    {
                                       
                                        if (roomEnd[levels, i].y == roomStart[levels, j].y - 1 )
                                        {
                                            
                                            newStarts.Add(roomStart[levels, i]);
                                            newEnds.Add(roomEnd[levels, j]);
                                            handledRooms.Add(new Vector2Int(levels, i));
                                            handledRooms.Add(new Vector2Int(levels, j));
                                            merged = true;
                                            Debug.Log("room merged");
                                        }
                                        else if (roomEnd[levels, j].y == roomStart[levels, i].y - 1 )
                                        {
                                            
                                            newStarts.Add(roomStart[levels, j]);
                                            newEnds.Add(roomEnd[levels, i]);
                                            handledRooms.Add(new Vector2Int(levels, j));
                                            handledRooms.Add(new Vector2Int(levels, i));
                                            merged = true;
                                            Debug.Log("room merged");
                                        }
                                    }
                                    else if (roomStart[levels, i].y == roomStart[levels, j].y && roomEnd[levels, i].y == roomEnd[levels, j].y )
                                    {
                                        if (roomEnd[levels, i].x == roomStart[levels, j].x - 1 )
                                        {
                                            
                                            newStarts.Add(roomStart[levels, i]);
                                            newEnds.Add(roomEnd[levels, j]);
                                            handledRooms.Add(new Vector2Int(levels, i));
                                            handledRooms.Add(new Vector2Int(levels, j));
                                            merged = true;
                                            Debug.Log("room merged");
                                        }
                                        else if (roomEnd[levels, j].x == roomStart[levels, i].x - 1 )
                                        {
                                            
                                            newStarts.Add(roomStart[levels, j]);
                                            newEnds.Add(roomEnd[levels, i]);
                                            handledRooms.Add(new Vector2Int(levels, j));
                                            handledRooms.Add(new Vector2Int(levels, i));
                                            merged = true;
                                            Debug.Log("room merged");
                                        }
                                    }

                                }
                            }
                        }
                        if (!merged)
                        {
                            Debug.Log("room number: " + i + " merge failure, room stays the same");
                            handledRooms.Add(new Vector2Int(levels, i));
                            newStarts.Add(roomStart[levels, i]);
                            newEnds.Add(roomEnd[levels, i]);
                        }
                    }

                }
            }
            // newStarts and newEnds hold one entry per kept or merged room, in the order visited.
            // They overwrite slots from 0 upward, so slot numbers shift, and any slots past their
            // count are reset to the empty (0,0) to (-1,-1) form.
            for (int i = 0; i < roomNumber; i++)
            {
                if (i < newStarts.Count)
                {
                    roomStart[levels, i] = newStarts[i];
                    roomEnd[levels, i] = newEnds[i];
                }
                else
                {
                    roomStart[levels, i] = new Vector2Int(0, 0);
                    roomEnd[levels, i] = new Vector2Int(-1, -1);
                }

            }

        }
    }
    /// <summary>
    /// Marks the border edges of every room as wall (2) in the basic maps. The bounds tests skip
    /// edges on the grid's outer border, which have no entry. An edge shared by two rooms is set by
    /// both, and the inner edges of a room stay 0, open.
    /// </summary>
    void BasicWalls()
    { 
        for (int levels = 0; levels < mainLevels; levels++)
        {
            for (int i = 0; i < roomNumber; i++)
            {
                for (int x = roomStart[levels, i].x; x <= roomEnd[levels, i].x; x++)
                {
                    for (int y = roomStart[levels, i].y; y <= roomEnd[levels, i].y; y++)
                    {
                        
                        // Example on mainSize 9 for room (2,3)-(4,5): the x 2 cells set vertical
                        // edges [1, floor, 3..5] and the x 4 cells set [4, floor, 3..5]. Rows 3
                        // and 5 set horizontal edges [2..4, floor, 2] and [2..4, floor, 5].
                        if (x > 0 && x == roomStart[levels, i].x)
                        {
                            wallMapVertBasic[x-1, levels, y] = 2;
                        }
                        if (x < mainSize-1 && x == roomEnd[levels, i].x)
                        {
                            wallMapVertBasic[x, levels, y] = 2;
                        }
                        if (y > 0 && y == roomStart[levels, i].y)
                        {
                            wallMapHorBasic[x, levels, y-1] = 2;
                        }
                        if (y < mainSize-1 && y == roomEnd[levels, i].y)
                        {
                            wallMapHorBasic[x, levels, y] = 2;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives each room at most one opening on its border by overwriting one wall code that
    /// BasicWalls set. Cells are visited column by column, and each draws a chance until one opens
    /// an edge. Interior cells use up their draw but have no border edge to open.
    /// </summary>
    void Doorways()
    {
        for (int levels = 0; levels < mainLevels; levels++)
        {
            for (int i = 0; i < roomNumber; i++)
            {
                int openingCount = 0;
                for (int x = roomStart[levels, i].x; x <= roomEnd[levels, i].x; x++)
                {
                    for (int y = roomStart[levels, i].y; y <= roomEnd[levels, i].y; y++)
                    {
                       
                        if ( openingCount < 1)
                        {
                            float chance = Random.Range(0f, 100f);
                            // On the room's last cell, with nothing opened yet, the chance is
                            // forced to 0, which passes the test. So a room that drew no opening
                            // earlier tries its end corner.
                            if (x == roomEnd[levels, i].x && y == roomEnd[levels, i].y && openingCount == 0)
                            {
                               
                                chance = 0;
                            }
                            // The odds grow with the slot index: slot 0 opens on a draw under 10,
                            // about 10% per cell, and slot 30 on a draw under 40. An edge shared
                            // with another room may also be opened from that room's side.
                            if (chance < 10 + i)
                            {
                                int doorWall = 1;
                                // A one-cell room gets its edge fully opened (0) rather than a
                                // door (1). ExpandedWalls later turns a door into one open and one
                                // walled half, but turns a 0 into two open halves.
                                if (roomStart[levels, i] == roomEnd[levels, i])
                                {
                                    doorWall = 0;
                                }
                                // Each test also needs openingCount still at 0, so only the first
                                // of the cell's border edges is opened, checked in the order x-1,
                                // x+1, y-1, y+1.
                                if (x > 0 && openingCount < 1 && x == roomStart[levels, i].x)
                                {
                                    wallMapVertBasic[x - 1, levels, y] = doorWall;
                                    openingCount++;
                                }
                                if (x < mainSize - 1 && openingCount < 1 && x == roomEnd[levels, i].x)
                                {
                                    wallMapVertBasic[x, levels, y] = doorWall;
                                    openingCount++;
                                }
                                
                               
                                
                                if (y > 0 && openingCount < 1 && y == roomStart[levels, i].y)
                                {
                                    wallMapHorBasic[x, levels, y-1] = doorWall;
                                    openingCount++;
                                }
                                if (y < mainSize - 1 && openingCount < 1 && y == roomEnd[levels, i].y)
                                {
                                    wallMapHorBasic[x, levels, y] = doorWall;
                                    openingCount++;
                                }
                               
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expands each basic edge into its two halves. Code 0 gives two open halves (1), code 2 gives
    /// two walled halves (2), and a door (1) gives one open and one walled half, chosen at random.
    /// The first block handles vertical edges along z, and the second handles horizontal edges
    /// along x.
    /// </summary>
    void ExpandedWalls()
    {
        for (int x = 0; x < mainSize - 1; x++)
        {
            for (int y = 0; y < mainLevels; y++)
            {
                for (int z = 0; z < mainSize * 2; z++)
                {
                    // Halves are visited in pairs 2r, 2r+1. The even half comes first and writes
                    // both from basic edge r, so the odd half is already nonzero and gets skipped.
                    if (wallMapVertExpand[x, y, z] == 0)
                    {
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 0)
                        {
                            wallMapVertExpand[x, y, z] = 1;
                            if (Mathf.Floor(z / 2) == z / 2)
                            {
                                wallMapVertExpand[x, y, z+1] = 1;
                            }
                            else { wallMapVertExpand[x, y, z-1] = 1; }

                        }
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 1)
                        {
                            // Example: a door on vertical edge [3, floor, 4] fills halves 8 and 9.
                            // A draw of 0 leaves half 8, which is the +z side of the row in
                            // CreateWalls, open and walls half 9.
                            if (Random.Range(0, 2) == 0)
                            {
                                wallMapVertExpand[x, y, z] = 1;
                                if (Mathf.Floor(z / 2) == z / 2)
                                {
                                    wallMapVertExpand[x, y, z+1] = 2;
                                }
                                else { wallMapVertExpand[x, y, z-1] = 2; }

                            }
                            else
                            {
                                wallMapVertExpand[x, y, z] = 2;
                                if (Mathf.Floor(z / 2) == z / 2)
                                {
                                    wallMapVertExpand[x, y, z+1] = 1;
                                }
                                else { wallMapVertExpand[x, y, z-1] = 1; }
                            }

                        }
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 2)
                        {
                            wallMapVertExpand[x, y, z] = 2;
                            if (Mathf.Floor(z / 2) == z / 2)
                            {
                                wallMapVertExpand[x, y, z+1] = 2;
                            }
                            else { wallMapVertExpand[x, y, z-1] = 2; }
                        }
                    }
                }
            }
        }

        // This is the same expansion for horizontal edges, with the two halves of column c's edge
        // at x 2c and 2c+1.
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
                            else { wallMapHorExpand[x - 1, y, z] = 1; }

                        }
                        if (wallMapHorBasic[(int)Mathf.Floor(x / 2), y, z] == 1)
                        {
                            if (Random.Range(0, 2) == 0)
                            {
                                wallMapHorExpand[x, y, z] = 1;
                                if (Mathf.Floor(x / 2) == x / 2)
                                {
                                    wallMapHorExpand[x + 1, y, z] = 2;
                                }
                                else { wallMapHorExpand[x - 1, y, z] = 2; }

                            }
                            else
                            {
                                wallMapHorExpand[x, y, z] = 2;
                                if (Mathf.Floor(x / 2) == x / 2)
                                {
                                    wallMapHorExpand[x + 1, y, z] = 1;
                                }
                                else { wallMapHorExpand[x - 1, y, z] = 1; }
                            }

                        }
                        if (wallMapHorBasic[(int)Mathf.Floor(x / 2), y, z] == 2)
                        {
                            wallMapHorExpand[x, y, z] = 2;
                            if (Mathf.Floor(x / 2) == x / 2)
                            {
                                wallMapHorExpand[x + 1, y, z] = 2;
                            }
                            else { wallMapHorExpand[x - 1, y, z] = 2; }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fills both basic maps with random codes instead of rooms, then runs the same half-edge
    /// expansion as ExpandedWalls. That expansion fills only halves that are still 0.
    /// </summary>
    void BasicWallsRandom()
    {
        int numb = 0;
        for (int i = 0; i < mainSize-1; i++)
        {
            for (int ii = 0; ii < mainLevels; ii++)
            {
                for (int iii = 0; iii < mainSize; iii++)
                {
                    // Range(0, 4) gives 0 to 3, and 3 is folded to 0, so an edge is open half the
                    // time and is a door or a wall a quarter of the time each.
                    wallMapVertBasic[i, ii, iii] = Random.Range(0, 4);
                    if (wallMapVertBasic[i, ii, iii] >= 3) { wallMapVertBasic[i, ii, iii] = 0; }
                    if (wallMapVertBasic[i, ii, iii] == 0)
                    {
                        numb += Random.Range(-2, 4);
                    }
                    else
                    {
                        numb += Random.Range(-4, 2);
                    }
                }
            }
        }
        for (int i = 0; i < mainSize; i++)
        {
            for (int ii = 0; ii < mainLevels; ii++)
            {
                for (int iii = 0; iii < mainSize-1; iii++)
                {
                    wallMapHorBasic[i, ii, iii] = Random.Range(0, 4);
                    if (wallMapHorBasic[i, ii, iii] >= 3) { wallMapHorBasic[i, ii, iii] = 0; }
                    if (wallMapHorBasic[i, ii, iii] == 0)
                    {
                        numb += Random.Range(-2, 4);
                    }
                    else
                    {
                        numb += Random.Range(-4, 2);
                    }
                }
            }
        }

        for (int x = 0; x < mainSize - 1; x++)
        {
            for (int y = 0; y < mainLevels; y++)
            {
                for (int z = 0; z < mainSize * 2; z++)
                {
                    if (wallMapVertExpand[x, y, z] == 0)
                    {
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 0)
                        {
                            wallMapVertExpand[x, y, z] = 1;
                            if (Mathf.Floor(z / 2) == z / 2)
                            {
                                wallMapVertExpand[x, y, z+1] = 1;
                            }
                            else { wallMapVertExpand[x, y, z-1] = 1; }

                        }
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 1)
                        {
                            if (Random.Range(0, 2) == 0)
                            {
                                wallMapVertExpand[x, y, z] = 1;
                                if (Mathf.Floor(z / 2) == z / 2)
                                {
                                    wallMapVertExpand[x, y, z+1] = 2;
                                }
                                else { wallMapVertExpand[x, y, z-1] = 2; }

                            }
                            else
                            {
                                wallMapVertExpand[x, y, z] = 2;
                                if (Mathf.Floor(z / 2) == z / 2)
                                {
                                    wallMapVertExpand[x, y, z+1] = 1;
                                }
                                else { wallMapVertExpand[x, y, z-1] = 1; }
                            }

                        }
                        if (wallMapVertBasic[x, y, (int)Mathf.Floor(z / 2)] == 2)
                        {
                            wallMapVertExpand[x, y, z] = 2;
                            if (Mathf.Floor(z / 2) == z / 2)
                            {
                                wallMapVertExpand[x, y, z+1] = 2;
                            }
                            else { wallMapVertExpand[x, y, z-1] = 2; }
                        }
                    }
                }
            }
        }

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
                            else { wallMapHorExpand[x - 1, y, z] = 1; }

                        }
                        if (wallMapHorBasic[(int)Mathf.Floor(x / 2), y, z] == 1)
                        {
                            if (Random.Range(0, 2) == 0)
                            {
                                wallMapHorExpand[x, y, z] = 1;
                                if (Mathf.Floor(x / 2) == x / 2)
                                {
                                    wallMapHorExpand[x + 1, y, z] = 2;
                                }
                                else { wallMapHorExpand[x - 1, y, z] = 2; }

                            }
                            else
                            {
                                wallMapHorExpand[x, y, z] = 2;
                                if (Mathf.Floor(x / 2) == x / 2)
                                {
                                    wallMapHorExpand[x + 1, y, z] = 1;
                                }
                                else { wallMapHorExpand[x - 1, y, z] = 1; }
                            }

                        }
                        if (wallMapHorBasic[(int)Mathf.Floor(x / 2), y, z] == 2)
                        {
                            wallMapHorExpand[x, y, z] = 2;
                            if (Mathf.Floor(x / 2) == x / 2)
                            {
                                wallMapHorExpand[x + 1, y, z] = 2;
                            }
                            else { wallMapHorExpand[x - 1, y, z] = 2; }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cell (column, floor, row) is centred at world (90 - 6*column, 7*floor, -6*row). For example,
    /// column 2, floor 1, row 3 is at (78, 7, -18).
    /// </summary>
    void CreateWalls()
    {
        for (int column = 0; column <mainSize;  column++)
        {
            for (int floor = 0; floor < mainLevels; floor++)
            {
                for (int row = 0; row < mainSize; row++)
                {
                    float xplan = 90 - 6 * column;
                    float yplan = 7 * floor;
                    float zplan = -6 * row;

                    // Places one floor piece per cell on every floor, whether or not the cell
                    // belongs to a room.
                    Instantiate(floorPrefab, new Vector3(xplan, yplan, zplan), Quaternion.Euler(-90, 0, 0));



                    // The grid's outer border has no map entry, so border sides always get both
                    // wall halves. Column 0 gets them on its +x side, the last column on its -x
                    // side, row 0 on +z and the last row on -z.
                    if (column == 0)
                    {
                        Instantiate(wallPrefab, new Vector3(xplan + 3.5f, yplan, zplan + 1.5f), Quaternion.Euler(-90, 270, 0));
                        Instantiate(wallPrefab, new Vector3(xplan + 3.5f, yplan, zplan - 1.5f), Quaternion.Euler(-90, 270, 0));
                    }
                    else
                    {
                        // Edge column-1 lies toward the previous column, 6 units in +x, so its
                        // wall goes at +3.5. Half row*2 is the +z half and row*2+1 is the -z half.
                        if (wallMapVertExpand[column - 1, floor, row * 2] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan + 3.5f, yplan, zplan + 1.5f), Quaternion.Euler(-90, 270, 0));
                        }
                        if (wallMapVertExpand[column - 1, floor, row * 2 + 1] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan + 3.5f, yplan, zplan - 1.5f), Quaternion.Euler(-90, 270, 0));
                        }
                    }

                    if (column == mainSize - 1)
                    {
                        Instantiate(wallPrefab, new Vector3(xplan - 3.5f, yplan, zplan + 1.5f), Quaternion.Euler(-90, 90, 0));
                        Instantiate(wallPrefab, new Vector3(xplan - 3.5f, yplan, zplan - 1.5f), Quaternion.Euler(-90, 90, 0));
                    }
                    else
                    {
                        // Each interior edge is read from both cells beside it, so a walled half
                        // yields two pieces 1 unit apart, facing opposite ways. Example: the edge
                        // between columns 1 and 2 gives a piece at x 81.5 from column 2 (78 + 3.5)
                        // and one at 80.5 from column 1 (84 - 3.5).
                        if (wallMapVertExpand[column, floor, row * 2] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan - 3.5f, yplan, zplan + 1.5f), Quaternion.Euler(-90, 90, 0));
                        }
                        if (wallMapVertExpand[column, floor, row * 2 + 1] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan - 3.5f, yplan, zplan - 1.5f), Quaternion.Euler(-90, 90, 0));
                        }
                    }

                    if (row == 0)
                    {
                        Instantiate(wallPrefab, new Vector3(xplan - 1.5f, yplan, zplan + 3.5f), Quaternion.Euler(-90, 180, 0));
                        Instantiate(wallPrefab, new Vector3(xplan + 1.5f, yplan, zplan + 3.5f), Quaternion.Euler(-90, 0, 180));
                    }
                    else
                    {
                        // The row-1 edge lies 6 units toward +z, so its wall goes at +3.5. Half
                        // column*2 is the -x half and column*2+1 is the +x half.
                        if (wallMapHorExpand[column * 2, floor, row - 1] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan - 1.5f, yplan, zplan + 3.5f), Quaternion.Euler(-90, 180, 0));
                        }
                        if (wallMapHorExpand[column * 2 + 1, floor, row - 1] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan + 1.5f, yplan, zplan + 3.5f), Quaternion.Euler(-90, 0, 180));
                        }
                    }

                    if (row == mainSize - 1)
                    {
                        Instantiate(wallPrefab, new Vector3(xplan - 1.5f, yplan, zplan - 3.5f), Quaternion.Euler(-90, 0, 0));
                        Instantiate(wallPrefab, new Vector3(xplan + 1.5f, yplan, zplan - 3.5f), Quaternion.Euler(-90, 0, 0));
                    }
                    else
                    {
                        // This is the horizontal counterpart: edge [.., row] lies toward -z and is
                        // read again from row+1 as row-1. That gives pieces at z -6*row - 3.5 and
                        // -6*(row+1) + 3.5, which are 1 unit apart.
                        if (wallMapHorExpand[column * 2, floor, row] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan - 1.5f, yplan, zplan - 3.5f), Quaternion.Euler(-90, 0, 0));
                        }
                        if (wallMapHorExpand[column * 2 + 1, floor, row] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan + 1.5f, yplan, zplan - 3.5f), Quaternion.Euler(-90, 0, 0));
                        }
                    }
                    


                }

            }
        }

    }


}
