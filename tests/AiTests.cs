/*
 * Builds short scenes in a test arena, runs the game's scripts for a number of frames, and checks
 * the public state they leave behind. Each test calls Arena or DialogueArena first, then places
 * the player and other actors with the Enemy, Npc, Gun and Zone helpers, which assemble them from
 * the sample scene's prefabs and the base class's builders. Time moves only through Host.Run,
 * Host.Frame, Press and Hold, and RunUntil limits each wait by a count of frames. The assertions
 * read fields the scripts expose: material colours, EnemyMoves states, the status text above a
 * person, gun ammo, and dialogue index and text. Every test ends with NoScriptErrors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SampleScene;

public class AiTests : GameTest
{
    // An enemy from the example's prefab, walking the given waypoints (the level's list is filled).
    GameObject Enemy(Vector3 position, params Vector3[] waypoints)
    {
        // The level-wide waypoint always sits at the origin, whatever waypoints are passed, and it
        // is added before the spawn.
        scene.dBase.EnemyWaypoints.Add(Obj("Waypoint", null, Vector3.zero));
        GameObject e = Spawn(scene.prefabs.enemy, position);
        // The given waypoints go onto the spawned enemy's own EnemyMoves list in the order passed.
        // Enemy(position) with none adds nothing to that list.
        foreach (Vector3 w in waypoints) e.GetComponent<EnemyMoves>().waypoints.Add(Obj("Waypoint", null, w));
        return e;
    }

    // A person tagged NPC with the given scripts, turned to face along facing.
    GameObject Npc(Vector3 position, Vector3 facing, bool enemyMoves)
    {
        GameObject prefab = Person("NPC", "NPC", scene.prefabs);
        // The script goes onto the prefab before Spawn so that the clone carries it. true gives an
        // NPC that runs EnemyMoves, which the later tests show can turn hostile, and false gives a
        // DialogueAI talker.
        if (enemyMoves) Add<EnemyMoves>(prefab); else Add<DialogueAI>(prefab);
        GameObject npc = Spawn(prefab, position);
        // The rotation is set after the spawn, so it applies only to this clone.
        npc.transform.rotation = Quaternion.LookRotation(facing);
        return npc;
    }

    // A rifle in the owner's gun slot.
    GunItemScript Gun(GameObject owner, int ammo)
    {
        GameObject g = Obj("Gun", null, owner.transform.position);
        GameObject model = Obj("Model", g.transform, Vector3.zero);
        Mesh(model);
        Box(g, new Vector3(0.2f, 0.2f, 1), Vector3.zero); Body(g, true);
        Add<AudioSource>(g);
        ItemScript item = Add<ItemScript>(g);
        item.itemType = "mGun"; item.slotType = "gun"; item.itemOwner = owner;
        Add<PartsLook>(g).Plane = model;
        GunItemScript gun = Add<GunItemScript>(g);
        gun.canShoot = gun.needReload = gun.canUseAmmunition = true;
        // ammo may be below magazineSize. The reload test passes 0 so that the owner has to reload
        // before it can shoot.
        gun.magazineSize = 10; gun.ammoInMag = ammo; gun.range = 50; gun.damage = 20; gun.headDamage = 40;
        // The hit smoke and the sparks both reuse the blood effect prefab.
        gun.timeBetweenShots = 0.2f; gun.reloadTime = 0.5f; gun.hitSmoke = gun.sparksEffect = scene.prefabs.bloodEffect;
        // Gun only takes effect through this slot. The owner must already have a Movement
        // component, or this line throws.
        owner.GetComponent<Movement>().gunSlot = g;
        return gun;
    }

    GameObject Zone(Vector3 position, Color color)
    {
        GameObject z = Obj("Zone", null, position);
        // The night-zone test treats 4 as the radius. A point at x=3 lies in both zones centred at
        // x=0 and x=6, and a point at x=8 lies only in the one at x=6.
        Sphere(z, 4, true); Body(z, true);
        Add<NightZoning>(z).newColor = color;
        return z;
    }

    /// <summary>
    /// Reading .material gives the renderer its own copy the first time. After that, changes made
    /// only to the shared material no longer show through this read.
    /// </summary>
    static Color Colour(GameObject g) { return g.GetComponentInChildren<MeshRenderer>().material.GetColor("_BaseColor"); }
    static Color TorsoColour(GameObject person) { return Colour(person.GetComponent<Movement>().torso); }
    static string Status(GameObject person) { return person.GetComponent<Movement>().upCanvas.text; }

    // Runs frames until the condition holds, at most max frames; returns whether it held.
    static bool RunUntil(System.Func<bool> condition, int max)
    {
        // The condition is checked before each frame. If it already holds, no frame runs, and at
        // most max frames run in total.
        for (int i = 0; i < max && !condition(); i++) Host.Frame();
        // The check runs once more, so a condition that becomes true on the last allowed frame
        // still counts as a success.
        return condition();
    }

    [Fact]
    public void Job17_NightZoneColoursAPersonAndAnItemInsideUntilItGoes()
    {
        Arena();
        GameObject player = SpawnPlayer(Vector3.zero);
        GameObject can = Obj("Can", null, new Vector3(1.5f, 0.5f, 0));
        Mesh(Obj("Model", can.transform, Vector3.zero));
        Box(can, new Vector3(0.4f, 0.4f, 0.4f), Vector3.zero); Body(can, false);
        Add<PartsLook>(can).Plane = can.transform.GetChild(0).gameObject;
        Add<ItemScript>(can);
        // Three frames let the level colour reach both the player's torso and the can before the
        // zone exists.
        Host.Run(3);
        Color level = scene.dBase.mainLevelColor;
        Assert.Equal(level, TorsoColour(player));
        Assert.Equal(level, Colour(can));

        // The fast zone is centred on the player, and the can at x=1.5 lies inside it too.
        GameObject zone = Object.Instantiate(scene.dBase.fastNightZonePrefab, Vector3.zero, Quaternion.identity);
        Color night = zone.GetComponent<NightZoning>().newColor;
        Host.Run(2);
        Assert.Same(zone, player.GetComponent<Movement>().colorizingObject);
        Assert.Equal(night, TorsoColour(player));
        Assert.Equal(night, Colour(can));

        // The can is carried out; the fast zone shrinks away from the player standing in it.
        can.transform.position = new Vector3(20, 0.5f, 3);
        Host.Run(12);
        // Assert.False on a destroyed object relies on the engine Object's bool conversion, which
        // is false once the zone is gone.
        Assert.False(zone);
        Assert.Null(player.GetComponent<Movement>().colorizingObject);
        Assert.Equal(level, TorsoColour(player));
        Assert.Equal(level, Colour(can));
        NoScriptErrors();
    }

    [Fact]
    public void NightZone_LeavingAZoneClearsOnlyTheColourThatZoneGave()
    {
        Arena();
        // The player is placed far from both zones so that only the NPC's colour is under test.
        SpawnPlayer(new Vector3(60, 0, 60));
        Zone(Vector3.zero, Color.blue);
        GameObject red = Zone(new Vector3(6, 0, 0), Color.red);
        GameObject npc = Npc(Vector3.zero, Vector3.forward, false);
        Host.Run(3);
        Assert.Equal(Color.blue, TorsoColour(npc));
        npc.transform.position = new Vector3(3, 0, 0);   // in both: the newly entered one colours
        Host.Run(3);
        Assert.Equal(Color.red, TorsoColour(npc));
        npc.transform.position = new Vector3(8, 0, 0);   // leaves the blue one only
        Host.Run(3);
        // Leaving blue must not reset the colour, because red is still the object doing the
        // colouring.
        Assert.Same(red, npc.GetComponent<Movement>().colorizingObject);
        Assert.Equal(Color.red, TorsoColour(npc));
        npc.transform.position = new Vector3(20, 0, 0);
        Host.Run(3);
        Assert.Null(npc.GetComponent<Movement>().colorizingObject);
        Assert.Equal(scene.dBase.mainLevelColor, TorsoColour(npc));
        NoScriptErrors();
    }

    [Fact]
    public void Job18_EnemyPatrolsThenRecognisesEngagesAndShootsThePlayer()
    {
        Arena();
        GameObject player = SpawnPlayer(new Vector3(0, 0, 40));
        GameObject enemy = Enemy(Vector3.zero, new Vector3(0, 0, 6), new Vector3(0, 0, -6));
        EnemyMoves ai = enemy.GetComponent<EnemyMoves>();
        // A short stop at each waypoint keeps the patrol inside the frame limits below.
        ai.waypointTimeSpend = 0.5f;
        // The enemy starts with a full magazine, so the later drop in ammo shows that it fired.
        GunItemScript gun = Gun(enemy, 10);

        // The thresholds 5 and -4 lie short of the waypoints at z=6 and z=-6, so an enemy that
        // stops near a waypoint still passes.
        Assert.True(RunUntil(() => enemy.transform.position.z > 5, 100), "reaches the first waypoint");
        Assert.True(RunUntil(() => enemy.transform.position.z < -4, 200), "goes on to the second");
        Assert.Equal("EasyPatrol", ai.mainState);
        Assert.Equal("", Status(enemy));

        // The player is put 8 units straight ahead of the enemy, wherever the patrol left it
        // facing.
        player.transform.position = enemy.transform.position + enemy.transform.forward * 8;
        Host.Run(2);
        Assert.Equal("RecognizeTarget", ai.mainState);
        // "?" marks the recognising phase. The enemy is not yet alarmed until the switch to
        // EngageTarget, which shows "!".
        Assert.Equal("?", Status(enemy));
        Assert.False(ai.alarmed);
        Assert.True(RunUntil(() => ai.mainState == "EngageTarget", 60), "alarmed after timeToRecognize");
        Assert.Equal("!", Status(enemy));
        // This assumes the player starts at 100 hp, so any hit passes.
        Assert.True(RunUntil(() => player.GetComponent<Movement>().hp < 100, 100), "shoots the player");
        Assert.True(gun.ammoInMag < 10);
        NoScriptErrors();
    }

    [Fact]
    public void Enemy_ReloadsAnEmptyGunFromItsStashOrElseClosesInWithFists()
    {
        Arena();
        GameObject player = SpawnPlayer(new Vector3(0, 0, 10));
        GameObject reloader = Enemy(new Vector3(-3, 0, 0));
        // The reloader keeps its default stash and the boxer's stash is emptied. The same empty
        // gun therefore leads to a reload for one and fists for the other.
        GunItemScript full = Gun(reloader, 0);
        GameObject boxer = Enemy(new Vector3(3, 0, 0));
        Gun(boxer, 0);
        boxer.GetComponent<Movement>().ammoInStash = new[] { 0, 0, 0, 0 };
        Assert.True(RunUntil(() => reloader.GetComponent<Movement>().reloading > 0, 80));
        Assert.True(RunUntil(() => full.ammoInMag == 10, 40), "the magazine is filled from the stash");
        // Ten rounds moved into the magazine, and slot 0 of the stash is expected to hold 20
        // afterwards.
        Assert.Equal(20, reloader.GetComponent<Movement>().ammoInStash[0]);

        Movement fists = boxer.GetComponent<Movement>();
        Assert.True(RunUntil(() => fists.weaponAttacking > 0, 300), "swings once near");
        // With no ammo anywhere, the boxer is expected on slot 0 and running, within 3 units, with
        // a hit sphere under its right hand.
        Assert.Equal(0, fists.slotActive);
        Assert.Equal(1, fists.running);
        Assert.True(Vector3.Distance(boxer.transform.position, player.transform.position) < 3);
        Assert.NotNull(fists.handR.GetComponentInChildren<HitSphereScript>());
        NoScriptErrors();
    }

    [Fact]
    public void Enemy_LosingItsTargetChecksTheLastPositionSearchesThenPatrols()
    {
        Arena();
        GameObject player = SpawnPlayer(new Vector3(0, 0, 12));
        GameObject enemy = Enemy(Vector3.zero, new Vector3(10, 0, 0));
        EnemyMoves ai = enemy.GetComponent<EnemyMoves>();
        Assert.True(RunUntil(() => ai.mainState == "EngageTarget", 80));
        Vector3 seen = player.transform.position;
        // The player jumps 40 units behind the enemy, out of sight, so the enemy keeps only the
        // last place it saw them.
        player.transform.position = new Vector3(0, 0, -40);
        Host.Run(2);
        Assert.Equal("CheckTargetLastPosition", ai.mainState);
        Assert.Equal("?", Status(enemy));
        // The navigation target must be exactly the last seen spot, not the player's new position.
        Assert.Equal(seen, enemy.GetComponent<Movement>().agent.destination);
        Assert.True(RunUntil(() => Vector3.Distance(enemy.transform.position, seen) < 1, 100), "runs to the spot");
        Host.Run(400);   // searching round the spot for 10 to 15 s
        Assert.Equal("CheckTargetLastPosition", ai.mainState);
        // The search ends in ActivePatrol rather than the starting EasyPatrol, and it marks the
        // last position as checked.
        Assert.True(RunUntil(() => ai.mainState == "ActivePatrol", 400));
        Assert.True(ai.latestTargetPositionChecked);
        Assert.Equal("", Status(enemy));
        NoScriptErrors();
    }

    [Fact]
    public void Enemy_ScaredByItsWoundsRunsAwayAndGivesUpItsTarget()
    {
        Arena();
        GameObject player = SpawnPlayer(new Vector3(0, 0, 8));
        GameObject enemy = Enemy(Vector3.zero, new Vector3(10, 0, 0));
        EnemyMoves ai = enemy.GetComponent<EnemyMoves>();
        Assert.True(RunUntil(() => ai.mainState == "EngageTarget", 80));
        // Setting hp equal to scaredHP, not below it, is expected to be enough to scare the enemy.
        enemy.GetComponent<Movement>().hp = ai.scaredHP;
        Host.Run(2);
        Assert.True(ai.scared);
        Assert.Equal("RunAway", ai.mainState);
        // Running away clears its waypoints and its focus, and it shows no status text.
        Assert.Empty(ai.waypoints);
        Assert.Null(enemy.GetComponent<Movement>().focusObject);
        Assert.Equal("", Status(enemy));
        Vector3 from = enemy.transform.position;
        Host.Run(50);
        // After 50 frames it must have moved more than 3 units and still be in RunAway.
        Assert.True(Vector3.Distance(enemy.transform.position, from) > 3);
        Assert.Equal("RunAway", ai.mainState);
        NoScriptErrors();
    }

    [Fact]
    public void Npc_OnlyWondersAtThePlayerButTurnsEnemyWhenPunchedWithHitToEnemy()
    {
        Arena();
        Vector3 way = new Vector3(-1, 0, -1).normalized;   // where W walks
        // The player stands 3.5 units along -way and faces way, toward the NPC at the origin. The
        // NPC faces -way, back toward the player.
        GameObject player = SpawnPlayer(-way * 3.5f);
        player.transform.rotation = Quaternion.LookRotation(way);
        GameObject npc = Npc(Vector3.zero, -way, true);
        EnemyMoves ai = npc.GetComponent<EnemyMoves>();
        ai.hitToEnemy = true;
        Host.Run(150);
        // After 150 frames in plain view, an NPC with hitToEnemy stays unalarmed at the
        // recognising stage.
        Assert.Equal("RecognizeTarget", ai.mainState);
        Assert.Equal("?", Status(npc));
        Assert.False(ai.alarmed);

        // W is added straight to Host.Keys so that it is already held when the mouse press lands,
        // and Hold then keeps walking for 20 frames.
        Host.Keys.Add(KeyCode.W);
        Press(KeyCode.Mouse0);
        Hold(20, KeyCode.W);
        Assert.True(npc.GetComponent<Movement>().hp < 100, "the fist lands");
        Assert.Equal("Enemy", npc.tag);
        // Turning hostile changes both the tag and the torso's layer to Enemy.
        Assert.Equal(LayerMask.NameToLayer("Enemy"), npc.GetComponent<Movement>().torso.layer);
        Assert.True(ai.alarmed);
        NoScriptErrors();
    }

    [Fact]
    public void Job19_ANoiseSendsAnEnemyToInvestigateTheSpot()
    {
        Arena();
        SpawnPlayer(new Vector3(0, 0, -40));
        GameObject enemy = Enemy(Vector3.zero);
        EnemyMoves ai = enemy.GetComponent<EnemyMoves>();
        Host.Run(5);
        Assert.False(ai.alarmed);
        Vector3 spot = new Vector3(5, 0, 5);
        // The noise sphere is scaled to 20 so that it reaches the enemy at the origin from
        // (5,0,5).
        Object.Instantiate(scene.dBase.soundSpherePrefab, spot, Quaternion.identity).transform.localScale = new Vector3(20, 20, 20);
        Host.Run(2);
        Assert.True(ai.alarmed);
        // The noise's centre becomes the target position exactly, with no player in sight.
        Assert.Equal(spot, ai.latestTargetPosition);
        Assert.Equal("CheckTargetLastPosition", ai.mainState);
        Assert.Equal("?", Status(enemy));
        Assert.True(RunUntil(() => Vector3.Distance(enemy.transform.position, spot) < 1, 60), "goes to the spot");
        NoScriptErrors();
    }

    [Fact]
    public void Noise_PassesOverTheDeadAndTurnsOnlyAnAlarmedToEnemyNpcHostile()
    {
        Arena();
        SpawnPlayer(new Vector3(0, 0, -40));
        GameObject dead = Enemy(new Vector3(-4, 0, 0));
        GameObject turncoat = Npc(new Vector3(0, 0, 0), Vector3.forward, true);
        turncoat.GetComponent<EnemyMoves>().alarmedToEnemy = true;
        GameObject bystander = Npc(new Vector3(4, 0, 0), Vector3.forward, true);
        Host.Run(3);
        // A negative hp makes this enemy dead before the noise, and the three frames after let
        // that settle.
        dead.GetComponent<Movement>().hp = -30;
        Host.Run(3);
        // The noise at (0,0,3) is scaled to reach all three people, at x=-4, 0 and 4.
        Object.Instantiate(scene.dBase.soundSpherePrefab, new Vector3(0, 0, 3), Quaternion.identity).transform.localScale = new Vector3(20, 20, 20);
        Host.Run(3);
        Assert.False(dead.GetComponent<EnemyMoves>().alarmed);
        Assert.True(turncoat.GetComponent<EnemyMoves>().alarmed);
        Assert.Equal("Enemy", turncoat.tag);
        Assert.True(bystander.GetComponent<EnemyMoves>().alarmed);
        // The bystander is alarmed too, but only an NPC with alarmedToEnemy has its tag changed to
        // Enemy.
        Assert.Equal("NPC", bystander.tag);
        NoScriptErrors();
    }

    // The arena with Level1Ctrl on Ctrl, as the example's full scene has it.
    void DialogueArena(bool intro)
    {
        Arena();
        // Level1Ctrl goes onto the scene's Ctrl object, and its names list supplies the speaker
        // names the dialogue tests expect.
        Level1Ctrl level = scene.ctrl.AddComponent<Level1Ctrl>();
        level.namesInLevel = new[] { "KNB NEWS", "UNCLE" };
        scene.dBase.playIntroAtStart = intro;
    }

    DialogueScript Bar() { return scene.dialogueBar.GetComponent<DialogueScript>(); }

    [Fact]
    public void Job20_NearAnNpcEStartsItsDialogueAndChoicesLeadToTheEnd()
    {
        DialogueArena(false);
        GameObject player = SpawnPlayer(Vector3.zero);
        // The NPC stands 2 units ahead of the player and faces back toward them, close enough to
        // be highlighted.
        GameObject npc = Npc(new Vector3(0, 0, 2), Vector3.back, false);
        npc.GetComponent<DialogueAI>().dialogueIndex = 6;
        DialogueScript d = Bar();
        Host.Run(3);
        Assert.Same(npc, player.GetComponent<PlayerMoves>().npcHighlited);
        // The dialogue bar's Image shows whether a dialogue is open. It stays hidden until E is
        // pressed.
        Assert.False(scene.dialogueBar.GetComponent<Image>().enabled);

        Press(KeyCode.E);
        Assert.Equal(6, d.dialogueIndex);
        Assert.True(scene.dialogueBar.GetComponent<Image>().enabled);
        Assert.Equal("UNCLE", d.nameTextObject.text);
        Host.Run(11);   // after 0.2 s the first word, then one word each 0.1 s
        Assert.Equal("WITAJ", d.dialogueTextObject.text);
        Host.Run(5);
        Assert.Equal("WITAJ W", d.dialogueTextObject.text);
        Host.Run(15);
        Assert.Equal(d.dialogues[6], d.dialogueTextObject.text);
        Assert.True(d.ChoiceBar.activeSelf);
        Assert.Equal(d.choice2[6], d.ChoiceText2.text);

        Press(KeyCode.Alpha1);
        Assert.Equal(7, d.dialogueIndex);
        Host.Run(40);
        Press(KeyCode.Alpha2);
        Assert.Equal(9, d.dialogueIndex);
        Host.Run(40);
        Assert.False(d.ChoiceBar.activeSelf);   // a plain line: E goes on
        Press(KeyCode.E);
        // Ending the talk resets the bar to index 0, hides it and clears the text.
        Assert.Equal(0, d.dialogueIndex);
        Assert.False(scene.dialogueBar.GetComponent<Image>().enabled);
        Assert.Equal("", d.dialogueTextObject.text);
        Assert.Equal(0, npc.GetComponent<DialogueAI>().dialogueIndex);   // told once
        Host.Run(2);
        // Two more frames are expected to clear the highlight once the talk is over.
        Assert.Null(player.GetComponent<PlayerMoves>().npcHighlited);
        NoScriptErrors();
    }

    [Fact]
    public void Dialogue_KeysWaitForTheWholeLineAndTheSpeakersDeathEndsIt()
    {
        DialogueArena(false);
        GameObject player = SpawnPlayer(Vector3.zero);
        GameObject npc = Npc(new Vector3(0, 0, 2), Vector3.back, false);
        npc.GetComponent<DialogueAI>().dialogueIndex = 6;
        npc.GetComponent<DialogueAI>().repeatDialogue = true;
        DialogueScript d = Bar();
        Host.Run(3);
        Press(KeyCode.E);
        Host.Run(12);
        // The choice key is ignored while the line is still being written, so the index stays at
        // 6.
        Press(KeyCode.Alpha2);   // the line is still being written
        Assert.Equal(6, d.dialogueIndex);
        Assert.Equal(6, npc.GetComponent<DialogueAI>().dialogueIndex);   // repeated
        // The speaker's death at hp 0 closes the open dialogue within two frames.
        npc.GetComponent<Movement>().hp = 0;
        Host.Run(2);
        Assert.Equal(0, d.dialogueIndex);
        Assert.False(scene.dialogueBar.GetComponent<Image>().enabled);
        Assert.Null(player.GetComponent<PlayerMoves>().npcHighlited);
        NoScriptErrors();
    }

    [Fact]
    public void Dialogue_Level1CtrlPlaysTheIntroAfterFourSeconds()
    {
        DialogueArena(true);
        SpawnPlayer(Vector3.zero);
        DialogueScript d = Bar();
        Host.Run(195);
        Assert.True(scene.dBase.introOn);
        Assert.Equal(0, d.dialogueIndex);
        Host.Run(10);
        Assert.False(scene.dBase.introOn);
        Assert.Equal(1, d.dialogueIndex);
        Assert.Equal("KNB NEWS", d.nameTextObject.text);
        Assert.True(scene.dialogueBar.GetComponent<Image>().enabled);
        // The intro's lines have no choices: no choice bar, and E goes on to the next line.
        Host.Run(40);
        Assert.False(d.ChoiceBar.activeSelf);
        Press(KeyCode.E);
        Assert.Equal(2, d.dialogueIndex);
        NoScriptErrors();
    }
}
