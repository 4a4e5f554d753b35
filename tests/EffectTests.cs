/*
 * Builds small scenes around single environment and effect components, runs frames, and checks the
 * state those components leave. The components cover breakables, hazards, bullet catchers, a fish
 * tank, texture animation, fading effects, flashes, sounds, billboards, wall hiding, doors,
 * covers, ragdolls, level assignment and a hoop net. Scenes come from Host prefabs and the Obj,
 * Box, Body and Mesh helpers. The static builders set a component's fields before the first frame
 * runs. Tests whose scripts look the player up call Stage or Arena and SpawnPlayer first.
 */
using UnityEngine;
using Xunit;
using static SampleScene;

public class EffectTests : GameTest
{
    // The arena with the player out of the way (scripts look the player up).
    void Stage() { Arena(); SpawnPlayer(new Vector3(50, 0, 0)); }

    static Material Mat(GameObject g) { return g.GetComponent<Renderer>().material; }

    /// <summary>
    /// Tagging the prefab lets a test count its spawned copies with FindGameObjectsWithTag or find
    /// one with FindWithTag.
    /// </summary>
    static GameObject Debris(string name) { GameObject d = Host.Prefab(name); d.tag = "Debris"; return d; }

    /// <summary>
    /// A cube collider of the given edge on a kinematic body. The optional tag lets callers make it
    /// Destroyable or a Wall.
    /// </summary>
    static GameObject Solid(string name, Vector3 position, float size, string tag = "Untagged")
    {
        GameObject g = Obj(name, null, position, tag);
        Box(g, Vector3.one * size, Vector3.zero);
        Body(g, true);
        return g;
    }

    // A toilet of two kinematic pieces (1 apart in y) that breaks into them and three "Debris".
    static GameObject Toilet()
    {
        GameObject t = Host.Prefab("Toilet");
        t.tag = "Destroyable";
        for (int i = 0; i < 2; i++) { GameObject p = Obj("Piece" + i, t.transform, new Vector3(0, i, 0)); Box(p, Vector3.one, Vector3.zero); Body(p, true); }
        BreakToPieces b = Add<BreakToPieces>(t);
        b.debrisObject = Debris("Debris");
        // Worked example: spawned at y 5 with an offset of 1 up and a random offset up to 0.5, the
        // debris lies between y 6 and 6.5, as Job24 checks.
        b.debrisNumber = 3; b.debrisOffset = Vector3.up; b.debrisRandomOffset = 0.5f;
        return t;
    }

    static CollisionDamage Hazard(Vector3 position, float damage)
    {
        // A 0.4 cube whose base color starts white, so the fading test can read its alpha falling
        // from 1.
        GameObject h = Solid("Hazard", position, 0.4f);
        Mesh(h).sharedMaterial.SetColor("_BaseColor", Color.white);
        CollisionDamage d = Add<CollisionDamage>(h);
        d.damageFull = damage;
        return d;
    }

    [Fact]
    public void Job24_ABrokenObjectFreesItsPiecesAndSpawnsDebris()
    {
        GameObject prefab = Toilet();
        // Set on the prefab, so the pieces' colliders are already off two frames after spawning,
        // before any break.
        prefab.GetComponent<BreakToPieces>().disableCollidersInChildren = true;
        GameObject toilet = Spawn(prefab, new Vector3(0, 5, 0));
        // objectToDestroy can be a separate object. Here it is a lid, destroyed together with the
        // toilet.
        GameObject lid = toilet.GetComponent<BreakToPieces>().objectToDestroy = Obj("Lid", null, Vector3.zero);
        Rigidbody piece = toilet.transform.GetChild(1).GetComponent<Rigidbody>();
        Host.Run(2);
        Assert.False(piece.GetComponent<Collider>().enabled);
        // hp 0 breaks the toilet on the next frame: it is gone, and each piece is dynamic,
        // unparented and collidable again.
        toilet.GetComponent<BreakToPieces>().hp = 0;
        Host.Run(1);
        Assert.False(toilet || lid);
        Assert.True(piece && !piece.isKinematic && piece.transform.parent == null && piece.GetComponent<Collider>().enabled);
        GameObject[] debris = GameObject.FindGameObjectsWithTag("Debris");
        Assert.Equal(3, debris.Length);
        Assert.InRange(debris[2].transform.position.y, 6f, 6.5f);
        NoScriptErrors();
    }

