using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a random grid of rectangular rooms on each floor and marks walls and doorways on the
/// edges between cells. It then splits each edge into two halves and spawns floor and wall prefabs
/// from that half-edge map.
/// </summary>
public class RandomMapGen : MonoBehaviour
{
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
    int[,,] wallMapVertBasic; // 0=no wall, 1=door, 2=wall
    /// <summary>
    /// This uses the same codes, with [x, floor, y] being the edge between cells y and y+1 in
    /// column x.
    /// </summary>
    int[,,] wallMapHorBasic;


    /// <summary>
    /// Each edge here is split into two halves along its length, at index 2*cell and 2*cell+1. In
    /// these maps 0 means not yet set, 1 means open and 2 means wall.
    /// </summary>
    int[,,] itemMapExpand;
    int[,,] wallMapVertExpand;
    int[,,] wallMapHorExpand;

    public GameObject wallPrefab;
    public GameObject floorPrefab;

    // Start is called before the first frame update
    void Start()
    {
        // The order matters. Sizes must exist before the arrays are made, and Doorways overwrites
        // codes written by BasicWalls. ExpandedWalls reads the finished basic maps, and
        // CreateWalls reads only the expanded ones.
        RandomBasics();
        InstantiateArrays();
        Rooms();
        BasicWalls();
        Doorways();
        ExpandedWalls();
        CreateWalls();
    }

    void RandomBasics()
    {
        // These override any inspector values, and every array size below comes from these fields.
        mainLevels = 2;
        // Integer Random.Range excludes its maximum, so mainSize is 7, 8 or 9.
        mainSize = Random.Range(7, 10);

        mainStart = new Vector3(Random.Range(0, mainSize - 1), Random.Range(0, mainLevels - 1), Random.Range(0, mainSize - 1));
        int x = 0;
        if (mainStart.x > (mainSize - 1) / 2)
        { x = (int)Random.Range(0, Mathf.Floor((mainSize - 1) / 2)); }
        else 
        { x = (int)Random.Range(Mathf.Ceil((mainSize - 1) / 2), mainSize - 1); }
        int z = 0;
        if (mainStart.z > (mainSize - 1) / 2)
        { z = (int)Random.Range(0, Mathf.Floor((mainSize - 1) / 2)); }
        else
        { z = (int)Random.Range(Mathf.Ceil((mainSize - 1) / 2), mainSize - 1); }
        mainFinish = new Vector3(x, Random.Range(0, mainLevels - 1), z);
        // This is the number of room slots per floor, not the number of rooms placed. Placement
        // stops once a floor has no free cells.
        roomNumber = 40;

    }

    void InstantiateArrays()
    {
        // This must run after RandomBasics, since every dimension comes from mainSize, mainLevels
        // and roomNumber.
        roomStart = new Vector2Int[mainLevels, roomNumber];
        roomEnd = new Vector2Int[mainLevels, roomNumber];

        itemMapBasic = new int[mainSize, mainLevels, mainSize];
        // A row of mainSize cells has mainSize-1 interior edges, for example 8 edges for 9
        // columns. The outer grid border has no slot here.
        wallMapVertBasic = new int[mainSize-1, mainLevels, mainSize];
        wallMapHorBasic = new int[mainSize, mainLevels, mainSize-1];


        // The item map doubles both horizontal axes. The wall maps double only the axis that runs
        // along the edge.
        itemMapExpand = new int[mainSize*2, mainLevels, mainSize*2];
        wallMapVertExpand = new int[mainSize-1, mainLevels, mainSize*2];
        wallMapHorExpand = new int[mainSize*2, mainLevels, mainSize-1];

    }

