/*
 * Tests player and enemy movement, camera, focus sign, floor visibility, jobs, ladders and
 * off-mesh links. Each test builds a flat Arena or the full SampleScene, spawns people, and sets
 * simulated keys, axes and mouse position on Host. It then advances Host.Run and checks Movement,
 * PlayerMoves, NavMeshAgent, Animator and camera state. Helpers build a bare item, a desk with a
 * JobObject, a ladder that combines NavMeshLink, NavMeshLinkHandling and ActivityScript, and an
 * enemy standing before a link. Tests that loop over several cases call Host.Reset between them.
 * Each test ends with NoScriptErrors.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// Drops the height so that angles and distances are compared on the floor plane.
    /// </summary>
    static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }
    /// <summary>
    /// Visibility is read from the first MeshRenderer under the focus sign.
    /// </summary>
    bool SignShown => scene.focusSign.GetComponentInChildren<MeshRenderer>().enabled;
    Vector3 SignAt => scene.focusSign.transform.position;

    [Fact]
    public void Job3_WMovesThePlayersAgentForwardOnAFloor()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        Host.Run(2);
        Hold(30, KeyCode.W);
        // The camera looks along (-1, -0.77, -1): W walks toward -x and -z.
        Assert.True(player.transform.position.x < -1 && player.transform.position.z < -1, player.transform.position.ToString());
        // The agent keeps the player on the floor at y = 0, to two decimal places.
        Assert.Equal(0f, player.transform.position.y, 2);
        NoScriptErrors();
    }

    // The mouse far up the screen: the focus lies ahead of W, so the player faces the way it walks.
    (GameObject player, Movement m, NavMeshAgent agent) WalkerFacingW()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        // Puts the mouse far up the screen, so the focus lies ahead of W.
        Host.MousePosition = new Vector3(960, 800, 0);
        Host.Run(2);
        return (player, player.GetComponent<Movement>(), player.GetComponent<NavMeshAgent>());
    }

    [Fact]
    public void ShiftRunsAtTenOnlyMovingForwardAndNotCrouched()
    {
        var (player, m, agent) = WalkerFacingW();
        Hold(20, KeyCode.W);
        // Plain walking speed is 6.
        Assert.Equal(6f, agent.speed);
        Hold(20, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(1f, m.running);
        // Holding Shift while walking forward sets running to 1 and the speed to 10.
        Assert.Equal(10f, agent.speed);
        Hold(15, KeyCode.W, KeyCode.LeftShift, KeyCode.LeftControl);
        Assert.Equal(1f, m.crouching);
        Assert.Equal(1f, player.GetComponent<Animator>().GetFloat("Crouch"));
        // Crouching overrides the run, so the speed falls back to 6 with Shift still held.
        Assert.Equal(6f, agent.speed);
        // Crouching winds down a tenth a frame; only at 0 does the run come back.
        Hold(5, KeyCode.W, KeyCode.LeftShift);
        // At a tenth a frame, crouching has only fallen from 1 to about 0.5 after 5 frames, so the
        // run stays blocked.
        Assert.True(m.crouching > 0);
        Assert.Equal(6f, agent.speed);
        Hold(10, KeyCode.W, KeyCode.LeftShift);
        // Ten more frames are enough to bring crouching from about 0.5 down to 0, so the speed
        // returns to 10.
        Assert.Equal(0f, m.crouching);
        Assert.Equal(10f, agent.speed);
        // Running backwards, the body still faces away: no run speed.
        Hold(10, KeyCode.S, KeyCode.LeftShift);
        // curSpeed below 0.8 is the backward case, which blocks running.
        Assert.True(m.curSpeed < 0.8f);
        Assert.Equal(6f, agent.speed);
        NoScriptErrors();
    }

    [Fact]
    public void SpaceRollsAtEightForSevenTenthsOfASecond()
    {
        var (player, m, agent) = WalkerFacingW();
        Hold(1, KeyCode.W, KeyCode.Space);
        // Animator layer 2 plays "Roll" on the same frame as the Space press.
        Assert.Equal("Roll", player.GetComponent<Animator>().PlayedState(2));
        Hold(10, KeyCode.W);
        Assert.True(m.rolling > 0);
        // During the roll the agent moves at 8 and the focus sign is hidden.
        Assert.Equal(8f, agent.speed);
        Assert.False(SignShown);
        // A second Space mid-roll starts nothing; the roll ends on time.
        Hold(1, KeyCode.W, KeyCode.Space);
        Hold(26, KeyCode.W);
        // Thirty-eight frames after the first press, the roll has ended despite the second Space.
        Assert.Equal(0f, m.rolling);
        Assert.Equal(6f, agent.speed);
        Assert.True(SignShown);
        // Space standing still rolls not at all.
        player.GetComponent<Animator>().Play("None", 2);
        Press(KeyCode.Space);
        Assert.Equal("None", player.GetComponent<Animator>().PlayedState(2));
        Assert.Equal(0f, m.rolling);
        NoScriptErrors();
    }

    [Fact]
    public void Job4_CameraSitsAtTheOffsetRightMouseOrbitsAndMTogglesTheControls()
    {
        Arena();
        // Spawns off the origin so the camera offset can be checked.
        PlayerMoves pm = SpawnPlayer(new Vector3(5, 0, -3)).GetComponent<PlayerMoves>();
        Host.Run(1);
        // The camera sits at offset (22, 17, 22) from the player at (5, 0, -3); 17/22 ≈ 0.77
        // matches the camera's viewing slope.
        Assert.True((scene.camera.transform.position - new Vector3(27, 17, 19)).magnitude < 1e-3f, scene.camera.transform.position.ToString());
        // At start the controls image is shown and the HUD hidden; each M swaps both.
        Assert.True(pm.controlsImage.activeSelf);
        Assert.False(scene.hud.activeSelf);
        Press(KeyCode.M);
        Assert.False(pm.controlsImage.activeSelf);
        Assert.True(scene.hud.activeSelf);
        Press(KeyCode.M);
        Assert.True(pm.controlsImage.activeSelf);
        Assert.False(scene.hud.activeSelf);

        Host.MousePosition = new Vector3(500, 500, 0);
        // The right button is held for 10 frames before the mouse moves.
        Host.Keys.Add(KeyCode.Mouse1);
        Host.Run(10);
        Host.MousePosition = new Vector3(660, 500, 0);
        Host.Run(5);
        // 160 px right of the press: 2 a frame.
        Assert.Equal(10f, pm.cineCam.m_XAxis.Value, 3);
        // The orbit only turns while the button is held: max speed is 200 then and 0 after
        // release, while the value stays at 10.
        Assert.Equal(200f, pm.cineCam.m_XAxis.m_MaxSpeed);
        Host.Keys.Remove(KeyCode.Mouse1);
        Host.Run(3);
        Assert.Equal(10f, pm.cineCam.m_XAxis.Value, 3);
        Assert.Equal(0f, pm.cineCam.m_XAxis.m_MaxSpeed);
        NoScriptErrors();
    }

    [Fact]
    public void CameraIgnoresAQuickRightClickAndWatchesTheFallenPlayer()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        PlayerMoves pm = player.GetComponent<PlayerMoves>();
        // Hidden before the first frame, so the HUD check sees the start-up state.
        pm.controlsImage.SetActive(false);
        Host.Run(3);
        // The HUD stays shown when the controls image starts hidden.
        Assert.True(scene.hud.activeSelf);
        Assert.Equal(player.transform, pm.cineCam.LookAt);
        // The vertical orbit starts between 0 and 0.5.
        Assert.True(pm.cineCam.m_YAxis.Value > 0 && pm.cineCam.m_YAxis.Value < 0.5f);
        Host.Keys.Add(KeyCode.Mouse1);
        Host.Run(1);
        // The mouse moves a frame after the press and the button is released 6 frames later, yet
        // the horizontal axis stays at 0.
        Host.MousePosition = new Vector3(800, 0, 0);
        Host.Run(6);
        Host.Keys.Remove(KeyCode.Mouse1);
        Host.Run(2);
        Assert.Equal(0f, pm.cineCam.m_XAxis.Value);

        // Setting hp to 0 makes the camera look at the pelvis, with fixed axis values 0.35 and 1.
        player.GetComponent<Movement>().hp = 0;
        Host.Run(10);
        Assert.Equal(player.GetComponent<Movement>().pelvis.transform, pm.cineCam.LookAt);
        Assert.Equal(0.35f, pm.cineCam.m_YAxis.Value, 3);
        Assert.Equal(1f, pm.cineCam.m_XAxis.Value, 3);
        NoScriptErrors();
    }

    // Where the mouse ray meets the floor at y = 0.
    static Vector3 FloorUnderMouse()
    {
        Ray r = Camera.main.ScreenPointToRay(Host.MousePosition);
        // Solves origin.y + t · direction.y = 0 for t. For example, origin y 17 and direction y
        // -0.5 give t = 34.
        return r.origin + r.direction * (-r.origin.y / r.direction.y);
    }

    [Fact]
    public void Job5_MouseRayMovesTheFocusSignAndTurnsThePlayer()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        // The player first faces +x, so the test sees it turn toward the aim.
        player.transform.rotation = Quaternion.LookRotation(Vector3.right);
        Host.MousePosition = new Vector3(960, 800, 0);
        Host.Run(60);
        Vector3 aim = FloorUnderMouse();
        // The sign floats 3.2 above the floor point under the mouse.
        Assert.True((SignAt - (aim + new Vector3(0, 3.2f, 0))).magnitude < 0.05f, SignAt + " " + aim);
        Assert.True(SignShown);
        // The player ends facing the aim on the floor plane, within 3 degrees.
        Assert.True(Vector3.Angle(player.transform.forward, Flat(aim - player.transform.position)) < 3);
        NoScriptErrors();
    }

    [Fact]
    public void MouseAimKeepsItsDistanceSitsLowerCrouchedAndHidesOnRightButton()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        // Just beside the player, to the camera's right.
        Host.MousePosition = new Vector3(1000, 540, 0);
        Host.Run(30);
        Vector3 aim = FloorUnderMouse();
        // This mouse point lands closer than 3.2 to the player.
        Assert.True(Flat(aim).magnitude < 3.2f, aim.ToString());
        // A near aim is pushed out to 3.2 along its own direction. For example, an aim at (1, 0,
        // 1) (length about 1.41) becomes about (2.26, 0, 2.26).
        Vector3 kept = 3.2f * Flat(aim).normalized;
        Assert.True((SignAt - (kept + new Vector3(0, 3.2f, 0))).magnitude < 0.05f, SignAt.ToString());
        Hold(30, KeyCode.LeftControl);
        // Crouching lowers the sign from 3.2 to 2.5, at the same horizontal spot.
        Assert.True((SignAt - (kept + new Vector3(0, 2.5f, 0))).magnitude < 0.05f, SignAt.ToString());
        Hold(2, KeyCode.Mouse1);
        // Holding the right button hides the sign.
        Assert.False(SignShown);
        NoScriptErrors();
    }

    [Fact]
    public void RightStickAutoAimsAtALivingEnemyTheGeneratorHandsOn()
    {
        scene = SampleScene.Build();
        GameObject player = scene.dBase.player;
        PlayerMoves pm = player.GetComponent<PlayerMoves>();
        // Turns off mouse aiming so the right stick drives the focus.
        pm.useMouseMoving = false;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        // Disabling EnemyMoves keeps the enemies where the test puts them.
        foreach (GameObject e in enemies) e.GetComponent<EnemyMoves>().enabled = false;
        // A generated enemy stands in sight behind the player, a cell on in the start room.
        enemies[0].transform.position = player.transform.position + new Vector3(-8, 0, -8);
        Host.Axes["VerticalRJ"] = 1;
        Host.Run(60);
        Assert.True(SignShown);
        Vector3 head = enemies[0].GetComponent<Movement>().head.transform.position;
        // With a live enemy in sight, the sign snaps to its head.
        Assert.True((SignAt - head).magnitude < 0.05f, SignAt + " " + head);
        // Dead enemies are no targets (all die; all but the one in sight are put away): the stick
        // up points the focus toward the camera's side, 18 out and 3.5 up, and turns the player to it.
        foreach (GameObject e in enemies) { e.GetComponent<Movement>().hp = 0; e.SetActive(e == enemies[0]); }
        Host.Run(80);
        Vector3 sign = SignAt - player.transform.position;
        // With no target, the sign goes more than 8 out in both +x and +z, at 3.5 above the
        // player.
        Assert.True(sign.x > 8 && sign.z > 8 && Mathf.Abs(sign.y - 3.5f) < 0.1f, sign.ToString());
        Assert.True(Vector3.Angle(player.transform.forward, new Vector3(1, 0, 1)) < 5);
        // f2 sits right under the sign, at the player's height.
        Assert.True((scene.f2.transform.position - new Vector3(SignAt.x, player.transform.position.y, SignAt.z)).magnitude < 1e-3f);
        // A released stick puts the sign back before the player.
        Host.Axes.Remove("VerticalRJ");
        Host.Run(1);
        Assert.False(SignShown);
        Vector3 ahead = SignAt - player.transform.position;
        // After release the hidden sign returns to 3 ahead of the player horizontally and 3.5 up.
        Assert.Equal(3f, Flat(ahead).magnitude, 3);
        Assert.Equal(3.5f, ahead.y, 3);
        // f2 is parked far from the level.
        Assert.Equal(new Vector3(1000, 1000, 1000), scene.f2.transform.position);
        // The player keeps facing where the stick aimed.
        Host.Run(30);
        Assert.True(Vector3.Angle(player.transform.forward, new Vector3(1, 0, 1)) < 5);
        NoScriptErrors();
    }

    // An item as the generators make them: a body, a box, a sprite plane shown by PartsLook.
    GameObject Item(Vector3 position)
    {
        // Built by hand from SampleScene helpers rather than from a prefab.
        GameObject item = SampleScene.Obj("Item", null, position);
        SampleScene.Box(item, new Vector3(0.5f, 0.5f, 0.5f), Vector3.zero);
        SampleScene.Body(item, false);
        ItemScript s = SampleScene.Add<ItemScript>(item);
        s.itemName = "BRICK"; s.itemType = "throwable"; s.slotType = "item";
        GameObject plane = SampleScene.Obj("Plane", item.transform, Vector3.zero);
        SampleScene.Mesh(plane);
        SampleScene.Add<PartsLook>(item).Plane = plane;
        return item;
    }

    [Fact]
    public void Job16_PeopleAndItemsAboveThePlayersFloorAreHidden()
    {
        Arena();
        // A 10 × 10 ledge at height 10 forms a floor above the player's.
        Ground(new Vector3(30, 10, 0), new Vector3(10, 0.2f, 10));
        GameObject player = SpawnPlayer(Vector3.zero);
        GameObject enemy = Spawn(scene.prefabs.enemy, new Vector3(30, 10, 0));
        enemy.GetComponent<EnemyMoves>().enabled = false;
        GameObject item = Item(new Vector3(32, 10.5f, 0));
        Host.Run(5);
        Movement em = enemy.GetComponent<Movement>();
        // At y = 0 the player is on level 0, so the people and items on the ledge are hidden.
        Assert.Equal(0, player.GetComponent<PlayerMoves>().playerLevel);
        Assert.False(em.torso.GetComponent<MeshRenderer>().enabled);
        Assert.False(item.transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
        // Standing on the ledge puts the player on level 1, where the enemy's torso and shadow and
        // the item's plane show.
        player.transform.position = new Vector3(27, 10, 0);
        Host.Run(2);
        Assert.Equal(1, player.GetComponent<PlayerMoves>().playerLevel);
        Assert.True(em.torso.GetComponent<MeshRenderer>().enabled);
        Assert.True(em.personShadow.GetComponent<MeshRenderer>().enabled);
        Assert.True(item.transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void PlayerLevelBandsShowOnlyFloorsUpToThePlayers()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        PlayerMoves pm = player.GetComponent<PlayerMoves>();
        GameObject below = Spawn(scene.prefabs.enemy, new Vector3(20, 0, 0));
        GameObject third = Spawn(scene.prefabs.enemy, new Vector3(20, 15, 20));
        below.GetComponent<EnemyMoves>().enabled = false;
        third.GetComponent<EnemyMoves>().enabled = false;
        // Levels begin at heights 8, 15 and 22, so each band is 7 high after the first: 7.9 gives
        // level 0 and 8 gives level 1.
        float[] heights = { 7.9f, 8f, 14.9f, 15f, 21.9f, 22f, 28.9f };
        int[] levels = { 0, 1, 1, 2, 2, 3, 3 };
        for (int i = 0; i < heights.Length; i++)
        {
            player.transform.position = new Vector3(0, heights[i], 0);
            Host.Run(2);
            Assert.Equal(levels[i], pm.playerLevel);
            // The enemy at y = 15 is on level 2, so it shows only once the player is on level 2 or
            // higher; the one at y = 0 always shows.
            Assert.Equal(levels[i] >= 2, third.GetComponent<Movement>().torso.GetComponent<MeshRenderer>().enabled);
            Assert.True(below.GetComponent<Movement>().torso.GetComponent<MeshRenderer>().enabled);
        }
        NoScriptErrors();
    }

    GameObject Desk(Vector3 position)
    {
        GameObject desk = SampleScene.Obj("Desk", null, position);
        JobObject job = SampleScene.Add<JobObject>(desk);
        // The icon shows nameShown before use and exitNameShown while working.
        job.nameShown = "TYPE"; job.exitNameShown = "STAND UP";
        return desk;
    }

    [Fact]
    public void Job21_ZStartsWorkAtAJobObjectAndZAgainLeaves()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        PlayerMoves pm = player.GetComponent<PlayerMoves>();
        Movement m = player.GetComponent<Movement>();
        GameObject desk = Desk(new Vector3(2, 0, 0));
        Host.Run(2);
        // A desk 2 units away is highlighted, and its icon reads "[Z] " plus nameShown.
        Assert.Equal(desk, pm.jobHighlited);
        Assert.Equal("[Z] TYPE", pm.jobIcon.transform.GetChild(0).GetComponent<TextMesh>().text);
        Press(KeyCode.Z);
        Assert.Equal(desk, m.activatedJob);
        // Starting a job links both ways: the mover's activatedJob and the desk's user.
        Assert.Equal(player, desk.GetComponent<JobObject>().user);
        Assert.Equal("[Z] STAND UP", pm.jobIcon.transform.GetChild(0).GetComponent<TextMesh>().text);
        Press(KeyCode.Z);
        Assert.Null(m.activatedJob);
        Assert.Null(desk.GetComponent<JobObject>().user);
        // Leaving clears both links, but the desk stays highlighted.
        Assert.Equal(desk, pm.jobHighlited);
        NoScriptErrors();
    }

    [Fact]
    public void WorkingHoldsThePlayerStillAndAJobNotForThePlayerCannotBeTaken()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        Movement m = player.GetComponent<Movement>();
        GameObject desk = Desk(new Vector3(2, 0, 0));
        GameObject lathe = Desk(new Vector3(-2, 0, 30));
        // This job refuses the player while it still gets highlighted.
        lathe.GetComponent<JobObject>().playerCanUse = false;
        Host.Run(2);
        Press(KeyCode.Z);
        Hold(20, KeyCode.W);
        // Held W moves nothing while working: actionStop is set and animator layer 7 is at full
        // weight.
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.True(player.GetComponent<PlayerMoves>().actionStop);
        Assert.Equal(1f, player.GetComponent<Animator>().GetLayerWeight(7));
        Press(KeyCode.Z);
        // One unit from the lathe, far from the desk.
        player.transform.position = new Vector3(-2, 0, 29);
        Host.Run(2);
        Assert.Equal(lathe, player.GetComponent<PlayerMoves>().jobHighlited);
        Press(KeyCode.Z);
        // Z at a job the player cannot use leaves both links empty.
        Assert.Null(m.activatedJob);
        Assert.Null(lathe.GetComponent<JobObject>().user);
        NoScriptErrors();
    }

    [Fact]
    public void EnemyWorksAtAJobWaypointThenMovesOn()
    {
        Arena();
        // The player is placed far away so the enemy does not react to it.
        SpawnPlayer(new Vector3(60, 0, 60));
        GameObject desk = Desk(new Vector3(0, 0, 0));
        GameObject door = SampleScene.Obj("Waypoint", null, new Vector3(0, 0, 10));
        // The desk is both a database waypoint and the first stop on the enemy's route.
        scene.dBase.EnemyWaypoints.Add(desk);
        GameObject enemy = Spawn(scene.prefabs.enemy, new Vector3(-5, 0, 0));
        EnemyMoves em = enemy.GetComponent<EnemyMoves>();
        em.waypoints.Add(desk); em.waypoints.Add(door);
        // A wait of 1 at a waypoint, so the job ends within the second 60-frame run.
        em.waypointTimeSpend = 1;
        Host.Run(60);
        Movement m = enemy.GetComponent<Movement>();
        Assert.Equal(desk, m.activatedJob);
        Assert.Equal(enemy, desk.GetComponent<JobObject>().user);
        Host.Run(60);
        Assert.Null(m.activatedJob);
        Assert.Null(desk.GetComponent<JobObject>().user);
        // After working, the agent heads for the next waypoint, the door.
        Assert.Equal(door.transform.position, enemy.GetComponent<NavMeshAgent>().destination);
        NoScriptErrors();
    }

    // A ladder up to a ledge: its link closed (area 1) at (x, 0, z), its top 5 up and 7 on.
    ActivityScript Ladder(float x, float z, int linkArea, float timeToDeactivate)
    {
        // The ledge spans z + 6 to z + 10 at height 5, so the link's end at z + 7 lands on it.
        Ground(new Vector3(x, 5, z + 8), new Vector3(4, 0.2f, 4));
        GameObject ladder = SampleScene.Obj("Ladder", null, new Vector3(x, 0, z));
        NavMeshLink link = SampleScene.Add<NavMeshLink>(ladder);
        link.endPoint = new Vector3(0, 5, 7);
        link.area = 1;
        NavMeshLinkHandling h = SampleScene.Add<NavMeshLinkHandling>(ladder);
        // linkArea is the area the link gets while open; timeToDeactivate is how long before the
        // check that closes it again.
        h.linkArea = linkArea; h.timeToDeactivate = timeToDeactivate;
        ActivityScript a = SampleScene.Add<ActivityScript>(ladder);
        a.link = link; a.isLadder = true; a.activityName = "LADDER";
        return a;
    }

    [Fact]
    public void Job22_FOpensTheLadderWalksThePlayerUpAndTheLinkClosesAfterItsTime()
    {
        Arena();
        // 1.5 units before the ladder's foot.
        GameObject player = SpawnPlayer(new Vector3(3, 0, -1.5f));
        PlayerMoves pm = player.GetComponent<PlayerMoves>();
        ActivityScript ladder = Ladder(3, 0, 0, 1);
        Host.Run(2);
        Assert.Equal(ladder.gameObject, pm.activityHighlited);
        // activitySide is true at the foot and false at the top, as the next test shows.
        Assert.True(pm.activitySide);
        Assert.Equal("[F] LADDER", pm.activityIcon.transform.GetChild(0).GetComponent<TextMesh>().text);
        Hold(1, KeyCode.F);
        // F switches the link to linkArea 0 and starts the crossing on animator layer 3.
        Assert.Equal(0, ladder.link.area);
        Assert.Equal(ladder.link, pm.startedLink);
        Assert.True(player.GetComponent<NavMeshAgent>().isOnOffMeshLink);
        Assert.Equal("Actions", player.GetComponent<Animator>().PlayedState(3));
        Host.Run(110);
        Assert.True((player.transform.position - new Vector3(3, 5, 7)).magnitude < 0.01f, player.transform.position.ToString());
        // After the climb the link is back to area 1 and startedLink is cleared.
        Assert.Equal(1, ladder.link.area);
        Assert.Null(pm.startedLink);
        NoScriptErrors();
    }

    [Fact]
    public void FromTheLaddersTopFTakesThePlayerDownAndALongCrossingKeepsTheLinkOpen()
    {
        Arena();
        GameObject player = SpawnPlayer(new Vector3(3, 5, 8));
        PlayerMoves pm = player.GetComponent<PlayerMoves>();
        // Area 9 is the climb area, which gives body action 4 at speed 2 in the link tests below.
        ActivityScript ladder = Ladder(3, 0, 9, 0.6f);
        Host.Run(2);
        Assert.Equal(ladder.gameObject, pm.activityHighlited);
        Assert.False(pm.activitySide);
        Hold(1, KeyCode.F);
        Assert.Equal(9, ladder.link.area);
        // Climbing at 2 takes over 4 s: the check after 0.6 s finds the player on the link.
        Host.Run(40);
        Assert.True(player.GetComponent<NavMeshAgent>().isOnOffMeshLink);
        Assert.Equal(9, ladder.link.area);
        Assert.Equal(4, player.GetComponent<Movement>().bodyAction);
        Host.Run(300);
        // The climb down ends at the ladder's foot, (3, 0, 0).
        Assert.True((player.transform.position - new Vector3(3, 0, 0)).magnitude < 0.01f, player.transform.position.ToString());
        // Walking away clears the highlight.
        Hold(40, KeyCode.S);
        Assert.Null(pm.activityHighlited);
        NoScriptErrors();
    }

    // An enemy left to the test (no AI) and a link of the given area from (0,0,10) to (0,0,16).
    (GameObject enemy, NavMeshLink link) EnemyBeforeALink(int area)
    {
        Arena();
        SpawnPlayer(new Vector3(60, 0, 60));
        // The enemy stands 1.5 units before the link's start at z = 10.
        GameObject enemy = Spawn(scene.prefabs.enemy, new Vector3(0, 0, 8.5f));
        enemy.GetComponent<EnemyMoves>().enabled = false;
        NavMeshLink link = SampleScene.Add<NavMeshLink>(SampleScene.Obj("Link", null, new Vector3(0, 0, 10)));
        // The end point is local, so the link ends at (0, 0, 16) in world space.
        link.endPoint = new Vector3(0, 0, 6);
        link.area = area;
        Host.Run(1);
        // Set after one frame so the agent paths to the link's end.
        enemy.GetComponent<NavMeshAgent>().destination = new Vector3(0, 0, 16);
        return (enemy, link);
    }

    [Fact]
    public void Job23_OnAClimbLinkTheBodyClimbsAndAgentLinkMoverCarriesItOver()
    {
        var (enemy, link) = EnemyBeforeALink(9);
        // This test adds AgentLinkMover; the area-table test below crosses without one.
        SampleScene.Add<AgentLinkMover>(enemy).method = OffMeshLinkMoveMethod.NormalSpeed;
        Host.Run(5);
        Movement m = enemy.GetComponent<Movement>();
        Assert.True(m.agent.isOnOffMeshLink);
        // Area 9 means climbing: body action 4 at speed 2, mirrored in the animator's BodyAction
        // float.
        Assert.Equal(4, m.bodyAction);
        Assert.Equal(2f, m.agent.speed);
        Assert.Equal(4f, enemy.GetComponent<Animator>().GetFloat("BodyAction"));
        Host.Run(200);
        Assert.False(m.agent.isOnOffMeshLink);
        Assert.Equal(0, m.bodyAction);
        // After crossing, the body action resets to 0 and the enemy stands at the link's end.
        Assert.True((enemy.transform.position - new Vector3(0, 0, 16)).magnitude < 0.01f, enemy.transform.position.ToString());
        NoScriptErrors();
    }

    [Fact]
    public void LinkAreasPickVaultRollOrDropAndARollUnderEndsInARoll()
    {
        int[] areas = { 2, 3, 6, 8 };
        int[] actions = { 1, 3, 2, 2 };
        // Per area: 2 gives action 1 at 4, 3 gives action 3 at 2, 6 gives action 2 at 6 with a
        // roll after, and 8 gives action 2 at 4.
        float[] speeds = { 4, 2, 6, 4 };
        for (int i = 0; i < areas.Length; i++)
        {
            // Clears the previous case before the next is built.
            Host.Reset();
            var (enemy, link) = EnemyBeforeALink(areas[i]);
            Movement m = enemy.GetComponent<Movement>();
            Host.Run(3);
            Assert.True(m.agent.isOnOffMeshLink);
            Assert.Equal(actions[i], m.bodyAction);
            Assert.Equal(speeds[i], m.agent.speed);
            Assert.Equal(areas[i] == 6, m.afterActionRoll);
            Host.Run(200);
            Assert.False(m.agent.isOnOffMeshLink);
            Assert.Equal(0, m.bodyAction);
            // Only area 6, the roll-under, leaves "Roll" on layer 2; the others leave no state.
            Assert.Equal(areas[i] == 6 ? "Roll" : null, enemy.GetComponent<Animator>().PlayedState(2));
            NoScriptErrors();
        }
    }

    [Fact]
    public void AgentLinkMoverArcsOverByParabolaOrCurve()
    {
        OffMeshLinkMoveMethod[] methods = { OffMeshLinkMoveMethod.Parabola, OffMeshLinkMoveMethod.Curve };
        // The parabola peaks at 2; the curve peaks at its top key value 1.
        float[] peaks = { 2f, 1f };
        // The expected frames on the link are about 100 for the parabola and 25 for the curve,
        // give or take 3.
        int[] frames = { 100, 25 };
        for (int i = 0; i < methods.Length; i++)
        {
            Host.Reset();
            var (enemy, link) = EnemyBeforeALink(0);
            AgentLinkMover mover = SampleScene.Add<AgentLinkMover>(enemy);
            mover.method = methods[i];
            mover.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            // The destination lies past the link's end: the crossing lands on the link's end.
            enemy.GetComponent<NavMeshAgent>().destination = new Vector3(0, 0, 20);
            float peak = 0, farthest = 0; int onLink = 0;
            for (int f = 0; f < 175; f++)
            {
                Host.Run(1);
                peak = Mathf.Max(peak, enemy.transform.position.y);
                // Counts frames on the link and the farthest z reached while on it.
                if (enemy.GetComponent<NavMeshAgent>().isOnOffMeshLink) { onLink++; farthest = Mathf.Max(farthest, enemy.transform.position.z); }
            }
            Assert.Equal(peaks[i], peak, 1);
            Assert.InRange(onLink, frames[i] - 3, frames[i] + 3);
            // The crossing stops near the link's end at z = 16, short of the destination.
            Assert.InRange(farthest, 15.5f, 16f);
            Assert.True((enemy.transform.position - new Vector3(0, 0, 20)).magnitude < 0.01f, enemy.transform.position.ToString());
            NoScriptErrors();
        }
    }

    [Fact]
    public void Job33_PReloadsSampleScene()
    {
        int builds = 0;
        // The builder counts each build of "SampleScene".
        Host.RegisterScene("SampleScene", () => { builds++; Arena(); SpawnPlayer(new Vector3(4, 0, 4)); });
        Host.LoadSceneNow("SampleScene");
        GameObject first = GameObject.FindWithTag("Player");
        Host.Run(2);
        Hold(20, KeyCode.W);
        // P rebuilds the scene: two builds in all, and the first player is destroyed; Unity's ==
        // treats destroyed objects as null.
        Press(KeyCode.P);
        Assert.Equal(2, builds);
        Assert.True(first == null);
        GameObject player = GameObject.FindWithTag("Player");
        // The new player stands at the spawn point, not where W walked the old one.
        Assert.Equal(new Vector3(4, 0, 4), player.transform.position);
        Assert.Equal("SampleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        NoScriptErrors();
    }
}