    [Fact]
    public void BillboardDebrisCarriesTheTextureAndMassOfItsKind()
    {
        GameObject prefab = Host.Prefab("Crate");
        BreakToBillboards b = Add<BreakToBillboards>(prefab);
        b.debrisPrefab = Debris("Debris");
        Body(b.debrisPrefab, false);
        Mesh(Obj("Sprite", b.debrisPrefab.transform, Vector3.zero));
        b.debrisTex = new[] { Blank(), Blank() };
        // debrisNum gives two pieces of the first kind and one of the second, three in all, each
        // with its kind's texture and mass.
        b.debrisNum = new[] { 2, 1 };
        b.debrisMass = new[] { 0.5f, 4f };
        GameObject crate = Spawn(prefab, Vector3.zero);
        Host.Run(1);
        crate.GetComponent<BreakToBillboards>().hp = 0;
        Host.Run(1);
        Assert.False(crate);
        GameObject[] debris = GameObject.FindGameObjectsWithTag("Debris");
        Assert.Equal(3, debris.Length);
        for (int i = 0; i < 3; i++)
        {
            // i / 2 maps debris 0 and 1 to kind 0 and debris 2 to kind 1. That relies on
            // FindGameObjectsWithTag returning them in spawn order.
            Assert.Same(b.debrisTex[i / 2], Mat(debris[i].transform.GetChild(0).gameObject).GetTexture("_BaseMap"));
            Assert.Equal(b.debrisMass[i / 2], debris[i].GetComponent<Rigidbody>().mass);
        }
        NoScriptErrors();
    }

