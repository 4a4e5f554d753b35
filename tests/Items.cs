using UnityEngine;
using static SampleScene;

// Item prefabs as the scripts expect them: ItemScript, a PartsLook whose Plane is child 0 and is
// drawn, a body, a box and a sound. Their art is blank.
public static class Items
{
    public static GameObject Item(string name, string itemType, string slotType)
    {
        GameObject g = Host.Prefab(name);
        g.tag = "Item";
        ItemScript item = Add<ItemScript>(g);
        item.itemName = name; item.itemType = itemType; item.slotType = slotType;
        GameObject plane = Obj("Plane", g.transform, Vector3.zero);
        Mesh(plane);
        Add<PartsLook>(g).Plane = plane;
        Body(g, false);
        Box(g, new Vector3(0.4f, 0.4f, 0.4f), Vector3.zero);
        Add<AudioSource>(g);
        return g;
    }

    static GameObject Effect(string name)
    {
        GameObject g = Host.Prefab(name);
        Fading(g, 10);
        return g;
    }

    // A gun (itemType "mGun", "uzi", "handgun" or "launcher") whose tip is 1 ahead of the hand:
    // one pellet per pull without spread, and a small sound sphere.
    public static GunItemScript Gun(string name, string itemType = "mGun", string slotType = "gun")
    {
        GameObject g = Item(name, itemType, slotType);
        GunItemScript gun = Add<GunItemScript>(g);
        gun.canShoot = true; gun.needReload = true; gun.canUseAmmunition = true;
        gun.magazineSize = 12; gun.ammoInMag = 12;
        gun.range = 60; gun.damage = 40; gun.headDamage = 200; gun.power = 1;
        gun.oneClicker = true; gun.timeBetweenShots = 0.1f; gun.soundSize = 1;
        gun.gunTip = new Vector3(0, 1, 0);
        gun.projectileLine = Host.Prefab("ProjectileLine");
        Add<LineRenderer>(gun.projectileLine);
        Fading(gun.projectileLine, 10);
        gun.sparksEffect = Effect("Sparks");
        gun.hitSmoke = Effect("HitSmoke");
        return gun;
    }

    // A melee weapon for the gun slot; its collider stays on in the hand to meet hit boxes.
    public static WeaponItemScript Melee(string name)
    {
        GameObject g = Item(name, "melee", "gun");
        g.GetComponent<ItemScript>().deactivateColliders = false;
        g.GetComponent<Rigidbody>().isKinematic = true;
        g.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
        WeaponItemScript w = Add<WeaponItemScript>(g);
        w.trail = Add<TrailRenderer>(Obj("Trail", g.transform, Vector3.zero));
        w.bloodEffect = Effect("WeaponBlood");
        w.swingSound = new AudioClip();
        w.soundSize = 1;
        return w;
    }

    // A throwable for the item slots, with its shadow; an explosive one spawns "Explosion".
    public static ThrowItemScript Throwable(string name, bool explosive)
    {
        GameObject g = Item(name, "throwable", "item");
        ThrowItemScript t = Add<ThrowItemScript>(g);
        t.shadowPrefab = Host.Prefab("ItemShadow");
        Mesh(t.shadowPrefab);
        t.explosive = explosive;
        t.explosion = Effect("Explosion");
        return t;
    }
}