    /// <summary>
    /// Each floor is carved into non-overlapping rectangles by removing every claimed cell from a
    /// free-cell list.
    /// </summary>
    void Rooms()
    {
        for (int levels = 0; levels < mainLevels; levels++)
        {
            // This holds the free cells of the current floor, and a cell leaves the list once a
            // room owns it.
            List<Vector2Int> LtVibr = new List<Vector2Int>();
            for (int x = 0; x < mainSize; x++)
            {
                for (int y = 0; y < mainSize; y++)
                {
                    LtVibr.Add(new Vector2Int(x, y));
                }
            }
            for (int i = 0; i < roomNumber; i++)
            {
                if (LtVibr.Count != 0)
                {
                    if (i == 0)
                    {
                        // Room 0 is a full-width band across the middle rows, using integer
                        // division. For mainSize 9, (9-1)/2 = 4 gives rows 3 to 5. For 7 or 8 it
                        // gives rows 2 to 4.
                        roomStart[levels, i] = new Vector2Int(0, (int)Mathf.Floor((mainSize - 1) / 2 - 1));
                        roomEnd[levels, i] = new Vector2Int(mainSize - 1, (int)Mathf.Ceil((mainSize - 1) / 2 + 1));
                        for (int x = roomStart[levels, i].x; x <= roomEnd[levels, i].x; x++)
                        {
                            for (int y = roomStart[levels, i].y; y <= roomEnd[levels, i].y; y++)
                            {
                                
                                if (LtVibr.Contains(new Vector2Int(x, y)))
                                {
                                    LtVibr.Remove(new Vector2Int(x, y));
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        roomStart[levels, i] = LtVibr[Random.Range(0, LtVibr.Count - 1)];

                        // If the diagonal neighbour is already taken, the start is rerolled up to
                        // three times so rooms tend to start where they can grow. The third result
                        // is kept whatever it is.
                        if (roomStart[levels, i].x < mainSize - 1 && roomStart[levels, i].y < mainSize - 1 && !(LtVibr.Contains(new Vector2Int((roomStart[levels, i].x + 1), (roomStart[levels, i].y + 1)))))
                        { roomStart[levels, i] = LtVibr[Random.Range(0, LtVibr.Count - 1)]; }
                        if (roomStart[levels, i].x < mainSize - 1 && roomStart[levels, i].y < mainSize - 1 && !(LtVibr.Contains(new Vector2Int((roomStart[levels, i].x + 1), (roomStart[levels, i].y + 1)))))
                        { roomStart[levels, i] = LtVibr[Random.Range(0, LtVibr.Count - 1)]; }
                        if (roomStart[levels, i].x < mainSize - 1 && roomStart[levels, i].y < mainSize - 1 && !(LtVibr.Contains(new Vector2Int((roomStart[levels, i].x + 1), (roomStart[levels, i].y + 1)))))
                        { roomStart[levels, i] = LtVibr[Random.Range(0, LtVibr.Count - 1)]; }
                      


                        // This adds 2 or 3 extra cells, so a room spans 3 or 4 cells. It is
                        // clipped to end at the last column. For example, a start at x 7 on a
                        // size-9 grid gives xx = 9-1-7 = 1.
                        int xx = Random.Range(2, 4);
                        if ((roomStart[levels, i].x + xx) >= mainSize) 
                        { xx = mainSize - 1 - roomStart[levels, i].x; }
                        int yy = Random.Range(2, 4);
                        if ((roomStart[levels, i].y + yy) >= mainSize) 
                        { yy = mainSize - 1 - roomStart[levels, i].y; }
                        // This shrinks xx and yy to stop before the first occupied cell met in the
                        // scan, so the room keeps clear of cells claimed earlier.
                        for (int x = 0; x <= xx; x++)
                        { 
                            for (int y = 0; y <= yy; y++)
                            {
                                
                                if (!LtVibr.Contains(new Vector2Int((roomStart[levels, i].x + x), (roomStart[levels, i].y + y))))
                                { 
                                    if (x <= xx)
                                    {
                                        xx = x - 1;
                                        if (xx < 0) { xx = 0; }
                                    }

                                    if (y <= yy)
                                    {
                                        yy = y - 1;
                                        if (yy < 0) { yy = 0; }
                                    }

                                    
                                }

                            }
                        }
                        roomEnd[levels, i] = new Vector2Int(roomStart[levels, i].x + xx, roomStart[levels, i].y + yy);
                        for (int x = roomStart[levels, i].x; x <= roomEnd[levels, i].x; x++)
                        {
                            for (int y = roomStart[levels, i].y; y <= roomEnd[levels, i].y; y++)
                            {
                                if (LtVibr.Contains(new Vector2Int(x, y)))
                                {
                                    LtVibr.Remove(new Vector2Int(x, y));

                                   

                                }
                            }
                        }
                        // A 1x1 room tries to grow by one free neighbour, checking left, right,
                        // down and up in that order. Growing left or down moves the start and
                        // growing right or up moves the end, so start stays the lower corner.
                        // Rooms in column 0 stay 1x1.
                        if (roomStart[levels, i] == roomEnd[levels, i] && roomStart[levels, i].x != 0)
                        {
                            
                            if (LtVibr.Contains(new Vector2Int(roomStart[levels, i].x-1, roomStart[levels, i].y)))
                            {
                                roomStart[levels, i] = new Vector2Int(roomStart[levels, i].x - 1, roomStart[levels, i].y);
                                LtVibr.Remove(roomStart[levels, i]);
                            }
                            else if (roomStart[levels, i].x != mainSize - 1)
                            {
                                
                                if (LtVibr.Contains(new Vector2Int(roomStart[levels, i].x + 1, roomStart[levels, i].y)))
                                {
                                    roomEnd[levels, i] = new Vector2Int(roomStart[levels, i].x + 1, roomStart[levels, i].y);
                                    LtVibr.Remove(roomEnd[levels, i]);
                                }
                                else if (roomStart[levels, i].y != 0)
                                {
                                    if (LtVibr.Contains(new Vector2Int(roomStart[levels, i].x, roomStart[levels, i].y -1)))
                                    {
                                        roomStart[levels, i] = new Vector2Int(roomStart[levels, i].x, roomStart[levels, i].y - 1);
                                        LtVibr.Remove(roomStart[levels, i]);
                                    }
                                    else if (roomStart[levels, i].y != mainSize - 1)
                                    {
                                        
                                        if (LtVibr.Contains(new Vector2Int(roomStart[levels, i].x, roomStart[levels, i].y + 1)))
                                        {
                                            roomEnd[levels, i] = new Vector2Int(roomStart[levels, i].x, roomStart[levels, i].y + 1);
                                            LtVibr.Remove(roomEnd[levels, i]);
                                            
                                        }
                                    }


                                }
                            }
                        }

                    }

                    
                }
                else
                {
                    roomEnd[levels, i] = new Vector2Int(-1, -1);
                }
            }
        }
        
    }
    /// <summary>
    /// This rebuilds each floor's room list. A room of 6 cells or fewer is joined with a later room
    /// that has the same span on one axis and touches it on the other.
    /// </summary>
    void RoomsMerge()
    {
        List<Vector2Int> ltS = new List<Vector2Int>();
        List<Vector2Int> ltE = new List<Vector2Int>();
        List<Vector2Int> containsL = new List<Vector2Int>();

        for (int levels = 0; levels < mainLevels; levels++)
        {
            ltS.Clear();
            ltE.Clear();
            for (int i = 0; i < roomNumber; i++)
            {
                // containsL records rooms already written out as (floor, index), so a room
                // absorbed into a merge is not added again.
                if (!containsL.Contains(new Vector2Int(levels, i)))
                {
                    // The area uses inclusive corners. For example, start (2,3) and end (4,4) give
                    // 3 * 2 = 6 cells, so a merge is attempted.
                    int s = (roomEnd[levels, i].x - roomStart[levels, i].x + 1) * (roomEnd[levels, i].y - roomStart[levels, i].y + 1);

                    if (s>6)
                    {
                        Debug.Log("room number: "+ i+ "size "+s+ ", room is the same");
                        containsL.Add(new Vector2Int(levels, i));
                        ltS.Add(roomStart[levels, i]);
                        ltE.Add(roomEnd[levels, i]);
                        
                    }
                    else
                    {
                        Debug.Log("room number: " +i + " size " + s+", trying to merge rooms");
                        bool merged = false;

                        for (int j = i+1; j < roomNumber && !merged; j++)
                        {
                            if (j < roomNumber)
                            {
                                // Only partners with index 6 or less are considered.
                                if (j <= 6)
                                {
                                    
                                    if (roomStart[levels, i].x == roomStart[levels, j].x && roomEnd[levels, i].x == roomEnd[levels, j].x)
                                    {
                                       
                                        if (roomEnd[levels, i].y == roomStart[levels, j].y - 1 )
                                        {
                                            
                                            ltS.Add(roomStart[levels, i]);
                                            ltE.Add(roomEnd[levels, j]);
                                            containsL.Add(new Vector2Int(levels, i));
                                            containsL.Add(new Vector2Int(levels, j));
                                            merged = true;
                                            Debug.Log("room merged");
                                        }
                                        else if (roomEnd[levels, j].y == roomStart[levels, i].y - 1 )
                                        {
                                            
                                            ltS.Add(roomStart[levels, j]);
                                            ltE.Add(roomEnd[levels, i]);
                                            containsL.Add(new Vector2Int(levels, j));
                                            containsL.Add(new Vector2Int(levels, i));
                                            merged = true;
                                            Debug.Log("room merged");
                                        }
                                    }
                                    else if (roomStart[levels, i].y == roomStart[levels, j].y && roomEnd[levels, i].y == roomEnd[levels, j].y )
                                    {
                                        if (roomEnd[levels, i].x == roomStart[levels, j].x - 1 )
                                        {
                                            
                                            ltS.Add(roomStart[levels, i]);
                                            ltE.Add(roomEnd[levels, j]);
                                            containsL.Add(new Vector2Int(levels, i));
                                            containsL.Add(new Vector2Int(levels, j));
                                            merged = true;
                                            Debug.Log("room merged");
                                        }
                                        else if (roomEnd[levels, j].x == roomStart[levels, i].x - 1 )
                                        {
                                            
                                            ltS.Add(roomStart[levels, j]);
                                            ltE.Add(roomEnd[levels, i]);
                                            containsL.Add(new Vector2Int(levels, j));
                                            containsL.Add(new Vector2Int(levels, i));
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
                            containsL.Add(new Vector2Int(levels, i));
                            ltS.Add(roomStart[levels, i]);
                            ltE.Add(roomEnd[levels, i]);
                        }
                    }

                }
            }
            // Results are written back in list order, so room indices shift down after each merge.
            for (int i = 0; i < roomNumber; i++)
            {
                if (i < ltS.Count)
                {
                    roomStart[levels, i] = ltS[i];
                    roomEnd[levels, i] = ltE[i];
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
    /// Every edge on a room's border is marked as wall (2), while interior edges are left
    /// unchanged. Edges on the outer grid border have no slot and are skipped by the bounds checks.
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
                        
                        // The vertical edge x-1 lies between columns x-1 and x. For a room
                        // spanning x 2 to 4, walls go on edges 1 and 4.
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
    /// This opens at most one border edge per room. Each cell has a (10+i)% chance, so later room
    /// slots open sooner. The end corner cell is forced to try so that most rooms get one opening.
    /// </summary>
    void Doorways()
    {
        for (int levels = 0; levels < mainLevels; levels++)
        {
            for (int i = 0; i < roomNumber; i++)
            {
                int dNumb = 0;
                for (int x = roomStart[levels, i].x; x <= roomEnd[levels, i].x; x++)
                {
                    for (int y = roomStart[levels, i].y; y <= roomEnd[levels, i].y; y++)
                    {
                       
                        if ( dNumb < 1)
                        {
                            float chance = Random.Range(0f, 100f);
                            if (x == roomEnd[levels, i].x && y == roomEnd[levels, i].y && dNumb == 0)
                            {
                               
                                chance = 0;
                            }
                            if (chance < 10 + i)
                            {
                                int doorWall = 1;
                                // A 1x1 room gets a fully open edge (0) instead of a door (1).
                                if (roomStart[levels, i] == roomEnd[levels, i])
                                {
                                    doorWall = 0;
                                }
                                // When a cell touches several sides, edges are tried left, right,
                                // down, up, and the first one that exists wins.
                                if (x > 0 && dNumb < 1 && x == roomStart[levels, i].x)
                                {
                                    wallMapVertBasic[x - 1, levels, y] = doorWall;
                                    dNumb++;
                                }
                                if (x < mainSize - 1 && dNumb < 1 && x == roomEnd[levels, i].x)
                                {
                                    wallMapVertBasic[x, levels, y] = doorWall;
                                    dNumb++;
                                }
                                
                               
                                
                                if (y > 0 && dNumb < 1 && y == roomStart[levels, i].y)
                                {
                                    wallMapHorBasic[x, levels, y-1] = doorWall;
                                    dNumb++;
                                }
                                if (y < mainSize - 1 && dNumb < 1 && y == roomEnd[levels, i].y)
                                {
                                    wallMapHorBasic[x, levels, y] = doorWall;
                                    dNumb++;
                                }
                               
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This splits each basic edge into two halves. An open edge (0) gives two open halves and a
    /// wall (2) gives two wall halves. A door (1) gives one open half and one wall half.
    /// </summary>
    void ExpandedWalls()
    {
        for (int x = 0; x < mainSize - 1; x++)
        {
            for (int y = 0; y < mainLevels; y++)
            {
                for (int z = 0; z < mainSize * 2; z++)
                {
                    // The even half fills both halves of its pair, so the odd half is already
                    // nonzero and is skipped by this check.
                    if (wallMapVertExpand[x, y, z] == 0)
                    {
                        // Half z belongs to basic edge z/2. For example, basic [3,0,4] feeds
                        // expanded [3,0,8] and [3,0,9].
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

        // This is the same splitting for horizontal edges, with the doubled axis being x.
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
    /// This fills every basic edge at random instead of from rooms, then expands them the same way
    /// ExpandedWalls does.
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
                    wallMapVertBasic[i, ii, iii] = Random.Range(0, 4);
                    // The value 3 is folded into 0, so an open edge has a 1 in 2 chance while door
                    // and wall have 1 in 4 each.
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
    /// Here levels walks grid columns and i walks floors. Cell (levels, i, x) is centred at world
    /// (90 - 6*levels, 7*i, -6*x). For example, column 2, floor 1, row 3 is at (78, 7, -18).
    /// </summary>
    void CreateWalls()
    {
        for (int levels = 0; levels <mainSize;  levels++)
        {
            for (int i = 0; i < mainLevels; i++)
            {
                for (int x = 0; x < mainSize; x++)
                {
                    // Cells are 6 units apart and floors are 7 apart. Walls sit 3.5 units from the
                    // centre, and the two halves of an edge sit at ±1.5 along it.
                    float xplan = 90 - 6 * levels;
                    float yplan = 7 * i;
                    float zplan = -6 * x;

                    Instantiate(floorPrefab, new Vector3(xplan, yplan, zplan), Quaternion.Euler(-90, 0, 0));



                    // The outer grid border is always walled on both halves, since the expanded
                    // maps have no slot for it.
                    if (levels == 0)
                    {
                        Instantiate(wallPrefab, new Vector3(xplan + 3.5f, yplan, zplan + 1.5f), Quaternion.Euler(-90, 270, 0));
                        Instantiate(wallPrefab, new Vector3(xplan + 3.5f, yplan, zplan - 1.5f), Quaternion.Euler(-90, 270, 0));
                    }
                    else
                    {
                        // Edge levels-1 lies toward the previous column, 6 units in +x, so its
                        // wall goes at +3.5. Half x*2 is the +z half and x*2+1 is the -z half.
                        if (wallMapVertExpand[levels - 1, i, x * 2] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan + 3.5f, yplan, zplan + 1.5f), Quaternion.Euler(-90, 270, 0));
                        }
                        if (wallMapVertExpand[levels - 1, i, x * 2 + 1] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan + 3.5f, yplan, zplan - 1.5f), Quaternion.Euler(-90, 270, 0));
                        }
                    }

                    if (levels == mainSize - 1)
                    {
                        Instantiate(wallPrefab, new Vector3(xplan - 3.5f, yplan, zplan + 1.5f), Quaternion.Euler(-90, 90, 0));
                        Instantiate(wallPrefab, new Vector3(xplan - 3.5f, yplan, zplan - 1.5f), Quaternion.Euler(-90, 90, 0));
                    }
                    else
                    {
                        // A shared edge is built from both neighbouring cells. Cell c puts its
                        // piece at 86.5-6c and cell c+1 puts its piece at 87.5-6c, so each side
                        // gets its own piece 1 unit apart.
                        if (wallMapVertExpand[levels, i, x * 2] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan - 3.5f, yplan, zplan + 1.5f), Quaternion.Euler(-90, 90, 0));
                        }
                        if (wallMapVertExpand[levels, i, x * 2 + 1] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan - 3.5f, yplan, zplan - 1.5f), Quaternion.Euler(-90, 90, 0));
                        }
                    }

                    if (x == 0)
                    {
                        Instantiate(wallPrefab, new Vector3(xplan - 1.5f, yplan, zplan + 3.5f), Quaternion.Euler(-90, 180, 0));
                        Instantiate(wallPrefab, new Vector3(xplan + 1.5f, yplan, zplan + 3.5f), Quaternion.Euler(-90, 0, 180));
                    }
                    else
                    {
                        // The row x-1 edge lies 6 units toward +z, so its wall goes at +3.5. Half
                        // levels*2 is the -x half and levels*2+1 is the +x half.
                        if (wallMapHorExpand[levels * 2, i, x - 1] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan - 1.5f, yplan, zplan + 3.5f), Quaternion.Euler(-90, 180, 0));
                        }
                        if (wallMapHorExpand[levels * 2 + 1, i, x - 1] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan + 1.5f, yplan, zplan + 3.5f), Quaternion.Euler(-90, 0, 180));
                        }
                    }

                    if (x == mainSize - 1)
                    {
                        Instantiate(wallPrefab, new Vector3(xplan - 1.5f, yplan, zplan - 3.5f), Quaternion.Euler(-90, 0, 0));
                        Instantiate(wallPrefab, new Vector3(xplan + 1.5f, yplan, zplan - 3.5f), Quaternion.Euler(-90, 0, 0));
                    }
                    else
                    {
                        if (wallMapHorExpand[levels * 2, i, x] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan - 1.5f, yplan, zplan - 3.5f), Quaternion.Euler(-90, 0, 0));
                        }
                        if (wallMapHorExpand[levels * 2 + 1, i, x] == 2)
                        {
                            Instantiate(wallPrefab, new Vector3(xplan + 1.5f, yplan, zplan - 3.5f), Quaternion.Euler(-90, 0, 0));
                        }
                    }
                    


                }

            }
        }

    }


}
