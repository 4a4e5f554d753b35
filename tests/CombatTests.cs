/*
 * Drives the player through combat scenes in the arena and checks the results. Each test calls
 * Begin, which builds the arena, spawns the player and caches its components in the shared fields.
 * The test then sends keys, mouse positions and axis values through Host, advances frames with
 * Host.Run, and asserts on several things: the player's Movement and PlayerMoves state, item
 * ownership and parenting, enemy hp, points and the effects that were spawned. Take, Enemy, AimAt
 * and DPad read those fields or the camera, so they only work after Begin has run.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using static SampleScene;

public class CombatTests : GameTest
{
    /// <summary>
    /// Set only by Begin, so every test that reads player, me or pm calls Begin first. me carries
    /// slots, ammo, hp and reload state; pm carries highlighting, held bodies and the throw power
    /// bar.
    /// </summary>
    GameObject player;
    Movement me;
    PlayerMoves pm;

    /// <summary>
    /// Builds the arena, spawns the player at the origin and caches its components. It then runs
    /// two frames before the test sends any input, so the first key press reaches a player that has
    /// already been through frames.
    /// </summary>
    void Begin()
    {
        Arena();
        player = SpawnPlayer(Vector3.zero);
        me = player.GetComponent<Movement>();
        pm = player.GetComponent<PlayerMoves>();
        Host.Run(2);
    }

    // Lays the item by the player's feet and takes it with F.
    GameObject Take(Component item)
    {
        // The item is placed one unit off in x and z and 0.3 up. That is inside the pick-up reach
        // seen in Job7, where an item at z 3 is highlighted and one at x 4 is not. The two frames
        // let it become pm.itemHighlited before F. The return value is the spawned copy, not the
        // component passed in, so callers check ownership and parenting on it.
        GameObject g = Spawn(item.gameObject, player.transform.position + new Vector3(1, 0.3f, 1));
        Host.Run(2);
        Press(KeyCode.F);
        return g;
    }

    // An enemy facing +z that keeps its place when alarmed.
    GameObject Enemy(float x, float z)
    {
        // Tests aim at fixed coordinates such as (0, 4, 8), and holdPosition keeps the enemy where
        // that aim expects it, even after a hit alarms it.
        GameObject e = Spawn(scene.prefabs.enemy, new Vector3(x, 0, z));
        e.GetComponent<EnemyMoves>().holdPosition = true;
        return e;
    }

    static Movement M(GameObject g) { return g.GetComponent<Movement>(); }

    // Puts the mouse on the screen point that shows this world point.
    void AimAt(Vector3 world)
    {
        Camera cam = Camera.main;
        // Turns the world point into camera space, then divides by depth for the perspective. It
        // scales by the tangent of half the vertical field of view, widened by the 1920 by 1080
        // aspect for x, and maps the range -1 to 1 onto pixels. A point on the camera's axis gives
        // d.x = d.y = 0 and lands at (960, 540); one with d.y / d.z equal to h lands on the top
        // edge, y 1080. The mapping only holds for points in front of the camera, where d.z > 0.
        Vector3 d = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
        float h = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        Host.MousePosition = new Vector3((d.x / d.z / (h * 1920f / 1080f) + 1) / 2 * 1920, (d.y / d.z / h + 1) / 2 * 1080, 0);
    }

    // Holds the D-pad two frames: it counts as one press.
    void DPad(string axis, float value)
    {
        Host.Axes[axis] = value;
        Host.Run(2);
        // Setting the axis back to zero and running one frame separates consecutive calls, so each
        // repeated entry in the Job6 table is read as its own press.
        Host.Axes[axis] = 0;
        Host.Run(1);
    }

    /// <summary>
    /// Read afresh on every access, so each assertion sees the text from the latest frame.
    /// </summary>
    string Hud => scene.hud.GetComponent<Text>().text;

    [Fact]
    public void Job6_SlotKeysAndTheDPadSwitchSlotsAndTheHudListsThem()
    {
        Begin();
        // Each pickup makes its own slot active: the rifle goes to slot 1, the pistol tagged
        // secondary to slot 2 and the throwable to slot 3.
        Take(Items.Gun("Rifle"));
        Take(Items.Gun("Pistol", "handgun", "secondary"));
        Take(Items.Throwable("Grenade", false));
        Assert.Equal(3, me.slotActive);
        (KeyCode key, int slot)[] keys = { (KeyCode.Alpha1, 1), (KeyCode.Q, 2), (KeyCode.Q, 0), (KeyCode.Q, 1), (KeyCode.Z, 3), (KeyCode.Z, 0) };
        foreach ((KeyCode key, int slot) in keys) { Press(key); Assert.Equal(slot, me.slotActive); }
        (string axis, float value, int slot)[] pad = { ("DPadHorizontal", -1, 3), ("DPadHorizontal", -1, 3), ("DPadHorizontal", 1, 1), ("DPadHorizontal", 1, 2), ("DPadVertical", -1, 0) };
        foreach ((string axis, float value, int slot) in pad) { DPad(axis, value); Assert.Equal(slot, me.slotActive); }
        Press(KeyCode.Alpha2);
        Assert.Equal(2, me.slotActive);
        // The HUD begins with the points and combo lines, then lists the throwable, the pistol and
        // the rifle. The active item's lines carry alpha FF and the others 50. Each gun shows its
        // magazine count, then the stash after a slash.
        Assert.StartsWith("POINTS 0\nCOMBO 0\n<color=#FFFFFF50>Grenade 0</color>\n", Hud);
        Assert.Contains("<color=#FFFFFFFF>Pistol  12</color><color=#FFFFFFFF>/30</color>", Hud);
        Assert.EndsWith("<color=#FFFFFF50>Rifle  12</color><color=#FFFFFF50>/30</color>", Hud);
        NoScriptErrors();
    }

    [Fact]
    public void EmptySlotsCannotBeChosenAndAnEmptiedSlotFallsBack()
    {
        Begin();
        // With no items held, every slot key and the pad leave slotActive at 0 instead of choosing
        // an empty slot.
        foreach (KeyCode key in new[] { KeyCode.Q, KeyCode.Z, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3 }) { Press(key); Assert.Equal(0, me.slotActive); }
        DPad("DPadHorizontal", 1);
        Assert.Equal(0, me.slotActive);
        Take(Items.Throwable("Smoke", false));
        Take(Items.Throwable("Flare", false));
        // The two throwables fill slots 3 and 4, and the later pickup takes slot 4 and becomes
        // active. There is no fifth item, so Alpha5 changes nothing.
        Assert.Equal(4, me.slotActive);
        Press(KeyCode.Alpha5);
        Assert.Equal(4, me.slotActive);
        // Throwing the item of slot 4 leaves one item: the slot falls back to 3, then to none.
        Hold(5, KeyCode.Mouse0);
        Host.Run(2);
        Assert.Equal(3, me.slotActive);
        Hold(5, KeyCode.Mouse0);
        Host.Run(2);
        Assert.Equal(0, me.slotActive);
        NoScriptErrors();
    }

    [Fact]
    public void Job7_FTakesTheHighlightedItemIntoItsSlotInHandOrOnTheHip()
    {
        Begin();
        // Four units along x is beyond pick-up reach, so after five frames nothing is highlighted.
        // The pistol three units along z is within reach.
        GameObject far = Spawn(Items.Gun("Far").gameObject, new Vector3(4, 0.3f, 0));
        Host.Run(5);
        Assert.Null(pm.itemHighlited);
        GameObject pistol = Spawn(Items.Gun("Pistol", "handgun", "secondary").gameObject, new Vector3(0, 0.3f, 3));
        Host.Run(2);
        Assert.Same(pistol, pm.itemHighlited);
        Press(KeyCode.F);
        // F makes the highlighted pistol the second slot and the active one, and sets the player
        // as its owner. It also parents the pistol to the right hand, makes its body kinematic and
        // turns its collider off.
        Assert.Same(pistol, me.secondSlot);
        Assert.Equal(2, me.slotActive);
        Assert.Same(player, pistol.GetComponent<ItemScript>().itemOwner);
        Assert.Equal("Hand.R", pistol.transform.parent.name);
        Assert.True(pistol.GetComponent<Rigidbody>().isKinematic);
        Assert.False(pistol.GetComponent<Collider>().enabled);
        // F acts only on the highlighted item, so the far gun stays unowned.
        Assert.Null(far.GetComponent<ItemScript>().itemOwner);

        GameObject rifle = Take(Items.Gun("Rifle"));
        Assert.Equal(1, me.slotActive);
        Assert.Equal("Hand.R", rifle.transform.parent.name);
        // Switching to the new rifle sends the pistol to the torso, so only the active item sits
        // in the hand.
        Assert.Equal("Torso", pistol.transform.parent.name);
        GameObject grenade = Take(Items.Throwable("Grenade", false));
        Assert.Equal("Hand.R", grenade.transform.parent.name);
        // The grenade's sprite plane renders while the grenade is in hand. It stops rendering once
        // switching to slot 1 moves the grenade to the torso.
        Assert.True(grenade.GetComponent<PartsLook>().Plane.GetComponent<MeshRenderer>().enabled);
        Press(KeyCode.Alpha1);
        Assert.Equal("Torso", grenade.transform.parent.name);
        Assert.False(grenade.GetComponent<PartsLook>().Plane.GetComponent<MeshRenderer>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void ANewGunReplacesTheOldOneWhichDropsButNotWhileReloading()
    {
        Begin();
        GunItemScript half = Items.Gun("Rifle");
        half.ammoInMag = 5;
        GameObject first = Take(half);
        Press(KeyCode.R);
        GameObject second = Take(Items.Gun("Shotgun"));
        // During the reload started by R, F does not take the shotgun: the rifle keeps the gun
        // slot and the shotgun stays unowned where it was laid.
        Assert.Same(first, me.gunSlot);
        Assert.Null(second.GetComponent<ItemScript>().itemOwner);
        // Seventy frames outlast the reload, which Job9 shows ends between frames 55 and 70. The
        // shotgun is still lying in reach, so a bare F takes it.
        Host.Run(70);
        Press(KeyCode.F);
        Assert.Same(second, me.gunSlot);
        // The replaced rifle is dropped: it is unowned, unparented, dynamic again and collidable.
        Assert.Null(first.GetComponent<ItemScript>().itemOwner);
        Assert.Null(first.transform.parent);
        Assert.False(first.GetComponent<Rigidbody>().isKinematic);
        Assert.True(first.GetComponent<Collider>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void Job8_AClickFiresOneRoundWhoseHeadShotKillsAndScores()
    {
        Begin();
        GunItemScript rifle = Take(Items.Gun("Rifle")).GetComponent<GunItemScript>();
        GameObject enemy = Enemy(0, 8);
        // The enemy stands eight units ahead and the aim is four units up on it, for a head shot.
        // The forty frames let the player turn toward the aim, since a shot is held back while the
        // player faces aside.
        AimAt(new Vector3(0, 4, 8));
        Host.Run(40);
        Hold(1, KeyCode.Mouse0);
        // One click spends one round, 12 to 11. The head shot kills a full-hp enemy outright for
        // 180 points and a combo of 1, which the floating points text shows.
        Assert.Equal(11, rifle.ammoInMag);
        Assert.True(M(enemy).hp <= 0);
        Assert.Equal(180f, scene.dBase.points);
        Assert.Equal(1f, scene.dBase.pointsCombo);
        Assert.Equal("+180", GameObject.Find("PointsText(Clone)").transform.GetChild(0).GetComponent<TextMesh>().text);
        LineRenderer tracer = GameObject.Find("ProjectileLine(Clone)").GetComponent<LineRenderer>();
        // The tracer starts at the gun tip, a local point turned into world space, and ends within
        // 0.35 of the aimed height.
        Assert.True(Vector3.Distance(rifle.transform.TransformPoint(rifle.gunTip), tracer.GetPosition(0)) < 0.05f);
        Assert.InRange(tracer.GetPosition(1).y, 3.65f, 4.35f);
        Assert.NotNull(GameObject.Find("BloodEffect(Clone)"));
        // Holding the button on fires no more rounds.
        Hold(30, KeyCode.Mouse0);
        Host.Run(1);
        Assert.Equal(11, rifle.ammoInMag);
        Assert.StartsWith("POINTS 180\nCOMBO 1\n", Hud);
        // Held, a gun that is no one-clicker fires again the frame after timeBetweenShots: 5 in 30.
        rifle.oneClicker = false;
        Hold(30, KeyCode.Mouse0);
        Assert.Equal(6, rifle.ammoInMag);
        NoScriptErrors();
    }

    [Fact]
    public void ShotDamageFollowsTheHitZoneAndASurvivorInvestigatesWithoutScoring()
    {
        Begin();
        Take(Items.Gun("Rifle"));
        GameObject legShot = Enemy(-3, 8), bodyShot = Enemy(0, 8);
        // The first shot aims low on the enemy at x -3. The second aims at torso height on the
        // enemy at x 0.
        AimAt(new Vector3(-2.75f, 1, 8));
        Host.Run(40);
        Press(KeyCode.Mouse0);
        AimAt(new Vector3(0, 2.8f, 8));
        Host.Run(40);
        Press(KeyCode.Mouse0);
        // damage 40: a limb takes a quarter, the torso half, each times 0.8 to 1.2.
        Assert.InRange(100 - M(legShot).hp, 8f, 12f);
        Assert.InRange(100 - M(bodyShot).hp, 16f, 24f);
        // Neither enemy dies, so nothing is scored. The enemy hit in the torso is alarmed and
        // heads for the player's position, the origin.
        Assert.Equal(0f, scene.dBase.points);
        Assert.True(bodyShot.GetComponent<EnemyMoves>().alarmed);
        Assert.Equal(Vector3.zero, bodyShot.GetComponent<EnemyMoves>().latestTargetPosition);
        NoScriptErrors();
    }

    [Fact]
    public void OnlyAShotFacingTheAimSpendsARoundWhosePelletsSparkAndFeedABulletCatcher()
    {
        Begin();
        GunItemScript shotgun = Items.Gun("Shotgun");
        // Each round fires three pellets spread by the inaccuracy, and the magazine holds a single
        // round.
        shotgun.shotsAtOnce = 3; shotgun.inaccuracy = 0.2f; shotgun.ammoInMag = 1;
        GunItemScript gun = Take(shotgun).GetComponent<GunItemScript>();
        GameObject wall = Obj("Wall", null, new Vector3(0, 0, 10), "Wall");
        // The 8 by 7 wall stands ten units ahead, and its BulletCatcher records every pellet that
        // hits it.
        Box(wall, new Vector3(8, 7, 0.4f), new Vector3(0, 3.5f, 0));
        BulletCatcher catcher = Add<BulletCatcher>(wall);
        // Aiming far aside, the gun does not fire before the player turns.
        AimAt(new Vector3(0, 3, 9.8f));
        Host.Run(40);
        AimAt(new Vector3(-8, 0, -8));
        // The aim is behind the player, so the click fires nothing and the round stays in the
        // magazine.
        Press(KeyCode.Mouse0);
        Assert.Equal(1, gun.ammoInMag);
        AimAt(new Vector3(0, 3, 9.8f));
        Host.Run(40);
        Press(KeyCode.Mouse0);
        Assert.Equal(0, gun.ammoInMag);
        // All three pellets come from one round: the magazine drops by one while the catcher
        // records three hits.
        Assert.Equal(3, catcher.bulletPos.Count);
        Assert.NotNull(GameObject.Find("Sparks(Clone)"));
        // An empty magazine fires nothing.
        Host.Run(10);
        Press(KeyCode.Mouse0);
        Assert.Equal(3, catcher.bulletPos.Count);
        NoScriptErrors();
    }

    [Fact]
    public void ALauncherThrowsItsLaunchedItemAndHurtsNobody()
    {
        Begin();
        GunItemScript launcher = Items.Gun("Launcher", "launcher");
        launcher.launchedItem = Host.Prefab("Shell");
        // The launched item is a small box with a body. After the shot, its clone is found by
        // name.
        Body(launcher.launchedItem, true);
        Box(launcher.launchedItem, new Vector3(0.3f, 0.3f, 0.3f), Vector3.zero);
        Take(launcher);
        GameObject enemy = Enemy(0, 8);
        AimAt(new Vector3(0, 2.8f, 8));
        Host.Run(40);
        Hold(1, KeyCode.Mouse0);
        Rigidbody shell = GameObject.Find("Shell(Clone)").GetComponent<Rigidbody>();
        Assert.False(shell.isKinematic);
        // The shell leaves moving forward faster than 5 and upward faster than 3, and the enemy in
        // its line keeps all 100 hp.
        Assert.True(shell.velocity.z > 5 && shell.velocity.y > 3, shell.velocity.ToString());
        Assert.Equal(100f, M(enemy).hp);
        NoScriptErrors();
    }

    [Fact]
    public void Job9_RFillsTheMagazineFromTheStashAfterTheReloadTime()
    {
        Begin();
        GunItemScript half = Items.Gun("Rifle");
        half.ammoInMag = 5;
        GunItemScript gun = Take(half).GetComponent<GunItemScript>();
        Press(KeyCode.R);
        // R starts the reload with reloading at 1. It returns to 0 once the magazine is filled.
        Assert.Equal(1f, me.reloading);
        Host.Run(55);
        // After 55 frames nothing has moved yet: the magazine still holds 5 and the stash 30.
        Assert.Equal(5, gun.ammoInMag);
        Assert.Equal(30, me.ammoInStash[0]);
        Host.Run(15);
        // Only the 7 rounds the magazine lacks leave the stash.
        Assert.Equal(12, gun.ammoInMag);
        Assert.Equal(23, me.ammoInStash[0]);
        Assert.Equal(0f, me.reloading);
        NoScriptErrors();
    }

    [Fact]
    public void ReloadNeedsRoomAndStashBlocksFiringAndTakesWhatIsLeft()
    {
        Begin();
        // The first stash entry, which the rifle draws from in this test, holds only 5 rounds.
        me.ammoInStash = new[] { 5, 30, 30, 30 };
        GunItemScript gun = Take(Items.Gun("Rifle")).GetComponent<GunItemScript>();
        Press(KeyCode.R);
        // A full magazine of 12 leaves no room, so R starts no reload.
        Assert.Equal(0f, me.reloading);
        AimAt(new Vector3(0, 0, 8));
        Host.Run(40);
        Press(KeyCode.Mouse0);
        Assert.Equal(11, gun.ammoInMag);
        // With the magazine set to 2, a reload starts, and a click ten frames into it spends
        // nothing.
        gun.ammoInMag = 2;
        Press(KeyCode.R);
        Host.Run(10);
        Press(KeyCode.Mouse0);
        Assert.Equal(2, gun.ammoInMag);
        Host.Run(60);
        // The rounds still in the magazine stay: 2 and the stash's last 5.
        Assert.Equal(7, gun.ammoInMag);
        Assert.Equal(0, me.ammoInStash[0]);
        // With that stash entry now empty, R starts nothing.
        Press(KeyCode.R);
        Assert.Equal(0f, me.reloading);
        NoScriptErrors();
    }

    [Fact]
    public void Job10_AnUnarmedAttackSpawnsAHitSphereInTheHandThatHurtsAndScores()
    {
        Begin();
        // The enemy stands diagonally in front, within fist reach, with 20 hp, so one punch kills
        // it.
        GameObject enemy = Enemy(-2.3f, 2.3f);
        M(enemy).hp = 20;
        AimAt(new Vector3(-2.3f, 2.8f, 2.3f));
        Host.Run(30);
        // The player steps toward the enemy while the fist is out.
        Host.Keys.Add(KeyCode.D);
        Press(KeyCode.Mouse0);
        // Unarmed, the attack spawns a hit sphere parented to the right hand, so the sphere moves
        // with the fist.
        Assert.Same(me.handR.transform, GameObject.Find("HitSphere(Clone)").transform.parent);
        Host.Run(30);
        Host.Keys.Remove(KeyCode.D);
        Assert.True(M(enemy).hp <= 0);
        // The punch kill scores 190, against 180 for the gun head shot and 140 for the E takedown.
        Assert.Equal(190f, scene.dBase.points);
        Assert.NotNull(GameObject.Find("BloodEffect(Clone)"));
        Assert.True(enemy.GetComponent<EnemyMoves>().alarmed);
        NoScriptErrors();
    }

    [Fact]
    public void AMeleeWeaponIsActiveOnlyInItsSwingAndHitsForItsPower()
    {
        Begin();
        WeaponItemScript bat = Take(Items.Melee("Bat")).GetComponent<WeaponItemScript>();
        GameObject enemy = Enemy(-2.3f, 2.3f);
        AimAt(new Vector3(-2.3f, 2.8f, 2.3f));
        Host.Run(30);
        // The trail stays off until a swing starts.
        Assert.False(bat.trail.enabled);
        Host.Keys.Add(KeyCode.D);
        Press(KeyCode.Mouse0);
        // At the click the trail turns on but the bat is not yet active, and an armed swing spawns
        // no hit sphere.
        Assert.True(bat.trail.enabled);
        Assert.False(bat.active);
        Assert.Null(GameObject.Find("HitSphere(Clone)"));
        Host.Run(30);
        Host.Keys.Remove(KeyCode.D);
        // One bat hit takes 60 of the enemy's 100 hp.
        Assert.Equal(40f, M(enemy).hp);
        Assert.True(enemy.GetComponent<EnemyMoves>().alarmed);
        Host.Run(10);
        // Ten frames later the swing is over, with both trail and active off.
        Assert.False(bat.trail.enabled || bat.active);
        NoScriptErrors();
    }

    [Fact]
    public void Job11_ENextToALivingEnemyTakesItDownAndScores()
    {
        Begin();
        GameObject enemy = Enemy(0, 2);
        Host.Run(2);
        // An enemy two units ahead is highlighted as alive, and that is the one E acts on.
        Assert.Same(enemy, pm.enemyHighlitedAlive);
        Press(KeyCode.E);
        // E plays MeleeAttack on both the player's and the enemy's animator, and sets
        // meleeAttacking to 1 while the takedown lasts.
        Assert.Equal("MeleeAttack", player.GetComponent<Animator>().PlayedState(5));
        Assert.Equal("MeleeAttack", enemy.GetComponent<Animator>().PlayedState(5));
        Assert.Equal(1f, me.meleeAttacking);
        Host.Run(150);
        Assert.True(M(enemy).hp <= 0);
        // The takedown scores 140 with a combo of 1, and meleeAttacking returns to 0 when it ends.
        Assert.Equal(140f, scene.dBase.points);
        Assert.Equal(1f, scene.dBase.pointsCombo);
        Assert.Equal(0f, me.meleeAttacking);
        NoScriptErrors();
    }

    [Fact]
    public void ETakesDownNobodyOutOfReach()
    {
        Begin();
        GameObject enemy = Enemy(0, 4);
        Host.Run(2);
        // Four units away is beyond takedown reach, so nothing is highlighted. E then starts no
        // takedown and the enemy keeps 100 hp.
        Assert.Null(pm.enemyHighlitedAlive);
        Press(KeyCode.E);
        Host.Run(150);
        Assert.Equal(0f, me.meleeAttacking);
        Assert.Equal(100f, M(enemy).hp);
        NoScriptErrors();
    }

    [Fact]
    public void Job12_HoldingFillsThePowerBarAndReleasingThrowsTheItemItsShadowBelow()
    {
        Begin();
        GameObject stone = Take(Items.Throwable("Stone", false));
        AimAt(new Vector3(0, 0, 8));
        Host.Run(30);
        MeshRenderer shadow = GameObject.Find("ItemShadow(Clone)").GetComponent<MeshRenderer>();
        // The item's shadow exists while the item is held, but it does not render.
        Assert.False(shadow.enabled);
        Hold(20, KeyCode.Mouse0);
        // Twenty held frames fill the bar to 40, 2 a frame.
        Assert.Equal(40f, pm.powerBar);
        Host.Run(1);
        // The frame after release throws the stone: it loses its owner, leaves the throwable
        // slots, and the bar resets.
        Assert.Null(stone.GetComponent<ItemScript>().itemOwner);
        Assert.Empty(me.thirdSlot);
        Assert.Equal(0f, pm.powerBar);
        Host.Run(40);
        Assert.True(stone.transform.position.z > 3, stone.transform.position.ToString());
        Assert.True(shadow.enabled);
        // The shadow follows the stone at floor level, y 0.1, directly below it.
        Assert.Equal(new Vector3(stone.transform.position.x, 0.1f, stone.transform.position.z), shadow.transform.position);
        NoScriptErrors();
    }

    [Fact]
    public void OnlyAThrownExplosiveExplodesAfterItsTimeAndThePowerBarStopsAt100()
    {
        Begin();
        GameObject bomb = Take(Items.Throwable("Bomb", true));
        Host.Run(40);
        // While it is held, the bomb does not go off.
        Assert.Null(GameObject.Find("Explosion(Clone)"));
        Hold(60, KeyCode.Mouse0);
        // Sixty frames at 2 a frame would reach 120, but the bar stops at 100.
        Assert.Equal(100f, pm.powerBar);
        Host.Run(15);
        // The bomb still exists 15 frames after the throw and is gone by 25, leaving an explosion.
        // Its shadow is destroyed with it.
        Assert.True(bomb);
        Host.Run(10);
        Assert.False(bomb);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Assert.Null(GameObject.Find("ItemShadow(Clone)"));
        NoScriptErrors();
    }

    [Fact]
    public void Job13_FHoldsADeadBodyByItsArmAndFAgainDropsIt()
    {
        Begin();
        GameObject body = Enemy(0, 1);
        M(body).hp = 0;
        Host.Run(50);
        // At 0 hp the enemy counts as a body. After the 50 frames it is highlighted as
        // pm.enemyHighlited, not as a living enemy.
        Assert.Same(body, pm.enemyHighlited);
        Press(KeyCode.F);
        Assert.Same(body, pm.enemyHeld);
        Host.Run(5);
        // Five frames after F, the body's left arm is pinned to the player's left hand with the
        // arm's collider off. Dropping the body turns the collider back on.
        Assert.Equal(me.handL.transform.position, M(body).armL.transform.position);
        Assert.False(M(body).armL.GetComponent<Collider>().enabled);
        Press(KeyCode.F);
        Assert.Null(pm.enemyHeld);
        Assert.True(M(body).armL.GetComponent<Collider>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void ADroppedBodyCannotBeTakenForASecondAndHoldingEmptiesTheHands()
    {
        Begin();
        Take(Items.Gun("Rifle"));
        GameObject body = Enemy(0, 1);
        M(body).hp = 0;
        Host.Run(50);
        Press(KeyCode.F);
        // Taking a body empties the hands: the active slot becomes 0, and a slot key cannot choose
        // the rifle while the body is held.
        Assert.Equal(0, me.slotActive);
        Press(KeyCode.Alpha1);
        Assert.Equal(0, me.slotActive);
        Press(KeyCode.F);
        // The second F drops the body, and the third F, straight after, cannot take it again.
        Press(KeyCode.F);
        Assert.Null(pm.enemyHeld);
        Host.Run(50);
        // Fifty frames later the body can be taken again.
        Press(KeyCode.F);
        Assert.Same(body, pm.enemyHeld);
        NoScriptErrors();
    }

    [Fact]
    public void Job14_AtZeroHpTheBodyGoesRagdollDropsItsItemsAndLosesItsAgent()
    {
        Begin();
        GameObject rifle = Take(Items.Gun("Rifle"));
        GameObject grenade = Take(Items.Throwable("Grenade", false));
        // Setting hp to 0 is enough; two frames later the body is a ragdoll.
        me.hp = 0;
        Host.Run(2);
        // Every rigidbody under the pelvis turns dynamic and the animator stops. The NavMeshAgent
        // is removed, not just disabled.
        foreach (Rigidbody r in me.pelvis.GetComponentsInChildren<Rigidbody>()) Assert.False(r.isKinematic, r.name);
        Assert.False(player.GetComponent<Animator>().enabled);
        Assert.Null(player.GetComponent<NavMeshAgent>());
        // Both the gun and the throwable are dropped: the slots are empty, the rifle is unowned
        // and the grenade is unparented.
        Assert.Null(me.gunSlot);
        Assert.Empty(me.thirdSlot);
        Assert.Null(rifle.GetComponent<ItemScript>().itemOwner);
        Assert.Null(grenade.transform.parent);
        NoScriptErrors();
    }

    [Fact]
    public void LowHpScaresAnEnemyAndAHitBendsItsTorso()
    {
        Begin();
        GameObject low = Enemy(-4, 8), fine = Enemy(0, 8), hit = Enemy(4, 8);
        // Hp 10 scares an enemy and hp 11 does not, so the line lies between them. Both values are
        // set before the first frame.
        M(low).hp = 10;
        M(fine).hp = 11;
        Host.Run(2);
        // The drop to 80 is made only after two frames have run. The fine enemy, which started at
        // 11 hp, shows that a low starting hp alone bends no torso.
        M(hit).hp = 80;
        Host.Run(2);
        Assert.True(low.GetComponent<EnemyMoves>().scared);
        Assert.Equal("RunAway", low.GetComponent<EnemyMoves>().mainState);
        Assert.False(fine.GetComponent<EnemyMoves>().scared);
        Assert.Equal(Quaternion.identity, M(fine).torso.transform.localRotation);
        Assert.NotEqual(Quaternion.identity, M(hit).torso.transform.localRotation);
        NoScriptErrors();
    }

    [Fact]
    public void Job15_AShotSpillsBloodOnTheFloorBelowAndTheWallBehind()
    {
        Begin();
        GunItemScript gun = Items.Gun("Rifle");
        gun.bloodSize = 0;
        Take(gun);
        GameObject wall = Spawn(scene.prefabs.wall, new Vector3(0, 0, 10));
        // The wall prefab is turned -90 degrees about x and stands two units behind the enemy, in
        // the line of the shot.
        wall.transform.rotation = Quaternion.Euler(-90, 0, 0);
        Enemy(0, 8);
        AimAt(new Vector3(0, 2.8f, 8));
        Host.Run(40);
        Press(KeyCode.Mouse0);
        Host.Run(5);
        // Floor blood planes are parented to the Ground object.
        Assert.Equal("Ground", GameObject.Find("BloodPlane(Clone)").transform.parent.name);
        // Floor planes scatter within about half a unit of the body, just above the floor.
        foreach (GameObject plane in GameObject.FindGameObjectsWithTag("Untagged"))
        {
            // Untagged objects include more than blood, so the name filter picks out the floor
            // planes.
            if (plane.name != "BloodPlane(Clone)") continue;
            Vector3 p = plane.transform.position;
            Assert.True(new Vector2(p.x, p.z - 8).magnitude < 0.6f && p.y > 0 && p.y < 0.05f, p.ToString());
        }
        GameObject onWall = GameObject.Find("BloodPlaneVertical(Clone)");
        // The vertical plane joins the wall it lands on and has wallCheck set, the same flag the
        // next test sets by hand.
        Assert.Same(wall.transform, onWall.transform.parent);
        Assert.True(onWall.GetComponent<DecalCheck>().wallCheck);
        NoScriptErrors();
    }

    [Fact]
    public void AWallDecalGoesUnlessTheWallIsUnderBothItsEdges()
    {
        Begin();
        GameObject wall = Spawn(scene.prefabs.wall, new Vector3(0, 0, 10));
        wall.transform.rotation = Quaternion.Euler(-90, 0, 0);
        GameObject[] decals = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Two decals sit on the wall's face at x 0 and x 1.2, facing back toward the origin,
            // and both are parented to the wall.
            decals[i] = Decal(scene.prefabs.bloodPlaneVertical, new Vector3(i * 1.2f, 3, 9.8f), Quaternion.LookRotation(Vector3.back), wall.transform);
            decals[i].GetComponent<DecalCheck>().wallCheck = true;
        }
        Host.Run(2);
        // After two frames the decal at x 0 remains and the one at x 1.2 has been destroyed.
        Assert.True(decals[0]);
        Assert.False(decals[1]);
        NoScriptErrors();
    }

    static GameObject Decal(GameObject prefab, Vector3 at, Quaternion rotation, Transform parent)
    {
        GameObject g = Object.Instantiate(prefab, at, rotation);
        // Setting transform.parent after instantiating keeps the given world position and
        // rotation, instead of reading them in the parent's space.
        g.transform.parent = parent;
        return g;
    }
}
