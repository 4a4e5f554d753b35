/*
 * Runs a held firearm through its owner's Movement component. Each LateUpdate measures how far the
 * owner's target sits above the gun, writes that to aimAngle, and shifts the gun, arms and torso
 * for recoil while usingItem is above zero. Use sets the owner's itemUseBlock. When the gun can
 * fire, Use plays the clip, spawns effects, spends one round and casts shotsAtOnce rays, each
 * damaging a hit character according to the owner's and target's tags; for a launcher it throws
 * launchedItem. The usingSomething coroutine clears usingItem and itemUseBlock after
 * timeBetweenShots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class GunItemScript : MonoBehaviour {
    /// <summary>
    /// Overwritten in Start by the scene object named Ctrl, whose Database supplies the shot
    /// prefabs, the ray layer masks and AddPoints; the firing path in Use reads it.
    /// </summary>
    public GameObject Ctrl, audioSource;
    /// <summary>
    /// Passed as the first BloodSpill argument to a character that takes damage.
    /// </summary>
    public float bloodSize = 40;
    /// <summary>
    /// Uniform scale given to the sound sphere spawned below the muzzle on each firing Use.
    /// </summary>
    public float soundSize = 35;
    /// <summary>
    /// Use fires only when both are true.
    /// </summary>
    public bool canShoot, needReload;
    /// <summary>
    /// ammoInMag must be above zero to fire and drops by one per firing Use, however many rays that
    /// Use casts.
    /// </summary>
    public int magazineSize, ammoInMag;
    public bool canUseAmmunition;
    public int ammunitionType;
    /// <summary>
    /// projectileLine draws tracers, sparksEffect marks hits that deal no damage, and hitSmoke is
    /// spawned at each hit that deals damage or shows sparks. When muzzleFlash is set, it also
    /// enables the fastNightZonePrefab spawn.
    /// </summary>
    public GameObject projectileLine, sparksEffect, flashMaker, muzzleFlash, hitSmoke;
    /// <summary>
    /// Muzzle offset in the gun's local axes: TransformDirection rotates it into world space
    /// without scaling, and position plus the result is where rays start and effects spawn.
    /// </summary>
    public Vector3 gunTip;
    /// <summary>
    /// Recoil state in [-0.02, 0.01]. While the owner is using the item it falls 0.01 per frame
    /// down to -0.02. Afterwards it rises 0.02 per frame, so from -0.01 it overshoots to 0.01 for
    /// one frame before snapping to 0.
    /// </summary>
    float shootingOffset;
    /// <summary>
    /// range caps each ray and the length of a miss tracer. inaccuracy bounds the random per-axis
    /// offset added to the target. power is the impulse pushed into a hit Rigidbody.
    /// </summary>
    public float range, inaccuracy, damage, headDamage, power, reloadTime = 1.3f;
    public bool oneClicker;
    /// <summary>
    /// Seconds between a Use that sets itemUseBlock and the coroutine clearing it.
    /// </summary>
    public float timeBetweenShots;

    /// <summary>
    /// Prefab thrown once per ray by a launcher; it needs a Rigidbody.
    /// </summary>
    public GameObject launchedItem;
    public float launchedItemPower = 10f;

    /// <summary>
    /// Rays cast per firing Use. At 0 or less, the round, sound and flash are still spent but no
    /// ray is cast.
    /// </summary>
    public int shotsAtOnce = 1;

    /// <summary>
    /// GameObject.Find picks an active object named Ctrl.
    /// </summary>
    void Start() {
        Ctrl = GameObject.Find("Ctrl");
    }

    /// <summary>
    /// LateUpdate runs after every Update call and the animation step of the frame.
    /// </summary>
    void LateUpdate() {
        if (GetComponent<ItemScript>().itemOwner != null) {
            // Aim target: a Player aims at its focusSign. Other owners aim at their focusObject,
            // or 5 units ahead at their own height when none is set.
            Vector3 target = new Vector3(0f, 0f, 0f);
            if (GetComponent<ItemScript>().itemOwner.transform.tag == "Player") {
                target = GetComponent<ItemScript>().itemOwner.GetComponent<PlayerMoves>().focusSign.transform.position;
            } else {
                if (GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().focusObject != null) {
                    target = GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().focusObject.transform.position;
                } else {
                    target = GetComponent<ItemScript>().itemOwner.transform.position + GetComponent<ItemScript>().itemOwner.transform.forward * 5;
                }
            }



            // Only the height gap counts: the target's y minus the gun's, clamped to [-4, 6].
            // Crouching adds 2 and clamps again. A target 3 above the gun gives 3, or 5 while
            // crouching; one 8 above gives 6 either way.
            float angularDifference = (target - transform.position).y;
            angularDifference = Mathf.Clamp(angularDifference, -4, 6);
            if (GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().crouching > 0) {
                angularDifference += 2;
                angularDifference = Mathf.Clamp(angularDifference, -4, 6);
            }
            // Every owner, Player included, needs a Movement component for this write and for the
            // crouch check above.
            GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().aimAngle = angularDifference;

            // Only a Use that fires sets usingItem to 1, and usingSomething zeroes it, so the gun
            // kicks back for timeBetweenShots and then returns.
            if (GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().usingItem > 0) {
                if (shootingOffset > -0.02f) {
                    shootingOffset -= 0.01f;
                } else {
                    shootingOffset = -0.02f;
                }
            } else {
                if (shootingOffset < 0) {
                    shootingOffset += 0.02f;
                } else {
                    shootingOffset = 0f;
                }
            }
            // These offsets are added to the current local positions on every call, not assigned.
            // At -0.02 the gun moves -0.01 on y, the right arm +0.01 on x, the left arm about
            // -0.0067 on y and z, and the torso -0.004 on z.
            transform.localPosition = transform.localPosition + new Vector3(0f, shootingOffset / 2f, 0f);
            GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().armR.transform.localPosition += new Vector3(-shootingOffset / 2f, 0f, 0f);
            GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().armL.transform.localPosition += new Vector3(0f, shootingOffset / 3f, shootingOffset / 3f);
            GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().torso.transform.localPosition += new Vector3(0f, 0f, shootingOffset / 5f);

        }
    }

    /// <summary>
    /// Clears the owner's usingItem and itemUseBlock once timeBetweenShots has passed. It reads
    /// itemOwner when the wait ends and does nothing if that is null then.
    /// </summary>
    IEnumerator usingSomething() {
        yield return new WaitForSeconds(timeBetweenShots);
        if (GetComponent<ItemScript>().itemOwner != null) {
            GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().usingItem = 0;
            GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().itemUseBlock = false;
        }
    }

    /// <summary>
    /// Handles one trigger pull. itemUseBlock is set before any other check. The cooldown started
    /// with it clears it, so each unblocked owned call costs timeBetweenShots even when nothing
    /// fires. Always returns true.
    /// </summary>
    public bool Use() {
        if (GetComponent<ItemScript>().itemOwner != null
        ) {
            if (!GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().itemUseBlock) {
                GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().itemUseBlock = true;
                if (canShoot) {
                    if (needReload) {
                        // Owners tagged neither Player, Enemy nor Friend keep the target at the
                        // world origin and no fightTarget.
                        Vector3 target = new Vector3(0f, 0f, 0f);
                        GameObject fightTarget = null;
                        if (GetComponent<ItemScript>().itemOwner.transform.tag == "Player") {
                            target = GetComponent<ItemScript>().itemOwner.GetComponent<PlayerMoves>().focusSign.transform.position;
                        }
                        // Enemies and friends aim at their focus's torso, and that focus becomes
                        // fightTarget, whose visibility can show tracers from a hidden gun.
                        if (GetComponent<ItemScript>().itemOwner.transform.tag == "Enemy" || GetComponent<ItemScript>().itemOwner.transform.tag == "Friend") {
                            if (GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().focusObject != null) {
                                target = GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().focusObject.GetComponent<Movement>().torso.transform.position;
                                fightTarget = GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().focusObject;
                            } else {
                                // With no focus, the target is 5 units ahead of the owner and 2.5
                                // up.
                                target = GetComponent<ItemScript>().itemOwner.transform.position + GetComponent<ItemScript>().itemOwner.transform.forward * 5 + new Vector3(0f, 2.5f, 0f);
                            }
                        }
                        // angleToTarget is the horizontal angle between the owner's facing and the target.
                        // Shots only leave within 35 degrees of facing.
                        float angleToTarget = Vector3.Angle(GetComponent<ItemScript>().itemOwner.transform.forward, (new Vector3(target.x, GetComponent<ItemScript>().itemOwner.transform.position.y, target.z) - GetComponent<ItemScript>().itemOwner.transform.position).normalized);
                        if (ammoInMag > 0 && angleToTarget < 35f && angleToTarget > -35f) {

                            // Starts the recoil in LateUpdate; a Use that fails the checks above
                            // leaves usingItem unchanged.
                            GetComponent<ItemScript>().itemOwner.GetComponent<Movement>().usingItem = 1f;
                            GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);

                            // An enabled MeshRenderer on the first child is the gun's visibility
                            // test here, and for tracers and sparks below.
                            if (transform.GetChild(0).GetComponent<MeshRenderer>().enabled) {
                                if (muzzleFlash != null) {
                                    Instantiate(muzzleFlash, transform.position + transform.TransformDirection(gunTip) + transform.TransformDirection(new Vector3(1, 0, 0)), transform.rotation);
                                }
                            }
                            // Sound sphere 1 unit below the muzzle, at world-aligned rotation,
                            // scaled to soundSize on all axes.
                            Instantiate(Ctrl.GetComponent<Database>().soundSpherePrefab, transform.position + transform.TransformDirection(gunTip) + new Vector3(0f, -1f, 0f), Quaternion.Euler(0f, 0f, 0f)).transform.localScale = new Vector3(soundSize, soundSize, soundSize);
                            ammoInMag -= 1;
                            // This spawn depends on whether muzzleFlash is set, not on whether the
                            // gun is visible.
                            if (muzzleFlash != null) {
                                Instantiate(Ctrl.GetComponent<Database>().fastNightZonePrefab, transform.position + transform.TransformDirection(gunTip) + new Vector3(0f, -1f, 0f), Quaternion.Euler(0f, 0f, 0f));
                            }
                            // One pass per ray; the ammo, sound and flash above are spent once for
                            // all of them.
                            for (int i = 0; i <= shotsAtOnce - 1; i++) {
                                // Layer mask for the ray: Enemy owners use enemyShootExLayers,
                                // Friend owners friendSeeExLayers, and every other owner
                                // playerShootExLayers.
                                LayerMask shootLayerMask = Ctrl.GetComponent<Database>().playerShootExLayers;
                                if (GetComponent<ItemScript>().itemOwner.transform.tag != "Player") {
                                    if (GetComponent<ItemScript>().itemOwner.transform.tag == "Enemy") {
                                        shootLayerMask = Ctrl.GetComponent<Database>().enemyShootExLayers;
                                    }
                                    if (GetComponent<ItemScript>().itemOwner.transform.tag == "Friend") {
                                        shootLayerMask = Ctrl.GetComponent<Database>().friendSeeExLayers;
                                    }
                                }
                                // The jitter is added to target itself, so it builds up across
                                // rays. With inaccuracy 0.5, the third ray's target can be up to
                                // 1.5 off on each axis. target also sets the miss tracer's
                                // direction.
                                target += new Vector3(Random.Range(-inaccuracy, inaccuracy), Random.Range(-inaccuracy, inaccuracy), Random.Range(-inaccuracy, inaccuracy));
                                RaycastHit hit;
                                // Ray from the muzzle toward the jittered target, up to range,
                                // against the chosen mask.
                                if (Physics.Raycast(transform.position + transform.TransformDirection(gunTip), Vector3.Normalize(target - (transform.position + transform.TransformDirection(gunTip))), out hit, range, shootLayerMask)) {
                                    // A hit tracer ends at the hit point and is drawn when the gun
                                    // is visible or the fight target is visible.
                                    if ((transform.GetChild(0).GetComponent<MeshRenderer>().enabled || (fightTarget != null && fightTarget.GetComponent<Movement>().isVisible))) {
                                        if (projectileLine != null) {
                                            GameObject lineObject = Instantiate(projectileLine);
                                            LineRenderer line = lineObject.GetComponent<LineRenderer>();
                                            line.SetPosition(0, transform.position + transform.TransformDirection(gunTip));
                                            line.SetPosition(1, hit.point);
                                        }
                                    }
                                    // Launchers skip all damage and tracer handling; their throw
                                    // is below.
                                    if (GetComponent<ItemScript>().itemType != "launcher") {
                                        // Only three pairs deal damage: Player on Enemy or NPC,
                                        // Enemy on Player or Friend, and Friend on Enemy. Any
                                        // other hit, including an Enemy hitting an Enemy, takes
                                        // the sparks branch.
                                        if ((hit.transform.root.tag == "Enemy" || hit.transform.root.tag == "NPC") && GetComponent<ItemScript>().itemOwner.transform.tag == "Player") {

                                            // A target whose rolling exceeds 0.2 takes nothing
                                            // from this ray: no damage, effects or push. It gets
                                            // no sparks either, since this branch was already
                                            // chosen.
                                            if (hit.transform.root.GetComponent<Movement>().rolling <= 0.2f) {
                                                float randomMulti = Random.Range(0.8f, 1.2f);
                                                float currentDamage = damage * randomMulti;
                                                float pointsCoefficient = 0.5f;
                                                // Damage scales by hitbox tag: head uses headDamage,
                                                // torso half of damage, limb a quarter, and any
                                                // other collider full damage, each times 0.8 to 1.2.
                                                // With damage 40, a limb hit deals 8 to 12.
                                                if (hit.transform.tag == "HitBoxHead") {
                                                    currentDamage = headDamage * randomMulti;
                                                    pointsCoefficient = 0.8f;
                                                }
                                                if (hit.transform.tag == "HitBoxTorso") {
                                                    currentDamage = damage / 2f * randomMulti;
                                                    pointsCoefficient = 0.5f;
                                                }
                                                if (hit.transform.tag == "HitBoxLimb") {
                                                    currentDamage = damage / 4f * randomMulti;
                                                    pointsCoefficient = 0.5f;
                                                }

                                                // Damage lands before the kill test, so the hit that
                                                // takes hp to 0 or below scores. pointsChecked lets
                                                // each target score once. AddPoints gets points,
                                                // points times 0.8 for a head kill or 0.5 otherwise,
                                                // then 1, and a spot 4 units above the target. With
                                                // 100 points, a head kill passes 80 as the second
                                                // argument.
                                                hit.transform.root.GetComponent<Movement>().hp -= currentDamage;
                                                if (!hit.transform.root.GetComponent<Movement>().pointsChecked) {
                                                    if (hit.transform.root.GetComponent<Movement>().hp <= 0) {
                                                        Ctrl.GetComponent<Database>().AddPoints(hit.transform.root.GetComponent<Movement>().points, hit.transform.root.GetComponent<Movement>().points * pointsCoefficient, 1f, hit.transform.root.transform.position + new Vector3(0f, 4, 0));
                                                        hit.transform.root.GetComponent<Movement>().pointsChecked = true;
                                                    }
                                                }
                                                // Blood faces into the surface and smoke out of it.
                                                Instantiate(Ctrl.GetComponent<Database>().bloodEffect, hit.point, Quaternion.LookRotation(-hit.normal));
                                                Instantiate(hitSmoke, hit.point, Quaternion.LookRotation(hit.normal));
                                                if (hit.transform.root.GetComponent<Movement>()) {
                                                    hit.transform.root.GetComponent<Movement>().CheckHealth();
                                                }
                                                // The hit Rigidbody takes an impulse of power,
                                                // pushing into the surface at the hit point.
                                                if (hit.transform.GetComponent<Rigidbody>()) {
                                                    hit.transform.GetComponent<Rigidbody>().AddForceAtPosition(-hit.normal * power, hit.point, ForceMode.Impulse);
                                                }
                                                // Blood is sprayed opposite the owner's facing.
                                                hit.transform.root.GetComponent<Movement>().BloodSpill(bloodSize, 1, -GetComponent<ItemScript>().itemOwner.transform.forward);
                                                // A target still alive after the hit starts
                                                // investigating the shooter's position, NPCs with
                                                // hitToEnemy set turn into enemies, and enemySpy is
                                                // cleared. This needs EnemyMoves on the target's
                                                // root.
                                                if (hit.transform.root.GetComponent<Movement>().hp > 0) {
                                                    hit.transform.root.GetComponent<EnemyMoves>().StartInvestigating(GetComponent<ItemScript>().itemOwner.transform.position);
                                                    if (hit.transform.root.GetComponent<EnemyMoves>().hitToEnemy) {
                                                        if (hit.transform.root.tag == "NPC") {
                                                            hit.transform.root.GetComponent<EnemyMoves>().TransformIntoEnemy();
                                                        }
                                                    }
                                                    hit.transform.root.GetComponent<EnemyMoves>().enemySpy = false;
                                                }
                                            }
                                        } else if ((hit.transform.root.tag == "Player" || hit.transform.root.tag == "Friend") && GetComponent<ItemScript>().itemOwner.transform.tag == "Enemy") {
                                            // Enemy fire on the Player or a friend deals the same
                                            // hitbox damage and effects, but scores no points.
                                            if (hit.transform.root.GetComponent<Movement>().rolling <= 0.2f) {
                                                float randomMulti = Random.Range(0.8f, 1.2f);
                                                float currentDamage = damage * randomMulti;
                                                if (hit.transform.tag == "HitBoxHead") {
                                                    currentDamage = headDamage * randomMulti;
                                                }
                                                if (hit.transform.tag == "HitBoxTorso") {
                                                    currentDamage = damage / 2f * randomMulti;
                                                }
                                                if (hit.transform.tag == "HitBoxLimb") {
                                                    currentDamage = damage / 4f * randomMulti;
                                                }
                                                hit.transform.root.GetComponent<Movement>().hp -= currentDamage;
                                                Instantiate(Ctrl.GetComponent<Database>().bloodEffect, hit.point, Quaternion.LookRotation(-hit.normal));
                                                Instantiate(hitSmoke, hit.point, Quaternion.LookRotation(hit.normal));
                                                if (hit.transform.root.GetComponent<Movement>()) {
                                                    hit.transform.root.GetComponent<Movement>().CheckHealth();
                                                }
                                                if (hit.transform.GetComponent<Rigidbody>()) {
                                                    hit.transform.GetComponent<Rigidbody>().AddForceAtPosition(-hit.normal * power, hit.point, ForceMode.Impulse);
                                                }
                                                hit.transform.root.GetComponent<Movement>().BloodSpill(bloodSize, 1, -GetComponent<ItemScript>().itemOwner.transform.forward);
                                                // Only a root with EnemyMoves reacts, by
                                                // investigating the shooter's position while it
                                                // lives.
                                                if (hit.transform.root.GetComponent<EnemyMoves>()) {
                                                    if (hit.transform.root.GetComponent<Movement>().hp > 0) {
                                                        hit.transform.root.GetComponent<EnemyMoves>().StartInvestigating(GetComponent<ItemScript>().itemOwner.transform.position);
                                                    }
                                                }

                                            }
                                        } else if (hit.transform.root.tag == "Enemy" && GetComponent<ItemScript>().itemOwner.transform.tag == "Friend") {
                                            // Friend fire on an enemy uses the same hitbox scaling
                                            // and effects.
                                            if (hit.transform.root.GetComponent<Movement>().rolling <= 0.2f) {
                                                float randomMulti = Random.Range(0.8f, 1.2f);
                                                float currentDamage = damage * randomMulti;
                                                if (hit.transform.tag == "HitBoxHead") {
                                                    currentDamage = headDamage * randomMulti;
                                                }
                                                if (hit.transform.tag == "HitBoxTorso") {
                                                    currentDamage = damage / 2f * randomMulti;
                                                }
                                                if (hit.transform.tag == "HitBoxLimb") {
                                                    currentDamage = damage / 4f * randomMulti;
                                                }
                                                hit.transform.root.GetComponent<Movement>().hp -= currentDamage;
                                                // A kill scores once, like the player's, with 0.2 of
                                                // the points and 0 as the third argument.
                                                if (hit.transform.root.GetComponent<Movement>().hp <= 0 && !hit.transform.root.GetComponent<Movement>().pointsChecked) {
                                                    Ctrl.GetComponent<Database>().AddPoints(hit.transform.root.GetComponent<Movement>().points, hit.transform.root.GetComponent<Movement>().points * 0.2f, 0f, hit.transform.root.transform.position + new Vector3(0f, 4, 0));
                                                    hit.transform.root.GetComponent<Movement>().pointsChecked = true;
                                                }
                                                Instantiate(Ctrl.GetComponent<Database>().bloodEffect, hit.point, Quaternion.LookRotation(-hit.normal));
                                                Instantiate(hitSmoke, hit.point, Quaternion.LookRotation(hit.normal));
                                                if (hit.transform.root.GetComponent<Movement>()) {
                                                    hit.transform.root.GetComponent<Movement>().CheckHealth();
                                                }
                                                if (hit.transform.GetComponent<Rigidbody>()) {
                                                    hit.transform.GetComponent<Rigidbody>().AddForceAtPosition(-hit.normal * power, hit.point, ForceMode.Impulse);
                                                }
                                                hit.transform.root.GetComponent<Movement>().BloodSpill(bloodSize, 1, -GetComponent<ItemScript>().itemOwner.transform.forward);
                                                // A surviving enemy starts investigating the
                                                // friend's position.
                                                if (hit.transform.root.GetComponent<Movement>().hp > 0) {
                                                    hit.transform.root.GetComponent<EnemyMoves>().StartInvestigating(GetComponent<ItemScript>().itemOwner.transform.position);
                                                }
                                            }
                                        } else if (transform.GetChild(0).GetComponent<MeshRenderer>().enabled) {
                                            // Hits that deal no damage show sparks, push and smoke
                                            // only while the gun is visible; otherwise nothing
                                            // happens.
                                            Instantiate(sparksEffect, hit.point, Quaternion.LookRotation(hit.normal));
                                            if (hit.transform.GetComponent<Rigidbody>()) {
                                                hit.transform.GetComponent<Rigidbody>().AddForceAtPosition(-hit.normal * power, hit.point, ForceMode.Impulse);
                                            }
                                            Instantiate(hitSmoke, hit.point, Quaternion.LookRotation(hit.normal));
                                            // A BulletCatcher on the hit object is handed the hit
                                            // point and normal.
                                            if (hit.transform.GetComponent<BulletCatcher>()) {
                                                hit.transform.GetComponent<BulletCatcher>().addBullet(hit.point, hit.normal);
                                            }
                                        }
                                    }
                                } else {
                                    // On a miss, non-launchers draw a tracer only when the gun is
                                    // visible.
                                    if (GetComponent<ItemScript>().itemType != "launcher") {
                                        if (transform.GetChild(0).GetComponent<MeshRenderer>().enabled) {
                                            if (projectileLine != null) {
                                                GameObject lineObject = Instantiate(projectileLine);
                                                LineRenderer line = lineObject.GetComponent<LineRenderer>();
                                                line.SetPosition(0, transform.position + transform.TransformDirection(gunTip));
                                                // The miss tracer ends range units from the gun's
                                                // position, not the muzzle, toward the jittered
                                                // target.
                                                line.SetPosition(1, transform.position + Vector3.Normalize(target - transform.position) * range);
                                            }
                                        }
                                    }
                                }
                                // A launcher throws one launchedItem per pellet, whatever the ray
                                // hit. It starts 0.2 ahead of the tip, moving along forward plus
                                // 0.8 up, normalized. That is about 39 degrees above the owner's
                                // facing, at impulse launchedItemPower.
                                if (GetComponent<ItemScript>().itemType == "launcher") {
                                    if (GetComponent<ItemScript>().itemOwner != null) {
                                        GameObject owner = GetComponent<ItemScript>().itemOwner;
                                        GameObject launched = Instantiate(launchedItem, transform.position + transform.TransformDirection(gunTip) + owner.transform.forward * 0.2f, transform.rotation);
                                        // Kinematic bodies ignore forces, so this must be cleared
                                        // before the impulse.
                                        launched.GetComponent<Rigidbody>().isKinematic = false;
                                        launched.GetComponent<Rigidbody>().AddForce((owner.transform.forward + owner.transform.up * 0.8f).normalized * launchedItemPower, ForceMode.Impulse);
                                    }
                                }
                            }
                        }
                    }
                }
                // Started only by the call that set the block, even a failed one, so the block
                // lifts timeBetweenShots after it was set.
                StartCoroutine(usingSomething());
            }
        }
        return true;
    }
}