    [Fact]
    public void ABreakableSwapsToItsBrokenPrefabWhenAPersonTouchesItOrItMoves()
    {
        Arena();
        SpawnPlayer(new Vector3(10, 0, 0));
        GameObject prefab = Host.Prefab("Vase");
        Box(prefab, Vector3.one, Vector3.zero);
        Body(prefab, true);
        Add<BreakScript>(prefab).BrokenPrefab = Debris("BrokenVase");
        Transform shelf = Obj("Shelf", null, Vector3.zero).transform;
        // The touched vase sits beside the player at x 10. The other two are far away, and the
        // bumped vase's side meets the solid box at z 1.7.
        GameObject touched = Object.Instantiate(prefab, new Vector3(10, 2.8f, 0.7f), Quaternion.identity, shelf);
        GameObject pushed = Object.Instantiate(prefab, new Vector3(-10, 3, 0), Quaternion.identity, shelf);
        GameObject bumped = Object.Instantiate(prefab, new Vector3(-10, 3, 1.2f), Quaternion.identity, shelf);
        Solid("Box", new Vector3(-10, 3, 2.2f), 1);
        Host.Run(2);
        // Only the vase the player touches breaks; a box touching a vase does not break it.
        Assert.False(touched);
        Assert.True(pushed && bumped);
        // A small velocity on the resting vase breaks it, and the broken prefab takes the vase's
        // parent, the shelf.
        pushed.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0.2f);
        Host.Run(1);
        Assert.False(pushed);
        Assert.Equal(shelf, GameObject.FindWithTag("Debris").transform.parent);
        NoScriptErrors();
    }

    [Fact]
    public void Job25_ASpinningHazardHurtsAPersonItHits()
    {
        Arena();
        Movement player = SpawnPlayer(Vector3.zero).GetComponent<Movement>();
        CollisionDamage fan = Hazard(new Vector3(0, 10, 5), 30);
        HingeJoint hinge = fan.gameObject.AddComponent<HingeJoint>();
        hinge.motor = new JointMotor { targetVelocity = 30 };
        Host.Run(2);
        Vector3 head = player.head.transform.position + new Vector3(0, 0, 0.4f);
        fan.transform.position = head;
        Host.Run(1);
        // With the hinge motor at target velocity 30, the hit takes the full 30 from 100 hp. After
        // the motor is lowered to 25, the same hit takes nothing.
        Assert.Equal(70f, player.hp);
        fan.transform.position = new Vector3(0, 10, 5);
        hinge.motor = new JointMotor { targetVelocity = 25 };
        Host.Run(1);
        fan.transform.position = head;
        Host.Run(1);
        Assert.Equal(70f, player.hp);
        NoScriptErrors();
    }

    [Fact]
    public void HazardsBreakDestroyablesFeedCatchersOpenTheToiletLinkAndFade()
    {
        Stage();
        Movement player = scene.dBase.player.GetComponent<Movement>();
        CollisionDamage fading = Hazard(new Vector3(0, 10, 5), 100);
        // loseDamage makes this hazard weaken and fade over time, while the second hazard keeps
        // its full damage.
        fading.loseDamage = true;
        Level1Ctrl level = scene.ctrl.AddComponent<Level1Ctrl>();
        level.ToiletObject = Spawn(Toilet(), new Vector3(0, 3, 0));
        level.ToiletLink = Obj("ToiletLink", null, Vector3.zero);
        // The link starts inactive, and the toilet breaking switches it on.
        level.ToiletLink.SetActive(false);
        GameObject crate = Solid("Crate", new Vector3(1.3f, 3, 0), 1, "Destroyable");
        Add<BreakToPieces>(crate);
        BreakToBillboards barrel = Add<BreakToBillboards>(Solid("Barrel", new Vector3(0.6f, 3, -0.7f), 1, "Destroyable"));
        barrel.hp = 6;
        BulletCatcher wall = Add<BulletCatcher>(Obj("Wall", null, new Vector3(0.6f, 3, 0.7f), "Wall"));
        Box(wall.gameObject, Vector3.one, Vector3.zero);
        CollisionDamage hazard = Hazard(new Vector3(0, 10, 0), 100);
        Host.Run(20);
        Assert.False(level.ToiletLink.activeSelf);
        // After 20 frames the fading hazard's alpha is down to 0.9.
        Assert.Equal(0.9f, Mat(fading.gameObject).GetColor("_BaseColor").a, 3);
        // At (0.6, 3, 0) the second hazard touches the toilet, the crate, the barrel and the wall
        // together.
        hazard.transform.position = new Vector3(0.6f, 3, 0);
        fading.transform.position = player.head.transform.position + new Vector3(0, 0, 0.4f);
        Host.Run(1);
        // Hp goes from 100 to 20, so after those 20 frames the fading hazard deals 80 of its full
        // 100.
        Assert.Equal(20f, player.hp);
        Assert.True(level.ToiletLink.activeSelf);
        Assert.False(level.ToiletObject);
        Assert.False(crate);
        // The barrel loses 3 of its 6 hp and survives, while the crate with its default hp breaks.
        // The wall records one hit.
        Assert.Equal(3f, barrel.hp);
        Assert.Single(wall.bulletPos);
        // Faded past damageFull frames, a hit takes nothing, and gives no hp either.
        fading.transform.position = new Vector3(0, 10, 5);
        Host.Run(100);
        fading.transform.position = player.head.transform.position + new Vector3(0, 0, 0.4f);
        Host.Run(1);
        Assert.Equal(20f, player.hp);
        NoScriptErrors();
    }

    // A fish tank: water surface, glass, dead fish (hidden) and fish, 2 units of water in local z.
    static GameObject FishTank()
    {
        // Children are added in the order Water, Glass, DeadFish, Fish, and tests reach them by
        // index 0 to 3, so that order must be kept.
        GameObject t = Host.Prefab("FishTank");
        FishTankScript f = Add<FishTankScript>(t);
        Add<BulletCatcher>(t);
        f.sizeZ = 2; f.stillWaterTex = Blank(); f.waveWaterTex = Blank();
        f.waterSpill = Host.Prefab("WaterSpill");
        f.glassAudioS = Add<AudioSource>(t); f.waterSpillAudioS = Add<AudioSource>(t);
        f.glassAudioS.clip = f.waterSpillAudioS.clip = new AudioClip();
        foreach (string part in new[] { "Water", "Glass" }) { GameObject p = Obj(part, t.transform, Vector3.zero); Mesh(p); Add<AnimateTexture>(p); }
        Obj("DeadFish", t.transform, Vector3.zero).SetActive(false);
        Obj("Fish", t.transform, Vector3.zero);
        return t;
    }

    [Fact]
    public void Job26_AShotFishTankDrainsToTheHoleAndTheFishDie()
    {
        GameObject tank = Spawn(FishTank(), new Vector3(3, 0, 0));
        FishTankScript script = tank.GetComponent<FishTankScript>();
        GameObject fish = tank.transform.GetChild(3).gameObject;
        Host.Run(1);
        tank.GetComponent<BulletCatcher>().addBullet(new Vector3(3, 0, 0.5f), Vector3.back);
        // A hit starts both sounds and spawns a water spill parented to the tank.
        Assert.True(script.waterSpillAudioS.isPlaying && script.glassAudioS.isPlaying);
        Assert.Equal(tank.transform, tank.transform.Find("WaterSpill(Clone)").parent);
        // A hole near the top (local z 0 is the full surface) lets out only the water above it.
        Host.Run(200);
        // Worked example: the first hole is 0.5 down a tank 2 deep, so a quarter drains and the
        // level stops at 75. The second hole, 1.5 down, leaves 25.
        Assert.Equal(75f, script.waterLevel);
        tank.GetComponent<BulletCatcher>().addBullet(new Vector3(3, 0, 1.5f), Vector3.back);
        Host.Run(100);
        Assert.True(fish && script.waterLevel > 37);
        Host.Run(100);
        Assert.Equal(25f, script.waterLevel);
        // Once the level reaches 25 the fish are removed, and the dead fish is shown.
        Assert.False(fish);
        Assert.True(tank.transform.GetChild(2).gameObject.activeSelf);
        // The water surface sits at the lower hole's depth, 1.5. The glass texture offset is 0.8,
        // and the recorded holes are cleared.
        Assert.Equal(1.5f, tank.transform.GetChild(0).localPosition.z, 3);
        Assert.Equal(0.8f, Mat(tank.transform.GetChild(1).gameObject).GetTextureOffset("_BaseMap").x, 3);
        Assert.Empty(tank.GetComponent<BulletCatcher>().bulletPos);
        // A new hole at 0.5, above the remaining water, drains nothing more.
        tank.GetComponent<BulletCatcher>().addBullet(new Vector3(3, 0, 0.5f), Vector3.back);
        Host.Run(5);
        Assert.Equal(25f, script.waterLevel);
        NoScriptErrors();
    }

    [Fact]
    public void BulletCatchersRecordShotsOrBreak()
    {
        BulletCatcher wall = Add<BulletCatcher>(Obj("Wall", null, Vector3.zero));
        BulletCatcher bottle = Add<BulletCatcher>(Obj("Bottle", null, Vector3.zero));
        bottle.destroyable = true; bottle.destroyableEffect = Debris("Shards");
        GameObject window = Obj("Window", null, Vector3.zero);
        Mesh(window); Box(window, Vector3.one, Vector3.zero);
        BulletCatcher glass = Add<BulletCatcher>(window);
        // There are three kinds: a plain catcher, a destroyable one with an effect, and a
        // destroyable one that loses only its collider and takes a new material.
        glass.destroyable = glass.destroyOnlyCollider = true;
        glass.destroyNewMaterial = new Material();
        Host.Run(1);
        foreach (BulletCatcher c in new[] { wall, wall, bottle, glass }) c.addBullet(Vector3.one, Vector3.up);
        Host.Run(1);
        // The wall keeps both hits in order, duplicates included.
        Assert.Equal(new[] { Vector3.one, Vector3.one }, wall.bulletPos);
        Assert.False(bottle.gameObject);
        Assert.NotNull(GameObject.FindWithTag("Debris"));
        // The window survives without its collider and with the new material. After one more hit
        // it holds a single position.
        Assert.True(window && window.GetComponent<Collider>() == null);
        Assert.Same(glass.destroyNewMaterial, window.GetComponent<MeshRenderer>().sharedMaterial);
        glass.addBullet(Vector3.up, Vector3.up);
        Assert.Single(glass.bulletPos);
        NoScriptErrors();
    }

    static AnimateTexture Animated()
    {
        GameObject g = Obj("Animated", null, Vector3.zero);
        Mesh(g);
        AnimateTexture a = Add<AnimateTexture>(g);
        // With four frames, each frame moves the offset by a quarter.
        a.framesCount = 4; a.speed = 0.5f;
        return a;
    }

    static float Offset(Component c) { return Mat(c.gameObject).GetTextureOffset("_BaseMap").x; }

    [Fact]
    public void Job27_TheTextureOffsetStepsThroughTheFramesAndLoops()
    {
        AnimateTexture a = Animated(), once = Animated();
        // A one-shot at a whole-number speed shows every frame, the last included, then goes.
        once.loop = false; once.speed = 1;
        float[] seen = new float[10], seenOnce = new float[4];
        for (int i = 0; i < 10; i++) { Host.Run(1); seen[i] = Offset(a); if (i < 4) seenOnce[i] = Offset(once); }
        // At speed 0.5 the frame advances every second step, and after 0.75 it wraps back to 0.
        Assert.Equal(new[] { 0f, 0.25f, 0.25f, 0.5f, 0.5f, 0.75f, 0.75f, 0f, 0.25f, 0.25f }, seen);
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 0.75f }, seenOnce);
        // Once finished, the one-shot has removed its own component.
        Assert.Null(once.gameObject.GetComponent<AnimateTexture>());
        NoScriptErrors();
    }

    [Fact]
    public void AOneShotAnimationRemovesItselfAndOverrideFramesWin()
    {
        AnimateTexture once = Animated(), late = Animated(), held = Animated();
        once.loop = false;
        // late waits 0.5 before animating. After two frames its offset is still zero; after five
        // it has reached frame 1.
        late.activated = false; late.timeToActivate = 0.5f;
        // overrideFrames holds the offset at frame 1, 0.25, regardless of time.
        held.overrideFrames = 1;
        Host.Run(2);
        Assert.Equal(Vector2.zero, Mat(late.gameObject).GetTextureOffset("_BaseMap"));
        Host.Run(3);
        Assert.Equal(0.25f, Offset(late));
        // The one-shot at speed 0.5 is at 0.5 after five frames and still present. By eight frames
        // it has removed itself.
        Assert.Equal(0.5f, Offset(once));
        Assert.NotNull(once.GetComponent<AnimateTexture>());
        Host.Run(3);
        Assert.Null(once.gameObject.GetComponent<AnimateTexture>());
        Assert.Equal(0.25f, Offset(held));
        NoScriptErrors();
    }

    [Fact]
    public void Job28_AnEffectGrowsFadesRisesAndGoes()
    {
        GameObject prefab = Host.Prefab("Smoke");
        Mesh(prefab).sharedMaterial.SetColor("_BaseColor", Color.white);
        destroyObject d = Fading(prefab, 5);
        d.scalePlus = 0.1f; d.alphaMinus = 0.1f; d.upWards = 0.5f; d.upWardsSlow = 0.1f;
        GameObject smoke = Spawn(prefab, Vector3.zero);
        Host.Run(3);
        // Worked example over three frames: scale 1 + 3 × 0.1 = 1.3 and alpha 1 − 3 × 0.1 = 0.7.
        // The rise is 0.5 + 0.4 + 0.3 = 1.2, as upWards shrinks by upWardsSlow each frame.
        Assert.Equal(1.3f, smoke.transform.localScale.x, 3);
        Assert.Equal(0.7f, Mat(smoke).GetColor("_BaseColor").a, 3);
        Assert.Equal(1.2f, smoke.transform.position.y, 3);
        Host.Run(2);
        // The effect still exists after five frames and is gone after six.
        Assert.True(smoke);
        Host.Run(1);
        Assert.False(smoke);
        NoScriptErrors();
    }

    [Fact]
    public void PointsTextFadesAndDeadParticleSystemsGo()
    {
        Stage();
        GameObject points = Spawn(scene.prefabs.pointsText, Vector3.zero);
        GameObject blood = Spawn(scene.prefabs.bloodEffect, Vector3.zero);
        Host.Run(10);
        // The points text has faded to alpha 0.9 after ten frames.
        Assert.Equal(0.9f, points.transform.GetChild(0).GetComponent<TextMesh>().color.a, 3);
        Host.Run(39);
        // The blood particle system still exists at 49 frames and is gone by 51.
        Assert.True(blood);
        Host.Run(2);
        Assert.False(blood);
        NoScriptErrors();
    }

    [Fact]
    public void AFlashLightsTheMaterialsItTouchesAndFades()
    {
        GameObject flash = Obj("Flash", null, new Vector3(0, 1, 0));
        Sphere(flash, 2, true); Body(flash, true);
        Add<FlashMakerScript>(flash).moreLight = 1;
        // near is about 1.4 from the flash, inside its sphere of radius 2; far is 9 away. Both
        // start from one shared material, yet the asserts read separate values on each.
        GameObject near = Obj("Near", null, new Vector3(1, 0, 0)), far = Obj("Far", null, new Vector3(9, 0, 0));
        Material lit = new Material("Vector3_343CD1E6", "Vector1_90513977", "Boolean_CD6B6313");
        foreach (GameObject g in new[] { near, far }) { Mesh(g).sharedMaterial = lit; Box(g, Vector3.one, Vector3.zero); }
        Material m = Mat(near);
        Host.Run(1);
        // The touched material gets the flash position, the flash's moreLight value and a flag of
        // 1. The far one keeps 0.
        Assert.Equal(new Vector3(0, 1, 0), (Vector3)m.GetVector("Vector3_343CD1E6"));
        Assert.Equal(1f, m.GetFloat("Vector1_90513977"));
        Assert.Equal(1, m.GetInt("Boolean_CD6B6313"));
        Assert.Equal(0f, Mat(far).GetFloat("Vector1_90513977"));
        Host.Run(3);
        // The light falls by 0.1 a frame: from 1 to 0.7 over three frames.
        Assert.Equal(0.7f, m.GetFloat("Vector1_90513977"), 3);
        near.transform.position = new Vector3(5, 0, 0);
        Host.Run(1);
        // Once the object is out of the sphere, its material drops to 0 at once.
        Assert.Equal(0f, m.GetFloat("Vector1_90513977"));
        Host.Run(15);
        // The flash object is gone within twenty frames.
        Assert.False(flash);
        NoScriptErrors();
    }

    static BounceSound Ball(Vector3 position, Vector3 velocity)
    {
        GameObject ball = Obj("Ball", null, position);
        Sphere(ball, 0.5f, false);
        Body(ball, false).velocity = velocity;
        BounceSound b = Add<BounceSound>(ball);
        b.audioS = Add<AudioSource>(ball);
        // bounce0 sounds on ordinary hits and bounce1 on objects tagged with bounceTag1.
        b.bounce0 = new AudioClip(); b.bounce1 = new AudioClip(); b.bounceTag1 = "Wall";
        return b;
    }

    [Fact]
    public void Job29_ABounceIsLouderWithSpeed()
    {
        Stage();
        // The ball starts just above the floor, radius 0.5 at y 0.52, moving 9 sideways and
        // slightly down, so it hits the floor at once.
        BounceSound ball = Ball(new Vector3(0, 0.52f, 0), new Vector3(9, -1, 0));
        BounceSound slow = Ball(new Vector3(0, 5, 5), new Vector3(2.9f, 0, 0));
        slow.GetComponent<Rigidbody>().useGravity = false;
        Box(Obj("Wall", null, new Vector3(1.1f, 5, 5), "Wall"), Vector3.one, Vector3.zero);
        Host.Run(2);
        Assert.Same(ball.bounce0, ball.audioS.clip);
        // 81/225 equals (9/15)², 9 being the ball's sideways speed.
        Assert.Equal(81f / 225f, ball.audioS.volume, 3);
        Assert.Same(slow.bounce1, slow.audioS.clip);
        // The slow ball floats at 2.9 into a wall box. It picks the wall clip, but at volume 0.
        Assert.Equal(0f, slow.audioS.volume);
        NoScriptErrors();
    }

    [Fact]
    public void AHingeHitSoundsOnlyAfterActivationAndCooldown()
    {
        GameObject bell = Obj("Bell", null, Vector3.zero);
        Box(bell, Vector3.one, Vector3.zero, true);
        collisionSound s = Add<collisionSound>(bell);
        s.audioS = Add<AudioSource>(bell);
        s.audioS.clip = new AudioClip { length = 0.1f };
        s.activationTime = 0.5f; s.timeToLoad = 30;
        GameObject door = Solid("Door", new Vector3(0.9f, 0, 0), 1);
        // The door carries a hinge whose current force is set directly, because the test moves the
        // door by hand.
        door.AddComponent<HingeJoint>().currentForce = new Vector3(0, 3, 0);
        void Swing(int frames) { door.transform.position = new Vector3(9, 0, 0); Host.Run(frames); door.transform.position = new Vector3(0.9f, 0, 0); Host.Run(1); }
        Host.Run(1);
        Assert.False(s.audioS.isPlaying);
        // The first swing returns after 27 frames, past activationTime, and sounds. The second
        // returns 21 frames after that sound and stays silent. The third, 32 frames after it,
        // plays again, which fits timeToLoad 30 counted in frames.
        Swing(25);
        Assert.True(s.audioS.isPlaying);
        Assert.Equal(1.5f, s.audioS.volume);
        s.audioS.Stop();
        Swing(20);
        Assert.False(s.audioS.isPlaying);
        Swing(10);
        Assert.True(s.audioS.isPlaying);
        NoScriptErrors();
    }

    [Fact]
    public void Job30_DisplayTurnsAboutWorldUpEachFrame()
    {
        GameObject display = new GameObject("Display");
        display.AddComponent<displayRotation>();
        Host.Run(10);
        // The display turns six degrees about world up in ten frames.
        Assert.Equal(6f, display.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void ASpritePicksTheFrameForTheViewDirectionAndTurnsToTheCamera()
    {
        Stage();
        // The camera follows the player: it is (22, 17, 22) from the sprite.
        GameObject sprite = Obj("Sprite", null, new Vector3(50, 0, 0));
        PartsLook look = Add<PartsLook>(sprite);
        look.Plane = Obj("Plane", sprite.transform, Vector3.zero);
        Mesh(look.Plane);
        look.frames = new[] { Blank(), Blank(), Blank(), Blank(), Blank(), Blank() };
        look.dirType = 1; look.framesChange = look.rotationChange = true;
        look.xAxisCanRot = look.zAxisCanRot = true;
        Host.Run(1);
        Assert.Same(look.frames[0], Mat(look.Plane).GetTexture("_BaseMap"));
        // With the camera at +22 x and +22 z from the sprite, the plane's forward is the
        // horizontal direction (1, 0, 1) normalized.
        Assert.True(Vector3.Distance(new Vector3(1, 0, 1).normalized, look.Plane.transform.forward) < 0.01f);
        sprite.transform.rotation = Quaternion.Euler(0, 180, 0);
        Host.Run(1);
        // Turning the sprite half round picks frame 3 of 6, half way through the list.
        Assert.Same(look.frames[3], Mat(look.Plane).GetTexture("_BaseMap"));
        NoScriptErrors();
    }

    [Fact]
    public void BillboardsFaceTheCameraAndClothBoundsStaySmall()
    {
        Stage();
        SimpleBilloards board = Add<SimpleBilloards>(Obj("Board", null, Vector3.zero));
        board.Plane = Obj("Plane", board.transform, Vector3.zero);
        board.billboardType = "normal";
        GameObject cloth = Obj("Cloth", null, Vector3.zero);
        SkinnedMeshRenderer skin = Add<SkinnedMeshRenderer>(Obj("Skin", cloth.transform, Vector3.zero));
        skin.localBounds = new Bounds(Vector3.zero, Vector3.one * 9);
        Add<FixClothBounds>(cloth);
        Host.Run(1);
        // Expected is the direction from the camera to the board, (-22, -17, -22) normalized,
        // turned 90 degrees about x.
        Vector3 expected = Quaternion.Euler(90, 0, 0) * new Vector3(-22, -17, -22).normalized;
        Assert.True(Vector3.Distance(expected, board.Plane.transform.forward) < 0.01f);
        // The cloth skin's 9-unit bounds are shrunk to 0.2.
        Assert.Equal(Vector3.one * 0.2f, skin.localBounds.size);
        NoScriptErrors();
    }

    [Fact]
    public void Job31_WallsNearThePlayerGoToTheHiddenLayer()
    {
        Arena();
        SpawnPlayer(Vector3.zero);
        GameObject wall = Spawn(scene.prefabs.wall, new Vector3(3, 0, 0));
        GameObject face = wall.transform.Find("Face").gameObject;
        GameObject trim = Obj("Trim", face.transform, Vector3.zero);
        Host.Run(2);
        int hidden = LayerMask.NameToLayer("Hidden");
        // Three units from the player, the wall's face and its Trim child both go to the Hidden
        // layer. Twelve units away, both return to layer 0.
        Assert.Equal(new[] { hidden, hidden }, new[] { face.layer, trim.layer });
        wall.transform.position = new Vector3(12, 0, 0);
        Host.Run(1);
        Assert.Equal(new[] { 0, 0 }, new[] { face.layer, trim.layer });
        NoScriptErrors();
    }

    [Fact]
    public void VisibilityReachesTheRootAndDecalsJoinHiddenWalls()
    {
        Arena();
        Movement player = SpawnPlayer(Vector3.zero).GetComponent<Movement>();
        GameObject wall = Spawn(scene.prefabs.wall, new Vector3(3, 0, 0));
        GameObject face = wall.transform.Find("Face").gameObject;
        Host.Run(2);
        Assert.True(player.visibleByCam);
        player.torso.GetComponent<MeshRenderer>().enabled = false;
        face.GetComponent<MeshRenderer>().enabled = false;
        wall.transform.position = new Vector3(12, 0, 0);
        Host.Run(1);
        // Turning off only the torso renderer is enough for the player to count as not visible.
        Assert.False(player.visibleByCam);
        // With the face's renderer off, moving the wall away leaves it on Hidden, unlike in Job31.
        Assert.Equal(LayerMask.NameToLayer("Hidden"), face.layer);
        GameObject decal = Object.Instantiate(scene.prefabs.bloodPlaneVertical, face.transform);
        Host.Run(1);
        // A decal instantiated under the hidden face takes the Hidden layer after a frame.
        Assert.Equal(LayerMask.NameToLayer("Hidden"), decal.layer);
        NoScriptErrors();
    }

    [Fact]
    public void Job32_ADoorStopsCollidingWithTheWallsItTouches()
    {
        Stage();
        Collider door = Object.Instantiate(scene.prefabs.door, new Vector3(0, 0.2f, 0), Quaternion.Euler(-90, 0, 0)).GetComponent<Collider>();
        Collider wall = Box(Obj("Wall", null, new Vector3(2, 3, 0), "Wall"), Vector3.one, Vector3.zero);
        Collider bottom = Box(Obj("Bottom", wall.transform, new Vector3(-0.5f, -1, 0), "WallBottom"), Vector3.one, Vector3.zero);
        Collider crate = Box(Obj("Crate", null, new Vector3(0, 3, 0)), Vector3.one, Vector3.zero);
        Host.Run(1);
        // Collisions are ignored between the door and the wall, between the door and the wall's
        // WallBottom child, and between the bottom and its wall. The untagged crate still collides
        // with the door.
        Assert.True(Physics.GetIgnoreCollision(door, wall));
        Assert.True(Physics.GetIgnoreCollision(door, bottom));
        Assert.True(Physics.GetIgnoreCollision(bottom, wall));
        Assert.False(Physics.GetIgnoreCollision(door, crate));
        NoScriptErrors();
    }

    [Fact]
    public void ATouchWakesASleepingBodyAndThePlayerOpensACover()
    {
        Arena();
        SpawnPlayer(new Vector3(10, 0, 0));
        GameObject can = Solid("Can", new Vector3(0, 3, 0), 1);
        // The can is held kinematic until something touches it.
        Add<sleepUntilCollision>(can);
        GameObject[] lids = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Lid 0 is at (10, 2, 0), by the player at (10, 0, 0). Lid 1 is ten units away, one
            // higher and two along z.
            lids[i] = Obj("Lid", Obj("Cover", null, new Vector3(10 - 10 * i, 2 + i, 2 * i)).transform, Vector3.zero);
            Box(lids[i], Vector3.one * 2, Vector3.zero, true);
            Add<rotateCoverWhenCollision>(lids[i]);
        }
        // A cover turned half round about the vertical opens as far.
        GameObject turned = Obj("Lid", Obj("Cover", null, new Vector3(10, 2, 0)).transform, Vector3.zero);
        turned.transform.parent.rotation = Quaternion.Euler(0, 180, 0);
        Box(turned, Vector3.one * 2, Vector3.zero, true);
        Add<rotateCoverWhenCollision>(turned);
        Host.Run(12);
        Assert.True(can.GetComponent<Rigidbody>().isKinematic);
        // The cover by the player opens to 81 degrees about x, and the far one stays shut.
        Assert.Equal(81f, lids[0].transform.parent.eulerAngles.x, 1);
        Assert.Equal(81f, Quaternion.Angle(Quaternion.Euler(0, 180, 0), turned.transform.parent.rotation), 1);
        Assert.Equal(Quaternion.identity, lids[1].transform.parent.rotation);
        // The ball is placed on top of the can, touching it. That wakes the can, which falls below
        // y 1.
        Solid("Ball", new Vector3(0, 4, 0), 1);
        Host.Run(40);
        Assert.False(can.GetComponent<Rigidbody>().isKinematic);
        Assert.True(can.transform.position.y < 1);
        NoScriptErrors();
    }

    [Fact]
    public void ARagdollStartsKinematicAndFreesWithItsAnimatorOff()
    {
        GameObject doll = Obj("Doll", null, Vector3.zero);
        Animator animator = Add<Animator>(doll);
        Rigidbody limb = Body(Obj("Limb", doll.transform, Vector3.zero), false);
        RagdollEnabling ragdoll = Add<RagdollEnabling>(doll);
        Host.Run(1);
        // The ragdoll starts with its limbs kinematic and the animator on. SetRagdoll(false) frees
        // the limbs and stops the animator; SetRagdoll(true) does not turn the animator back on.
        Assert.True(limb.isKinematic && animator.enabled);
        ragdoll.SetRagdoll(false);
        Assert.False(limb.isKinematic || animator.enabled);
        ragdoll.SetRagdoll(true);
        Assert.False(animator.enabled);
        NoScriptErrors();
    }

    [Fact]
    public void PiecesJoinTheLevelOfTheirHeightAfterTheirTime()
    {
        Stage();
        Transform[] pieces = new Transform[3];
        float[] heights = { 3, 16, 30 };
        for (int i = 0; i < 3; i++) pieces[i] = Add<AssignElementsToLayer>(Obj("Piece", null, new Vector3(0, heights[i], 0))).transform;
        Host.Run(99);
        // Pieces stay unparented through 99 frames and join a level by frame 101. Height 3 joins
        // levels[0], 16 joins levels[2], and 30 joins none.
        Assert.Null(pieces[0].parent);
        Host.Run(2);
        Assert.Equal(scene.dBase.levels[0].transform, pieces[0].parent);
        Assert.Equal(scene.dBase.levels[2].transform, pieces[1].parent);
        Assert.Null(pieces[2].parent);
        NoScriptErrors();
    }

    [Fact]
    public void TheNetSagsWhileABallIsInside()
    {
        GameObject net = Obj("Net", null, Vector3.zero);
        Box(net, Vector3.one, Vector3.zero, true);
        // Vertex 0 sits at the rim, and vertices 1 and 2 hang 0.5 back in z.
        Vector3[] rest = { Vector3.zero, new Vector3(0, 0, -0.5f), new Vector3(0, 0, -0.5f) };
        Add<MeshFilter>(net).sharedMesh.vertices = rest;
        Add<HoopScript>(net);
        GameObject ball = Solid("Ball", new Vector3(0, 5, 0), 0.3f, "Item");
        Solid("Rock", Vector3.zero, 0.3f);
        Host.Run(2);
        // The rock is untagged and the ball starts away from the net, so the net keeps its rest
        // shape.
        Assert.Equal(rest, net.GetComponent<MeshFilter>().mesh.vertices);
        ball.transform.position = Vector3.zero;
        Host.Run(5);
        Vector3[] sagged = net.GetComponent<MeshFilter>().mesh.vertices;
        // The ball is tagged Item. Inside the net it moves vertices 1 and 2 up in z and y, and
        // leaves vertex 0 in place.
        Assert.True(sagged[0] == rest[0] && sagged[1].z > rest[1].z && sagged[1].y > 0);
        // The sag grows once a frame, the same for every vertex.
        Assert.Equal(sagged[1].z, sagged[2].z);
        ball.transform.position = new Vector3(0, 5, 0);
        Host.Run(20);
        // Twenty frames after the ball leaves, the vertices are back at rest within 1e-4.
        Assert.True(Vector3.Distance(rest[1], net.GetComponent<MeshFilter>().mesh.vertices[1]) < 1e-4f);
        NoScriptErrors();
    }
}
