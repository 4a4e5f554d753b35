// The engine's part for the game's scene "SampleScene": it builds in code, with blank
// placeholder art, only what the scripts look up. Scenes themselves are not written.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class SampleScene
{
    public static Texture2D Blank() { return new Texture2D(1, 1); }
    /// <summary>
    /// Each call makes a new material, so no two renderers made here share one.
    /// </summary>
    static Material Art() { return new Material("_BaseColor", "_BaseMap", "Texture2D_36FCD54E"); }

    /// <summary>
    /// The parent is set with worldPositionStays false and localPosition only after it, so the
    /// given position is relative to the parent; with a null parent the object stays at the root
    /// and the position is its world position.
    /// </summary>
    public static GameObject Obj(string name, Transform parent, Vector3 localPosition, string tag = "Untagged", int layer = 0)
    {
        GameObject g = new GameObject(name) { tag = tag, layer = layer };
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = localPosition;
        return g;
    }

    public static T Add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }

    public static MeshRenderer Mesh(GameObject g)
    {
        MeshRenderer r = g.AddComponent<MeshRenderer>();
        r.sharedMaterial = Art();
        return r;
    }

    /// <summary>
    /// Size and center are in the object's local space; the box is solid unless trigger is true.
    /// </summary>
    public static BoxCollider Box(GameObject g, Vector3 size, Vector3 center, bool trigger = false)
    {
        BoxCollider b = g.AddComponent<BoxCollider>();
        b.size = size; b.center = center; b.isTrigger = trigger;
        return b;
    }

    public static SphereCollider Sphere(GameObject g, float radius, bool trigger)
    {
        SphereCollider s = g.AddComponent<SphereCollider>();
        s.radius = radius; s.isTrigger = trigger;
        return s;
    }

    public static Rigidbody Body(GameObject g, bool kinematic)
    {
        Rigidbody r = g.AddComponent<Rigidbody>();
        r.isKinematic = kinematic;
        return r;
    }

    // A short-lived effect that rises or fades and goes, as destroyObject drives it.
    public static destroyObject Fading(GameObject g, float time)
    {
        destroyObject d = g.AddComponent<destroyObject>();
        d.timeToDestroy = time; d.speedOfDestroy = 1;
        return d;
    }

    /// <summary>
    /// The icon's only child, Text, carries the TextMesh, so GetChild(0) on an icon reaches it.
    /// </summary>
    static GameObject Icon(string name, Transform parent)
    {
        GameObject icon = Obj(name, parent, new Vector3(0, 500000, 0));
        Add<TextMesh>(Obj("Text", icon.transform, Vector3.zero));
        return icon;
    }

    /// <summary>
    /// A hit box: a solid box of the given size centred on the part's origin, with a kinematic body
    /// so physics does not move it and it follows its parent transforms.
    /// </summary>
    static GameObject Part(string name, Transform parent, Vector3 localPosition, string tag, int layer, Vector3 size)
    {
        GameObject g = Obj(name, parent, localPosition, tag, layer);
        Box(g, size, Vector3.zero);
        Body(g, true);
        return g;
    }

    // A person: the body parts and hit boxes that Movement drives, the agent and the animator.
    public static GameObject Person(string name, string tag, Prefabs p)
    {
        // Every part below takes this layer, so an enemy's hit boxes all sit on the Enemy layer
        // that Base leaves out of bloodCheckLayers; the player's parts stay on layer 0.
        int layer = tag == "Enemy" ? LayerMask.NameToLayer("Enemy") : 0;
        GameObject root = Host.Prefab(name);
        root.tag = tag; root.layer = layer;
        Transform armature = Obj("Armature", root.transform, Vector3.zero, "Untagged", layer).transform;
        // Heights add up along the chain: pelvis 1.8 above the root, torso 1.8 + 1 = 2.8, head 2.8
        // + 1.2 = 4.0, which leaves UpCanvas at 5 and InfoCanvas at 6 above the head.
        GameObject pelvis = Part("Pelvis", armature, new Vector3(0, 1.8f, 0), "HitBoxTorso", layer, new Vector3(0.9f, 0.6f, 0.5f));
        GameObject torso = Part("Torso", pelvis.transform, new Vector3(0, 1f, 0), "HitBoxTorso", layer, new Vector3(1f, 1.3f, 0.6f));
        Mesh(torso);
        Add<RootVisibleByCamera>(torso);
        GameObject head = Part("Head", torso.transform, new Vector3(0, 1.2f, 0), "HitBoxHead", layer, new Vector3(0.6f, 0.7f, 0.6f));
        // Shoulders and hands are bare pivots without colliders; only pelvis, torso, head, arms
        // and thighs get hit boxes, tagged by body region.
        GameObject shoulderR = Obj("Shoulder.R", torso.transform, new Vector3(0.6f, 0.5f, 0), "Untagged", layer);
        GameObject armR = Part("Arm.R", shoulderR.transform, new Vector3(0.1f, -0.5f, 0), "HitBoxLimb", layer, new Vector3(0.3f, 1f, 0.3f));
        GameObject handR = Obj("Hand.R", armR.transform, new Vector3(0, -0.6f, 0.2f), "Untagged", layer);
        GameObject shoulderL = Obj("Shoulder.L", torso.transform, new Vector3(-0.6f, 0.5f, 0), "Untagged", layer);
        GameObject armL = Part("Arm.L", shoulderL.transform, new Vector3(-0.1f, -0.5f, 0), "HitBoxLimb", layer, new Vector3(0.3f, 1f, 0.3f));
        GameObject handL = Obj("Hand.L", armL.transform, new Vector3(0, -0.6f, 0.2f), "Untagged", layer);
        // Each thigh's centre is 1.8 - 0.9 = 0.9 above the root and its box 1.6 high, so it spans
        // 0.1 to 1.7.
        GameObject thighR = Part("Thigh.R", pelvis.transform, new Vector3(0.25f, -0.9f, 0), "HitBoxLimb", layer, new Vector3(0.35f, 1.6f, 0.35f));
        GameObject thighL = Part("Thigh.L", pelvis.transform, new Vector3(-0.25f, -0.9f, 0), "HitBoxLimb", layer, new Vector3(0.35f, 1.6f, 0.35f));
        GameObject shadow = Obj("Shadow", root.transform, new Vector3(0, 0.65f, 0));
        Mesh(shadow);
        GameObject upCanvas = Obj("UpCanvas", root.transform, new Vector3(0, 5, 0), "UI");
        Add<TextMesh>(upCanvas);
        GameObject info = Obj("InfoCanvas", root.transform, new Vector3(0, 6, 0), "UI");
        Add<Text>(Obj("Text", info.transform, Vector3.zero, "UI"));

        Add<NavMeshAgent>(root);
        Add<Animator>(root);
        Movement m = Add<Movement>(root);
        m.pelvis = pelvis; m.torso = torso; m.head = head;
        m.shoulderR = shoulderR; m.shoulderL = shoulderL; m.armR = armR; m.armL = armL;
        m.handR = handR; m.handL = handL; m.thighR = thighR; m.thighL = thighL;
        m.personShadow = shadow; m.upCanvas = upCanvas.GetComponent<TextMesh>(); m.InfoCanvas = info;
        m.audioS = Add<AudioSource>(root);
        m.hitSound = new[] { new AudioClip(), new AudioClip() };
        m.ouchClips = new[] { new AudioClip() };
        m.swingSound = new AudioClip();
        m.ammoInStash = new[] { 30, 30, 30, 30 };
        // Every person shares the one hit sphere prefab, so p.hitSphere must be set before Person
        // runs; MakePrefabs builds it before the player and the enemy for that reason.
        m.hitSphere = p.hitSphere;
        m.points = 100;
        return root;
    }

    public static GameObject Player(Prefabs p)
    {
        // The player is a person tagged Player on layer 0, with PlayerMoves added on top of
        // Movement.
        GameObject player = Person("Player", "Player", p);
        PlayerMoves pm = Add<PlayerMoves>(player);
        pm.playerFocusPoint = Obj("FocusPoint", player.transform, Vector3.zero);
        pm.attackIcon = Icon("AttackIcon", player.transform);
        pm.activityIcon = Icon("ActivityIcon", player.transform);
        pm.linkIcon = Icon("LinkIcon", player.transform);
        pm.jobIcon = Icon("JobIcon", player.transform);
        pm.powerGaugeIcon = Obj("PowerGauge", player.transform, Vector3.zero);
        pm.controlsImage = Obj("ControlsImage", player.transform, Vector3.zero);
        pm.cineCam = Add<CinemachineFreeLook>(Obj("FreeLook", player.transform, Vector3.zero));
        // Every layer but Hidden: if Hidden were layer 8, ~(1 << 8) clears only bit 8;
        // autoAimExLayers gets the same value.
        pm.focusExLayers = ~(1 << LayerMask.NameToLayer("Hidden"));
        pm.autoAimExLayers = pm.focusExLayers;
        return player;
    }

    public static GameObject Enemy(Prefabs p)
    {
        // Person picks the Enemy layer from the tag alone; EnemyMoves is added on top of Movement.
        GameObject enemy = Person("Enemy", "Enemy", p);
        EnemyMoves em = Add<EnemyMoves>(enemy);
        // The status icon floats at 5.5, between UpCanvas at 5 and InfoCanvas at 6; its first
        // child, Exclamation, is the PartsLook plane and Question the second.
        GameObject status = Obj("StatusIcon", enemy.transform, new Vector3(0, 5.5f, 0));
        PartsLook look = Add<PartsLook>(status);
        look.Plane = Obj("Exclamation", status.transform, Vector3.zero);
        Obj("Question", status.transform, Vector3.zero);
        em.statusIcon = status;
        return enemy;
    }

    public class Prefabs
    {
        /// <summary>
        /// Filled by MakePrefabs and handed out in Base and Build to Database, ItemsGenerator and
        /// each person's Movement.
        /// </summary>
        public GameObject floor, wall, wall1, stairs, door, waypoint, soundSphere, bloodEffect, bloodPlane, bloodPlaneVertical, nightZone, pointsText, hitSphere, player, enemy;
    }

    // Prefabs of the level's parts and effects, their art blank.
    public static Prefabs MakePrefabs()
    {
        Prefabs p = new Prefabs();
        // Floor tiles are turned (-90,-90,0) by the generator: local z is world up.
        p.floor = Host.Prefab("Floor"); p.floor.tag = "Floor";
        // The box is 0.2 thick and centred at z -0.1, so it spans z -0.2 to 0: its top face lies
        // at the tile's origin, the floor height once local z is up.
        Mesh(p.floor); Box(p.floor, new Vector3(8, 8, 0.2f), new Vector3(0, 0, -0.1f));
        // Wall halves are turned (-90, yaw, 0): local x runs along the wall, local y to its side.
        p.wall = Host.Prefab("Wall"); p.wall.tag = "Wall";
        // The box runs 7 up from the wall's base (z 0 to 7) and 3 along it, and its 0.2 thickness
        // spans y -0.2 to 0, wholly on one side of the origin.
        Mesh(p.wall); Box(p.wall, new Vector3(3, 0.2f, 7), new Vector3(0, -0.1f, 3.5f));
        GameObject wallFace = Obj("Face", p.wall.transform, Vector3.zero);
        Mesh(wallFace); Add<hideFromCamera>(wallFace);
        p.wall1 = Host.Prefab("Wall1"); p.wall1.tag = "Wall";
        // This piece is 1 by 1 in plan, spanning x -0.5 to 0.5 and y -1 to 0, and 7 high like the
        // wall.
        Mesh(p.wall1); Box(p.wall1, new Vector3(1, 1, 7), new Vector3(0, -0.5f, 3.5f));
        Mesh(Obj("Face", p.wall1.transform, Vector3.zero));
        p.stairs = Host.Prefab("Stairs");
        // Seven step boxes tile local y from -4 to 4 in slices 8/7 thick, and step i rises from z
        // 0 to i + 1: step 0 spans y -4 to about -2.86 and z 0 to 1, step 6 spans y about 2.86 to
        // 4 and z 0 to 7.
        for (int i = 0; i < 7; i++) Box(Obj("Step" + i, p.stairs.transform, Vector3.zero), new Vector3(4, 8f / 7f, i + 1), new Vector3(0, -4 + (i + 0.5f) * 8f / 7f, (i + 1) / 2f));
        p.door = Host.Prefab("Door");
        // The door panel is 3 wide, 6 high (z 0 to 6) and 0.2 thick centred on its origin, unlike
        // the wall's one-sided box; its kinematic body lets scripts move it without physics
        // pushing it.
        Mesh(p.door); Box(p.door, new Vector3(3, 0.2f, 6), new Vector3(0, 0, 3)); Body(p.door, true);
        Add<doorScript>(p.door);
        p.waypoint = Host.Prefab("Waypoint");
        p.soundSphere = Host.Prefab("SoundSphere");
        // In Unity a trigger reports contacts only if one side has a Rigidbody; the kinematic body
        // gives the sound sphere one without physics moving it.
        Sphere(p.soundSphere, 0.5f, true); Body(p.soundSphere, true);
        Add<SoundSphereScript>(p.soundSphere); Fading(p.soundSphere, 3);
        p.bloodEffect = Host.Prefab("BloodEffect");
        Add<ParticleSystem>(p.bloodEffect); Add<ParticleSystemAutoDestroy>(p.bloodEffect);
        // The plane's art is imported at scale 100: BloodSpill's scatter goes through that scale.
        p.bloodPlane = Host.Prefab("BloodPlane");
        p.bloodPlane.transform.localScale = new Vector3(100, 100, 100);
        Mesh(p.bloodPlane);
        p.bloodPlaneVertical = Host.Prefab("BloodPlaneVertical");
        Mesh(p.bloodPlaneVertical); Add<DecalCheck>(p.bloodPlaneVertical);
        p.nightZone = Host.Prefab("FastNightZone");
        // A trigger of radius 4 with a kinematic body, for the same reason as the sound sphere.
        Sphere(p.nightZone, 4, true); Body(p.nightZone, true);
        Add<NightZoning>(p.nightZone).newColor = new Color(1, 0.8f, 0.5f);
        // It shrinks to nothing before it goes, so those inside leave it.
        Fading(p.nightZone, 10).scalePlus = -0.1f;
        p.pointsText = Host.Prefab("PointsText");
        Fading(p.pointsText, 60).alphaMinus = 0.01f;
        Add<TextMesh>(Obj("Text", p.pointsText.transform, Vector3.zero));
        p.hitSphere = Host.Prefab("HitSphere");
        // Unlike the sound sphere and night zone, the hit sphere's collider is solid, radius 0.6.
        Sphere(p.hitSphere, 0.6f, false); Body(p.hitSphere, true);
        Add<AudioSource>(p.hitSphere);
        HitSphereScript hs = Add<HitSphereScript>(p.hitSphere);
        hs.bloodEffect = p.bloodEffect; hs.bloodSize = 40;
        p.player = Player(p);
        p.enemy = Enemy(p);
        return p;
    }

    /// <summary>
    /// What Base and Build return: the prefabs and the objects later wiring needs, so Build can add
    /// to what Base made.
    /// </summary>
    public class Scene
    {
        public Prefabs prefabs;
        public GameObject ctrl, camera, hud, dialogueBar, focusSign, f2;
        public Database dBase;
    }

    // Everything but the level: Ctrl with Database (inactive until Activate), camera, HUD,
    // dialogue bar, focus sign and the prefabs.
    public static Scene Base()
    {
        // The prefabs come first, since Database's prefab fields below are filled from them.
        Scene s = new Scene();
        s.prefabs = MakePrefabs();
        // LookRotation of the negated position aims the camera from (22, 17, 22) straight at the
        // world origin.
        s.camera = Obj("Main Camera", null, new Vector3(22, 17, 22), "MainCamera");
        s.camera.transform.rotation = Quaternion.LookRotation(new Vector3(-22, -17, -22));
        Add<Camera>(s.camera);
        // Canvas is the camera's first child and HUD the canvas's first, the path
        // Camera.main.transform.GetChild(0).GetChild(0) follows to reach the HUD text.
        GameObject canvas = Obj("Canvas", s.camera.transform, Vector3.zero);
        s.hud = Obj("HUD", canvas.transform, Vector3.zero);
        Add<Text>(s.hud);

        // The dialogue bar is a root object; Database.dialogueBar below is the way other code
        // reaches its DialogueScript.
        s.dialogueBar = Obj("DialogueBar", null, Vector3.zero, "UI");
        Add<Image>(s.dialogueBar);
        DialogueScript d = Add<DialogueScript>(s.dialogueBar);
        d.dialogueTextObject = Add<Text>(Obj("DialogueText", s.dialogueBar.transform, Vector3.zero));
        d.nameTextObject = Add<Text>(Obj("NameText", s.dialogueBar.transform, Vector3.zero));
        d.nextTextObject = Add<Text>(Obj("NextText", s.dialogueBar.transform, Vector3.zero));
        // The choice texts are children of ChoiceBar, so deactivating that one object takes all
        // three out of the hierarchy.
        d.ChoiceBar = Obj("ChoiceBar", s.dialogueBar.transform, Vector3.zero);
        d.ChoiceText1 = Add<Text>(Obj("Choice1", d.ChoiceBar.transform, Vector3.zero));
        d.ChoiceText2 = Add<Text>(Obj("Choice2", d.ChoiceBar.transform, Vector3.zero));
        d.ChoiceButtonsText = Add<Text>(Obj("ChoiceButtons", d.ChoiceBar.transform, Vector3.zero));

        s.focusSign = Obj("FocusSign", null, Vector3.zero);
        Mesh(Obj("Sign", s.focusSign.transform, Vector3.zero));
        s.f2 = Obj("F2", null, Vector3.zero);

        s.ctrl = Obj("Ctrl", null, Vector3.zero);
        // Ctrl goes inactive before any component is added: AddComponent wakes a component at once
        // only on a live object, so Database, DPadButtons and Build's generators wait for
        // SetActive(true) in Build, after every field is set.
        s.ctrl.SetActive(false);
        Database db = s.dBase = Add<Database>(s.ctrl);
        db.dialogueBar = s.dialogueBar;
        db.levels = new[] { Obj("Level0", null, Vector3.zero), Obj("Level1", null, Vector3.zero), Obj("Level2", null, Vector3.zero) };
        db.mainLevelColor = new Color(0.6f, 0.6f, 0.7f);
        db.soundSpherePrefab = s.prefabs.soundSphere;
        db.bloodEffect = s.prefabs.bloodEffect;
        db.bloodPlane = s.prefabs.bloodPlane;
        db.bloodPlaneVertical = s.prefabs.bloodPlaneVertical;
        db.fastNightZonePrefab = s.prefabs.nightZone;
        db.pointsTextPrefab = s.prefabs.pointsText;
        db.bloodPlaneTexture = new[] { Blank(), Blank() };
        db.bloodPlaneTextureWall = new[] { Blank(), Blank() };
        // Every layer but Hidden and layer 2, Unity's built-in Ignore Raycast layer; with Hidden
        // at 8 this is ~(256 | 4), all bits but 2 and 8. If NameToLayer gave -1, C# would mask the
        // shift to 31 and clear bit 31 instead.
        int seen = ~((1 << LayerMask.NameToLayer("Hidden")) | (1 << 2));
        // Blood is looked for under and behind an enemy, past its own hit boxes.
        db.bloodCheckLayers = seen & ~(1 << LayerMask.NameToLayer("Enemy"));
        // The five sight and shooting masks start from one value but are separate fields, so
        // changing one later leaves the others as they are.
        db.enemySeeExLayers = seen; db.friendSeeExLayers = seen;
        db.bodySeeExLayers = seen; db.playerShootExLayers = seen; db.enemyShootExLayers = seen;
        Add<DPadButtons>(s.ctrl);
        return s;
    }

    // The whole scene: the base, then the level generators on Ctrl and the intro's dialogue.
    public static Scene Build()
    {
        Scene s = Base();
        MapGenerator map = Add<MapGenerator>(s.ctrl);
        map.focusSign = s.focusSign; map.f2 = s.f2;
        ItemsGenerator items = Add<ItemsGenerator>(s.ctrl);
        items.floorPrefab = s.prefabs.floor; items.wallPrefab = s.prefabs.wall; items.wall1Prefab = s.prefabs.wall1;
        items.stairs0Prefab = s.prefabs.stairs; items.doorPrefab = new List<GameObject> { s.prefabs.door };
        items.waypointPrefab = s.prefabs.waypoint; items.waypointsObject = Obj("Waypoints", null, Vector3.zero);
        items.playerObject = s.prefabs.player; items.enemyPrefab = s.prefabs.enemy;
        items.floorTexture = new Texture2D[15];
        for (int i = 0; i < 15; i++) items.floorTexture[i] = Blank();
        items.wallTexture = new[] { Blank(), Blank() };
        Level1Ctrl level = Add<Level1Ctrl>(s.ctrl);
        level.namesInLevel = new[] { "KNB NEWS", "UNCLE" };
        level.avatarsInLevel = new[] { Blank(), Blank() };
        // Set before Ctrl is activated, so it is already true when the scripts on Ctrl wake.
        s.dBase.playIntroAtStart = true;
        s.ctrl.SetActive(true);
        return s;
    }
}
