/*
 * Runs one non-player character as a state machine keyed by the string mainState, working through
 * the sibling Movement component that owns the NavMeshAgent, health, weapon slots and animation
 * flags. Each frame, CheckSeeHear raycasts toward targets and dead friends, ToggleMainStates turns
 * the alarmed, seeing and checked flags into a state, and the per-state blocks in Update set the
 * agent's destination, focus and attacks. Coroutines handle waypoint pauses, last-position
 * searches and the delay before a sighting raises the alarm. They share the waiting flag with
 * Update so that patrol logic does not restart while one is pending. Start must run before any of
 * this, because it resolves Ctrl, Player, the Movement reference and the target and friend lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Besides the AI, it keeps the player's PlayerMoves highlight fields and the floating status text
/// up to date for this character.
/// </summary>
public class EnemyMoves : MonoBehaviour
{
    /// <summary>
    /// Found by name in Start. GoNextWaypoint does nothing unless this object's Database has at
    /// least one entry in EnemyWaypoints.
    /// </summary>
    GameObject Ctrl;
    /// <summary>
    /// Filled once in Start from tags and scanned every frame by CheckSeeHear. Each entry needs a
    /// Movement whose head and torso are set.
    /// </summary>
    public List<GameObject> CurrentTargets;
    /// <summary>
    /// The closest target accepted by the latest scan. It is not cleared when the target is lost,
    /// so states that run later still aim at it.
    /// </summary>
    public GameObject currentTarget;
    /// <summary>
    /// Living allies. Dead ones move to CurrentBodies, and both lists are emptied once this
    /// character is alarmed.
    /// </summary>
    public List<GameObject> CurrentFriends;
    public List<GameObject> CurrentBodies;

    /// <summary>
    /// Found by tag in Start. CheckForPlayer writes highlight fields on its PlayerMoves component.
    /// </summary>
    public GameObject Player;
    /// <summary>
    /// Almost every action goes through this component: the agent, running and crouching flags,
    /// item use and hp.
    /// </summary>
    Movement mMent;

    [Header("Statistics")]
    public float maxSight = 20;
    /// <summary>
    /// Largest allowed vertical gap between this head and the point looked at.
    /// </summary>
    public float maxHeightSight = 20;
    /// <summary>
    /// Half-angle of the view cone in degrees. With 85, a target is visible only within 85 degrees
    /// of forward on either side.
    /// </summary>
    public float maxAngleSight = 85;
    //enemy
    public float fireFrequency = 300;
    /// <summary>
    /// Uses the same kind of roll for unarmed hits. With 320, 29 of the 350 outcomes allow a swing.
    /// </summary>
    public float meleeHitFrequency = 320;
    //civilian
    public float timeToRecognize = 1;
    //myrmidon
    public float rollFrequency = 1;

    public float scaredHP = 10;
    /// <summary>
    /// The random pause is drawn from 1 to 15 seconds.
    /// </summary>
    public float waypointTimeSpend = -1; //-1 is random time

    [Header("AI")]
    public List<GameObject> waypoints;
    /// <summary>
    /// When true, GoNextWaypoint picks any index at random instead of cycling, and waypointCurrent
    /// stays where it is.
    /// </summary>
    public bool travelRandom;
    /// <summary>
    /// Index of the next waypoint to head for. It is advanced right after being used, so the
    /// waypoint just targeted sits one index back, wrapping to the end.
    /// </summary>
    public int waypointCurrent = 0;
    /// <summary>
    /// Keeps the agent from walking toward targets or the last seen position. In
    /// CheckTargetLastPosition it turns toward the position and stops instead.
    /// </summary>
    public bool holdPosition = false;
    /// <summary>
    /// In ActivePatrol, following this object at a stopping distance of 6 takes priority over
    /// waypoints.
    /// </summary>
    public GameObject followFriend = null;       //player only
    public bool hitToEnemy = false;              //player only
    /// <summary>
    /// An NPC with this set is retagged as an Enemy as soon as it becomes alarmed.
    /// </summary>
    public bool alarmedToEnemy = false;          //player only
    /// <summary>
    /// A spy never attacks in EngageTarget, walks rather than runs to the last known position, and
    /// shows no status mark.
    /// </summary>
    public bool enemySpy = false;                //player only

    [Header("States of Mind")]
    public string mainState = "EasyPatrol";

    /// <summary>
    /// 0 lets the state blocks choose a destination. 1 means an arrival coroutine is pending, so
    /// the block must not start another.
    /// </summary>
    public int waiting = 0;
    /// <summary>
    /// This class only ever sets this to true: through StartInvestigating, a body sighting or
    /// WaitForBeingAlarmed.
    /// </summary>
    public bool alarmed = false;
    public bool seeingTarget = false;
    public bool targetSeen = false;
    /// <summary>
    /// Starts as a far-away placeholder. It is overwritten whenever a target is seen or an
    /// investigation starts.
    /// </summary>
    public Vector3 latestTargetPosition = new Vector3(1000, 1000, 1000);
    public Vector3 latestTargetDirection = new Vector3(1000, 1000, 1000);
    /// <summary>
    /// While alarmed and not seeing anyone, false sends the character to CheckTargetLastPosition
    /// and true sends it to ActivePatrol.
    /// </summary>
    public bool latestTargetPositionChecked;
    /// <summary>
    /// Strafe direction chosen on entering EngageTarget. Each component lies in -1..1, so the
    /// sidestep offset (twice this vector) reaches up to about 2.8 units.
    /// </summary>
    Vector2 randomSide = new Vector2(1, 0);
    float randomRotationCheck;
    /// <summary>
    /// Refreshed by CheckDestinationReached and true within 1 unit of the agent's destination.
    /// </summary>
    public bool reachedDestination = false;
    /// <summary>
    /// Overrides every other state choice with RunAway.
    /// </summary>
    public bool scared = false;
    /// <summary>
    /// Makes RunAway pick its escape point only once.
    /// </summary>
    public bool escapePointSelected = false;

    public GameObject statusIcon;
    /// <summary>
    /// Pulse phase for StatusIcon: 1 while the canvas grows, 2 while it shrinks.
    /// </summary>
    public int statusIconSide = 1;
    public bool statusIconShowing = false;

    /// <summary>
    /// Records that the left-arm physics of this corpse has been changed for being held, so the
    /// change and its reversal each happen once.
    /// </summary>
    bool heldChecked = false;

    /// <summary>
    /// Ctrl, Player and mMent must be assigned before AddTargetsAndFriends (which reads Player) and
    /// GoNextWaypoint (which reads Ctrl and mMent).
    /// </summary>
    void Start()
    {
        Ctrl = GameObject.Find("Ctrl");
        Player = GameObject.FindGameObjectWithTag("Player");
        mMent = GetComponent<Movement>();
        AddTargetsAndFriends();
        GoNextWaypoint(false);

        statusIconSide = 1;
    }

    /// <summary>
    /// Order each frame: player highlight, then for a living character the friend pruning, squad
    /// conversion, job release, and (when not mid-swing) perception, state choice, state behaviour
    /// and reachability. UIShow runs in every case.
    /// </summary>
    void Update()
    {
        //Player

        if (transform.tag == "Enemy" || transform.tag == "NPC")
            CheckForPlayer();

        //NPC

        if (mMent.hp > 0)
        {
            if (CurrentFriends.Count > 0)
                CheckFriends();

            // Squad members with alarmedToEnemy switch sides once alarmed. This runs every frame
            // the condition holds.
            if (transform.tag == "NPC" && alarmedToEnemy && alarmed) //for player squad
                TransformIntoEnemy();

            // Clearing the JobObject's user frees it for others when this character fights or is
            // alarmed.
            if (mMent.meleeAttacking > 0 || alarmed)
            {
                if (mMent.activatedJob != null)
                {
                    mMent.activatedJob.GetComponent<JobObject>().user = null;
                    mMent.activatedJob = null;
                }
            }
            // While a melee attack plays, the whole decision block is skipped, so the destination
            // and focus stay as they were.
            if (mMent.meleeAttacking <= 0)
            {
                CheckSeeHear();
                ToggleMainStates();
                // Restarts an animation layer each frame unless the agent is crossing a link.
                CheckOffMeshLink();


                //Patrol

                //if is patrolling
                if (mainState == "EasyPatrol")
                {
                    // Setting waiting to 1 on arrival stops this block from starting a new
                    // WaitInWaypoint on every frame spent at the waypoint.
                    if (waiting == 0)
                    {
                        mMent.agent.stoppingDistance = 1;
                        mMent.focusObject = null;
                        CheckDestinationReached();
                        //if it reached cur waypoint destination, go to next one
                        if (reachedDestination)
                        {
                            waiting = 1;
                            if (waypointTimeSpend != -1)
                                StartCoroutine(WaitInWaypoint(waypointTimeSpend));
                            else
                                StartCoroutine(WaitInWaypoint(Random.Range(1f, 15f)));
                        }
                    }
                }

                //if saw target
                if (mainState == "RecognizeTarget")
                {
                    // NPCs keep walking while they recognise a target. Others stop, clear their
                    // path and face the target until the alarm delay ends or the target is lost.
                    if (currentTarget != null)
                    {
                        if (transform.tag != "NPC")
                        {
                            waiting = 0;
                            mMent.focusObject = currentTarget;
                            mMent.agent.isStopped = true;
                            mMent.agent.ResetPath();
                        }
                    }
                }

                //Enemies only
                //if is patrolling and not targeted
                if (mainState == "ActivePatrol")
                {
                    // Following a friend replaces waypoint travel, and the agent halts 6 units
                    // short of the friend.
                    if (followFriend != null)
                    {
                        mMent.agent.destination = followFriend.transform.position;
                        mMent.agent.stoppingDistance = 6;
                    }
                    else if (waiting == 0)
                    {
                        mMent.agent.stoppingDistance = 1;
                        mMent.focusObject = null;
                        CheckDestinationReached();
                        //if it reached cur waypoint destination, go to next one
                        if (reachedDestination)
                        {
                            // Unlike EasyPatrol there is no pause. GoNextWaypoint sets waiting
                            // back to 0 when the database list is not empty, so the next waypoint
                            // is chosen at once.
                            waiting = 1;
                            GoNextWaypoint(false);
                        }
                    }
                }

                //if target disappeared
                if (mainState == "CheckTargetLastPosition")
                {
                    if (waiting == 0)
                    {
                        mMent.focusObject = null;
                        mMent.agent.stoppingDistance = 1;
                        //1 set destination to lastknown, run
                        NavMeshHit hit;
                        // Snaps the remembered point to the closest NavMesh position within 10
                        // units before it is used as the destination.
                        NavMesh.SamplePosition(latestTargetPosition, out hit, 10, NavMesh.AllAreas);
                        // Assigning a destination requires the agent to be placed on the NavMesh.
                        if (mMent.agent.isOnNavMesh)
                            mMent.agent.destination = hit.position;
                        if (holdPosition == false)
                        {
                            if (enemySpy)
                                mMent.running = 0;
                            else
                                mMent.running = 1;
                        }
                        else
                        {
                            // Holding position means standing still and turning toward the last
                            // known point. The arrival check below then succeeds only if the
                            // character is already within 1 unit of it.
                            mMent.running = 0;
                            mMent.RotateTo(latestTargetPosition, 1);
                            mMent.agent.isStopped = true;
                        }
                        CheckDestinationReached();
                        //if it reached cur waypoint destination, start search
                        if (reachedDestination)
                        {
                            // The search lasts 10 to 15 seconds, split into two random legs by
                            // SearchInWaypoint.
                            waiting = 1;
                            StartCoroutine(SearchInWaypoint(Random.Range(10f, 15f)));
                        }
                    }
                }

                //if is engaging targets
                if (mainState == "EngageTarget")
                {
                    // Attacks run only when the character is not rolling, reloading, swinging or
                    // spying. Otherwise it keeps facing the target with a stopping distance of 13.
                    if (mMent.rolling == 0 && mMent.reloading == 0 && mMent.meleeAttacking <= 0 && !enemySpy)
                    {
                        // Picks and activates a usable slot and may start a reload. A null result
                        // means fighting unarmed.
                        GameObject gun = gunInHands();
                        if (gun != null)
                        {
                            //gun logic
                            if (gun.GetComponent<GunItemScript>())
                            {
                                // Ranged branch. The destination is set again every frame to the
                                // current position plus twice randomSide, so the agent keeps
                                // sidestepping the same way while shooting.
                                mMent.agent.stoppingDistance = 1;
                                mMent.focusObject = currentTarget;
                                waiting = 0;
                                if (!holdPosition)
                                {
                                    mMent.agent.destination = transform.position + (2 * new Vector3(randomSide.x, 0, randomSide.y));
                                }
                                mMent.running = 0;

                                // The integer overload returns 0 to 349, and that one roll drives
                                // both the shot and the dodge.
                                float rand = Random.Range(0, 350);
                                // The hp check lets the character keep shooting a downed target
                                // until its hp drops to -20 or lower.
                                if (rand > fireFrequency && currentTarget.GetComponent<Movement>().hp > -20)
                                {
                                    mMent.TryToUseItem();
                                }

                                if (rand < rollFrequency)
                                {
                                    // Forward is flattened to the ground plane, so the roll never
                                    // points up or down.
                                    Vector3 vec = new Vector3(transform.forward.x, 0, transform.forward.z);
                                    mMent.DoRoll(vec, false);
                                }

                            }
                            else if (gun.GetComponent<WeaponItemScript>())
                            {
                                // Melee-weapon branch. It closes to 2.5 units and swings on every
                                // frame the target is under 3 units away, with no random gate.
                                mMent.agent.stoppingDistance = 2.5f;
                                mMent.focusObject = currentTarget;
                                waiting = 0;

                                if (!holdPosition)
                                {
                                    mMent.agent.destination = mMent.focusObject.transform.position;
                                    mMent.running = 1;
                                }
                                else
                                {
                                    mMent.running = 0;
                                }
                                if (Vector3.Distance(transform.position, mMent.focusObject.transform.position) < 3)
                                {
                                    mMent.TryToUseItem();
                                }
                            }
                        }
                        else
                        {
                            // Unarmed branch. It chases like the melee-weapon branch, but a punch
                            // also needs a living target, neither side on a link or mid-swing, and
                            // a roll above meleeHitFrequency.
                            mMent.agent.stoppingDistance = 2.5f;
                            mMent.focusObject = currentTarget;
                            waiting = 0;
                            if (!holdPosition)
                            {
                                mMent.agent.destination = mMent.focusObject.transform.position;
                                mMent.running = 1;
                            }
                            else
                            {
                                mMent.running = 0;
                            }
                            if (Vector3.Distance(transform.position, mMent.focusObject.transform.position) < 3 && mMent.focusObject.GetComponent<Movement>().hp > 0 && mMent.focusObject.GetComponent<Movement>().agent.isOnOffMeshLink == false && mMent.focusObject.GetComponent<Movement>().meleeAttacking <= 0 && mMent.meleeAttacking <= 0 && mMent.agent.isOnOffMeshLink == false && Random.Range(0, 350) > meleeHitFrequency)
                            {
                                mMent.TryToUseItem();
                            }

                        }

                    }
                    else
                    {
                        mMent.agent.stoppingDistance = 13;
                        mMent.focusObject = currentTarget;
                    }
                }

                //if wants to escape
                if (mainState == "RunAway")
                {
                    // Fleeing always clears the focus and restarts the agent, which undoes any
                    // stop set by RecognizeTarget.
                    mMent.agent.stoppingDistance = 1;
                    mMent.focusObject = null;
                    mMent.agent.isStopped = false;

                    if (escapePointSelected == false)
                    {
                        NavMeshHit hit;
                        // The escape point is a random offset of up to 100 units on each axis,
                        // snapped to the NavMesh within 300 units.
                        NavMesh.SamplePosition(transform.position + new Vector3(Random.Range(-100f, 100f), 0, Random.Range(-100f, 100f)), out hit, 300, NavMesh.AllAreas);
                        if (mMent.agent.isOnNavMesh)
                            mMent.agent.destination = hit.position;
                        escapePointSelected = true;
                        waypoints.Clear();
                    }
                    //if it reached cur destination run away
                    mMent.running = 1;
                    CheckDestinationReached();
                    if (reachedDestination)
                    {
                        waiting = 1;
                        StartCoroutine(WaitInWaypoint(1000));
                    }
                    // Weapons are put away. The character crouches only when both forward and side
                    // speeds are within 0.1 of zero.
                    mMent.slotActive = 0;
                    if (mMent.curSpeed > 0.1f || mMent.curSpeed < -0.1f || mMent.curSpeedSide > 0.1f || mMent.curSpeedSide < -0.1f)
                    {
                        mMent.crouching = 0;
                    }
                    else
                    {
                        mMent.crouching = 1;
                    }
                }

                // A partial path means the destination cannot be fully reached. Marking the
                // position as checked moves an alarmed, unseeing character on to ActivePatrol.
                NavMeshPath path = new NavMeshPath();
                mMent.agent.CalculatePath(mMent.agent.destination, path);
                if (path.status == NavMeshPathStatus.PathPartial)
                {
                    waiting = 1;
                    latestTargetPositionChecked = true;
                }
            }


            // An active job forces slot 0 every frame.
            if (mMent.activatedJob != null)
            {
                mMent.slotActive = 0;
            }
        }
        else
        {
            // A dead character gives up its job so another can claim it.
            if (mMent.activatedJob != null)
            {
                mMent.activatedJob.GetComponent<JobObject>().user = null;
                mMent.activatedJob = null;
            }
        }
        UIShow();
    }

    /// <summary>
    /// Enemy and NPC characters target the Player and every Friend, and befriend every Enemy and
    /// NPC (themselves included). Friends target every Enemy and NPC, and other tags add nothing.
    /// </summary>
    void AddTargetsAndFriends()
    {
        if (transform.tag == "Enemy" || transform.tag == "NPC")
        {
            CurrentTargets.Add(Player);
            foreach (GameObject target in GameObject.FindGameObjectsWithTag("Friend")) { CurrentTargets.Add(target); }
            foreach (GameObject friend in GameObject.FindGameObjectsWithTag("Enemy")) { CurrentFriends.Add(friend); }
            foreach (GameObject friend in GameObject.FindGameObjectsWithTag("NPC")) { CurrentFriends.Add(friend); }
        }
        if (transform.tag == "Friend")
        {
            foreach (GameObject target in GameObject.FindGameObjectsWithTag("Enemy")) { CurrentTargets.Add(target); }
            foreach (GameObject target in GameObject.FindGameObjectsWithTag("NPC")) { CurrentTargets.Add(target); }
        }
    }

    /// <summary>
    /// Moves dead allies into CurrentBodies, where CheckSeeHear looks for them and can start an
    /// investigation.
    /// </summary>
    void CheckFriends()
    {
        for (int i = 0; i < CurrentFriends.Count; i++)
        {
            if (CurrentFriends[i].GetComponent<Movement>().hp <= 0)
            {
                CurrentBodies.Add(CurrentFriends[i]);
                CurrentFriends.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Ignored during EngageTarget. Otherwise it raises the alarm with a fresh, unchecked position,
    /// so ToggleMainStates picks CheckTargetLastPosition, and waiting ends at 0 so that block sets
    /// the destination.
    /// </summary>
    public void StartInvestigating(Vector3 targetPos)
    {
        if (mainState != "EngageTarget")
        {
            alarmed = true;
            latestTargetPosition = targetPos;
            latestTargetPositionChecked = false;
            GoNextWaypoint(false);
            waiting = 1;
            waiting = 0;
        }
    }

    /// <summary>
    /// Prefers gunSlot, then secondSlot. A gun counts as usable if its magazine is loaded, it needs
    /// no ammunition, or the stash holds its ammo type (in which case a reload starts). A non-gun
    /// item in gunSlot is returned as is, and if nothing is usable it returns null with slot 0.
    /// </summary>
    GameObject gunInHands()
    {
        if (mMent.gunSlot != null)
        {

            if (mMent.gunSlot.GetComponent<GunItemScript>())
            {

                GunItemScript gun = mMent.gunSlot.GetComponent<GunItemScript>();
                if (gun.ammoInMag > 0 || gun.canUseAmmunition == false)
                {
                    mMent.slotActive = 1;
                    return mMent.gunSlot;
                }
                else
                {
                    // ammoInStash is indexed by the gun's ammunitionType.
                    if (mMent.ammoInStash[gun.ammunitionType] > 0)
                    {
                        mMent.slotActive = 1;
                        mMent.TryToReloadGunInHands();
                        return mMent.gunSlot;
                    }
                    else
                    {
                        if (mMent.secondSlot != null && mMent.secondSlot.GetComponent<GunItemScript>())
                        {

                            GunItemScript gun2 = mMent.secondSlot.GetComponent<GunItemScript>();
                            if (gun2.ammoInMag > 0 || gun2.canUseAmmunition == false)
                            {
                                mMent.slotActive = 2;
                                return mMent.secondSlot;
                            }
                            else
                            {
                                if (mMent.ammoInStash[gun2.ammunitionType] > 0)
                                {
                                    mMent.slotActive = 2;
                                    mMent.TryToReloadGunInHands();
                                    return mMent.secondSlot;
                                }
                                else
                                {
                                    mMent.slotActive = 0;
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The first slot holds an item that is not a gun, so it is used as a melee weapon.
                mMent.slotActive = 1;
                return mMent.gunSlot;
            }
        }
        else if (mMent.secondSlot != null && mMent.secondSlot.GetComponent<GunItemScript>())
        {

            GunItemScript gun2 = mMent.secondSlot.GetComponent<GunItemScript>();
            if (gun2.ammoInMag > 0 || gun2.canUseAmmunition == false)
            {
                mMent.slotActive = 2;
                return mMent.secondSlot;
            }
            else
            {
                if (mMent.ammoInStash[gun2.ammunitionType] > 0)
                {
                    mMent.slotActive = 2;
                    mMent.TryToReloadGunInHands();
                    return mMent.secondSlot;
                }
                else
                {
                    mMent.slotActive = 0;
                    return null;
                }
            }
        }

        mMent.slotActive = 0;
        return null;
    }

    /// <summary>
    /// Replaying the Actions state on layer 3 from time 0 every frame keeps it at its start until
    /// the agent is on an off-mesh link.
    /// </summary>
    void CheckOffMeshLink()
    {
        if (mMent.agent.isOnOffMeshLink == false)
        {
            transform.GetComponent<Animator>().Play("Actions", 3, 0f);
        }
    }

    /// <summary>
    /// A corpse becomes the player's pickup highlight within 1.5 units of its torso, and a living
    /// character becomes the live highlight within 4 units. Each instance clears a field only when
    /// that field points to itself, so characters do not undo each other's highlight.
    /// </summary>
    void CheckForPlayer()
    {
        if (mMent.hp <= 0)
        {
            if (Player.GetComponent<PlayerMoves>().enemyHighlitedAlive == gameObject)
            {
                Player.GetComponent<PlayerMoves>().enemyHighlitedAlive = null;
            }
            if (Vector3.Distance(mMent.torso.transform.position, Player.transform.position) < 1.5f)
            {
                Player.GetComponent<PlayerMoves>().enemyHighlited = gameObject;
            }
            else
            {
                if (Player.GetComponent<PlayerMoves>().enemyHighlited == gameObject)
                {
                    Player.GetComponent<PlayerMoves>().enemyHighlited = null;
                }
            }
        }
        else
        {
            if (Vector3.Distance(mMent.torso.transform.position, Player.transform.position) < 4f)
            {
                Player.GetComponent<PlayerMoves>().enemyHighlitedAlive = gameObject;
            }
            else
            {
                if (Player.GetComponent<PlayerMoves>().enemyHighlitedAlive == gameObject)
                {
                    Player.GetComponent<PlayerMoves>().enemyHighlitedAlive = null;
                }
            }
        }
        // While the player holds this corpse, the left arm's collider is turned off and its mass
        // and damping are set to 100. After release, mass 1.25, drag 0 and angular drag 0.05 are
        // restored, and heldChecked makes each change happen once.
        if (mMent.hp <= 0)
        {
            if (Player.GetComponent<PlayerMoves>().enemyHeld == gameObject)
            {
                if (!heldChecked)
                {
                    mMent.armL.GetComponent<Collider>().enabled = false;
                    mMent.armL.GetComponent<Rigidbody>().mass = 100;
                    mMent.armL.GetComponent<Rigidbody>().drag = 100;
                    mMent.armL.GetComponent<Rigidbody>().angularDrag = 100;
                    heldChecked = true;
                }
            }
            else
            {
                if (heldChecked)
                {
                    mMent.armL.GetComponent<Collider>().enabled = true;
                    mMent.armL.GetComponent<Rigidbody>().mass = 1.25f;
                    mMent.armL.GetComponent<Rigidbody>().drag = 0;
                    mMent.armL.GetComponent<Rigidbody>().angularDrag = 0.05f;
                    heldChecked = false;
                }
            }
        }
    }

    /// <summary>
    /// Sets useGravity on every Rigidbody in this object and its children.
    /// </summary>
    void ToggleGravity(bool active)
    {
        foreach (Rigidbody rig in gameObject.GetComponentsInChildren<Rigidbody>())
        {
            rig.useGravity = active;
        }
    }

    /// <summary>
    /// When not alarmed, the state is EasyPatrol or RecognizeTarget. When alarmed, it is
    /// EngageTarget while a target is seen, otherwise CheckTargetLastPosition until that point is
    /// checked, then ActivePatrol. Being scared overrides all of these.
    /// </summary>
    void ToggleMainStates()
    {
        CheckSeeHear();

        if (alarmed == false)
        {
            if (seeingTarget == false)
            {
                mainState = "EasyPatrol";
            }
            else
            {
                mainState = "RecognizeTarget"; 
            }
        }
        else
        {
            // Once alarmed, the friend and body lists are emptied, so no more dead allies are
            // tracked or investigated.
            if (CurrentFriends.Count > 0)
            {
                CurrentFriends.Clear();
            }
            if (CurrentBodies.Count > 0)
            {
                CurrentBodies.Clear();
            }
            if (seeingTarget)
            {
                // The state comparisons make entry actions happen only on a transition: a new
                // strafe direction for EngageTarget, and a running move to the next waypoint for
                // ActivePatrol.
                if (mainState != "EngageTarget")
                {
                    mainState = "EngageTarget";
                    randomSide = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                }
            }
            else
            {
                if (latestTargetPositionChecked == false)
                {
                    if (mainState != "CheckTargetLastPosition")
                        mainState = "CheckTargetLastPosition";
                }
                else
                {
                    if (mainState != "ActivePatrol")
                    {
                        mainState = "ActivePatrol";
                        GoNextWaypoint(true);
                    }
                }
            }
        }
        if(scared) { mainState = "RunAway"; }

    }

    /// <summary>
    /// For each target in range, it casts rays from this head to the target's head and torso. A ray
    /// counts if it hits a collider tagged as a hitbox, within the height and angle limits. The
    /// nearest such target becomes currentTarget.
    /// </summary>
    void CheckSeeHear()
    {
        bool foundTarget = false;
        float closestDistance = 100000;
        for (int i = 0; i < CurrentTargets.Count; i++)
        {
            if (Vector3.Distance(transform.position, CurrentTargets[i].transform.position) < maxSight)
            {
                // The angle is measured from the target toward this character, so it must exceed
                // 180 minus the cone. A target straight ahead gives 180, which passes for 85
                // (limit 95). One exactly to the side gives 90, which fails.
                float targetHostAngle = Vector3.Angle((transform.position - CurrentTargets[i].transform.position).normalized, transform.forward);

                Vector3 rayOrigin = mMent.head.transform.position;
                Vector3 rayEnd1 = CurrentTargets[i].GetComponent<Movement>().head.transform.position;
                Vector3 rayEnd2 = CurrentTargets[i].GetComponent<Movement>().torso.transform.position;
                RaycastHit raycasthit;

                // Enemies and NPCs use the enemy mask, and Friends use their own.
                LayerMask layerMask = mMent.dBase.enemySeeExLayers;
                if (transform.tag == "Enemy")
                {
                    layerMask = mMent.dBase.enemySeeExLayers;
                }
                if (transform.tag == "Friend")
                {
                    layerMask = mMent.dBase.friendSeeExLayers;
                }

                if (Physics.Raycast(rayOrigin, (rayEnd1 - rayOrigin).normalized, out raycasthit, maxSight, layerMask) && Mathf.Abs(rayOrigin.y - rayEnd1.y) < maxHeightSight && targetHostAngle > 180 - maxAngleSight)
                {
                    if (raycasthit.transform.tag == "HitBoxHead" || raycasthit.transform.tag == "HitBoxTorso" || raycasthit.transform.tag == "HitBoxLimb")
                    {
                        if(closestDistance > Vector3.Distance(transform.position, CurrentTargets[i].transform.position))
                        {
                            // Living targets always qualify. A downed target with hp above -20 is
                            // accepted only while no nearer target has been found yet.
                            if (CurrentTargets[i].GetComponent<Movement>().hp > 0 || (CurrentTargets[i].GetComponent<Movement>().hp > -20 && closestDistance == 100000))
                            {
                                foundTarget = true;
                                latestTargetPosition = CurrentTargets[i].transform.position;
                                currentTarget = CurrentTargets[i];
                                closestDistance = Vector3.Distance(transform.position, CurrentTargets[i].transform.position);
                            }
                        }
                    }
                }
                if (Physics.Raycast(rayOrigin, (rayEnd2 - rayOrigin).normalized, out raycasthit, maxSight, layerMask) && Mathf.Abs(rayOrigin.y - rayEnd2.y) < maxHeightSight && targetHostAngle > 180 - maxAngleSight)
                {
                    if (raycasthit.transform.tag == "HitBoxHead" || raycasthit.transform.tag == "HitBoxTorso" || raycasthit.transform.tag == "HitBoxLimb")
                    {
                        if (closestDistance > Vector3.Distance(transform.position, CurrentTargets[i].transform.position))
                        {
                            if (CurrentTargets[i].GetComponent<Movement>().hp > 0 || (CurrentTargets[i].GetComponent<Movement>().hp > -20 && closestDistance == 100000))
                            {
                                foundTarget = true;
                                latestTargetPosition = CurrentTargets[i].transform.position;
                                currentTarget = CurrentTargets[i];
                                closestDistance = Vector3.Distance(transform.position, CurrentTargets[i].transform.position);
                            }
                        }
                    }
                }
            }
        }

        if (foundTarget)
        {
            seeingTarget = true;
            waiting = 0;
            // Every frame a target stays visible starts another delayed alarm check, and waiting
            // is reset so patrol pauses are dropped.
            StartCoroutine(WaitForBeingAlarmed(timeToRecognize));
        }
        else
        {
            seeingTarget = false;
        }


        //Check bodies for investigation
        if (transform.tag == "Enemy" | transform.tag == "NPC")
        {
            for (int i = 0; i < CurrentBodies.Count; i++)
            {
                if ((Vector3.Distance(transform.position, CurrentBodies[i].transform.position) < maxSight))
                {
                    float targetHostAngle = Vector3.Angle((transform.position - CurrentBodies[i].transform.position).normalized, transform.forward);

                    Vector3 rayOrigin = mMent.head.transform.position;
                    Vector3 rayEnd = CurrentBodies[i].GetComponent<Movement>().torso.transform.position;
                    RaycastHit raycasthit;

                    LayerMask layerMask = mMent.dBase.bodySeeExLayers;

                    if (Physics.Raycast(rayOrigin, (rayEnd - rayOrigin).normalized, out raycasthit, maxSight, layerMask) && Mathf.Abs(rayOrigin.y - rayEnd.y) < maxHeightSight && targetHostAngle > 180 - maxAngleSight &&
                        raycasthit.transform.root.transform == CurrentBodies[i].transform && alarmed == false)
                    {
                        StartInvestigating(CurrentBodies[i].transform.position);
                        alarmed = true;
                    }

                }
            }
        }
    }

    //targets recognition time
    IEnumerator WaitForBeingAlarmed(float time)
    {
        // When the delay ends, the alarm goes up only if a target is still visible and this is not
        // an NPC, so NPCs are never alarmed this way.
        yield return new WaitForSeconds(time);
        if (seeingTarget && transform.tag != "NPC")
        {
            alarmed = true;
            targetSeen = true;
        }
    }

    IEnumerator WaitInWaypoint(float waitTime)
    {

        // Claims the waypoint's JobObject. The index steps back one from waypointCurrent,
        // wrapping, so with 4 waypoints and waypointCurrent 0 it uses index 3.
        if(waypoints.Count > 0)
        {
            int ind = waypointCurrent - 1;
            if (ind == -1) { ind = waypoints.Count - 1; }
            if (waypoints[ind].GetComponent<JobObject>())
            {
                waypoints[ind].GetComponent<JobObject>().user = gameObject;
            }
        }

        yield return new WaitForSeconds(waitTime);

        if (waypoints.Count > 0)
        {
            int ind = waypointCurrent - 1;
            if (ind == -1) { ind = waypoints.Count - 1; }
            // The job is released only if Movement actually activated one.
            if (waypoints[ind].GetComponent<JobObject>() && mMent.activatedJob != null)
            {
                waypoints[ind].GetComponent<JobObject>().user = null;
                mMent.activatedJob = null;
            }
        }

        // The route resumes only if the character is still patrolling calmly and alive.
        if (mainState == "EasyPatrol" && mMent.hp > 0)
        {
            GoNextWaypoint(false);
        }
    }

    IEnumerator SearchInWaypoint(float waitTime)
    {
        // The first search leg goes to a random point up to 6 units away on each axis, snapped to
        // the NavMesh within 10 units.
        NavMeshHit hit;
        NavMesh.SamplePosition(transform.position + new Vector3(UnityEngine.Random.Range(-6f, 6f), 0, UnityEngine.Random.Range(-6f, 6f)), out hit, 10, NavMesh.AllAreas);
        if (mMent.hp > 0 && mMent.agent.isOnNavMesh)
            mMent.agent.destination = hit.position;
        mMent.running = 1;

        // For a 12-second search, each leg lasts 6 seconds.
        yield return new WaitForSeconds(waitTime / 2);

        NavMesh.SamplePosition(transform.position + new Vector3(UnityEngine.Random.Range(-6f, 6f), 0, UnityEngine.Random.Range(-6f, 6f)), out hit, 10, NavMesh.AllAreas);
        if (mMent.hp > 0 && mMent.agent.isOnNavMesh)
            mMent.agent.destination = hit.position;
        mMent.running = 1;

        yield return new WaitForSeconds(waitTime / 2);
        // When the search ends in this state, the point is marked checked and the route resumes.
        // ToggleMainStates then switches an alarmed character to ActivePatrol.
        targetSeen = false;
        if (mainState == "CheckTargetLastPosition" && mMent.hp > 0)
        {
            latestTargetPositionChecked = true;
            GoNextWaypoint(false);
        }
    }

    void GoNextWaypoint(bool run)
    {
        // Does nothing at all while the database holds no enemy waypoints, and in that case
        // waiting is left unchanged.
        if (Ctrl.GetComponent<Database>().EnemyWaypoints.Count > 0)
        {
            waiting = 0;
            if (run)
            {
                mMent.running = 1;
            }
            else
            {
                mMent.running = 0;
            }
            if (waypoints.Count > 0)
            {
                GameObject goTo = null;
                if (travelRandom)
                {
                    int rand = Random.Range(0, waypoints.Count);
                    goTo = waypoints[rand];
                }
                else
                {
                    // Cycles in order. With 3 waypoints and waypointCurrent 2, it heads for index
                    // 2 and wraps the counter to 0.
                    goTo = waypoints[waypointCurrent];
                    if (waypointCurrent == waypoints.Count - 1)
                    {
                        waypointCurrent = 0;
                    }
                    else
                    {
                        waypointCurrent += 1;
                    }

                }
                if (mMent.agent != null)
                {
                    // The destination is not changed during a melee swing or while the agent is
                    // off the NavMesh.
                    if (mMent.meleeAttacking <= 0 && mMent.agent.isOnNavMesh && goTo != null)
                        mMent.agent.destination = goTo.transform.position;
                }
            }
        }
    }

    void CheckDestinationReached()
    {
        // The squared distance is under 1 only within 1 unit, and this includes any height
        // difference between the destination and the pivot.
        if (Vector3.SqrMagnitude(mMent.agent.destination - transform.position) < 1)
        {
            reachedDestination = true;
        }
        else
        {
            reachedDestination = false;
        }
    }

    /// <summary>
    /// Writes debugging text into the Text under InfoCanvas. For an int, GetHashCode is its value,
    /// and for a bool it is 1 or 0.
    /// </summary>
    void UIShow()
    {
        StatusIcon();
        mMent.InfoCanvas.transform.GetComponentInChildren<Text>().text = mainState +
            "\nwait: " + waiting.GetHashCode() + " che: " + latestTargetPositionChecked.GetHashCode()
            + "\n\n";
    }

    /// <summary>
    /// Hides the first two children of statusIcon, then shows the chosen one and hands it to
    /// PartsLook. Passing -1 leaves both hidden.
    /// </summary>
    void StatusIconShow(int iconNum)
    {
        statusIconShowing = true;
        for (int i = 0; i < 2; i++)
        {
            statusIcon.transform.GetChild(i).gameObject.SetActive(false);
        }

        if (iconNum != -1)
        {
            statusIcon.GetComponent<PartsLook>().Plane = statusIcon.transform.GetChild(iconNum).gameObject;
            statusIcon.transform.GetChild(iconNum).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Pulses upCanvas by fixed steps each frame: it grows by 0.05 up to 1.5 (about 10 frames),
    /// then shrinks by 0.025 back to 1 (about 20 frames).
    /// </summary>
    void StatusIcon()
    {
        if (mMent.hp > 0)
        {
            if (statusIconSide == 1)
            {
                if(mMent.upCanvas.transform.localScale.x <= 1.45f)
                {
                    mMent.upCanvas.transform.localScale += new Vector3(0.05f, 0.05f, 0.05f);
                }
                else
                {
                    mMent.upCanvas.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    statusIconSide = 2;
                }
            }
            else if (statusIconSide == 2)
            {
                if (mMent.upCanvas.transform.localScale.x >= 1.025f)
                {
                    mMent.upCanvas.transform.localScale -= new Vector3(0.025f, 0.025f, 0.025f);
                }
                else
                {
                    mMent.upCanvas.transform.localScale = new Vector3(1, 1, 1);
                    statusIconSide = 1;
                }
            }

            // Shows "!" while engaging and "?" while recognising or checking. Spies and the dead
            // show nothing.
            if (mainState == "EngageTarget")
            {
                if (!enemySpy)
                {
                    mMent.upCanvas.GetComponent<TextMesh>().text = "!";
                }
                else
                {
                    mMent.upCanvas.GetComponent<TextMesh>().text = "";
                }
            }
            else if (mainState == "RecognizeTarget" || mainState == "CheckTargetLastPosition" || mainState == "Investigating")
            {
                if (!enemySpy)
                {
                    mMent.upCanvas.GetComponent<TextMesh>().text = "?";
                }
                else
                {
                    mMent.upCanvas.GetComponent<TextMesh>().text = "";
                }
            }
            else
            {
                mMent.upCanvas.GetComponent<TextMesh>().text = "";
            }
        }
        else
        {
            mMent.upCanvas.GetComponent<TextMesh>().text = "";
        }
    }

    /// <summary>
    /// Retags the character and moves it and every descendant, including inactive ones, to the
    /// Enemy layer. Its own target and friend lists, built in Start, stay as they are.
    /// </summary>
    public void TransformIntoEnemy()
    {
        transform.tag = "Enemy";
        gameObject.layer = LayerMask.NameToLayer("Enemy");
        foreach (Transform child in gameObject.GetComponentsInChildren(typeof(Transform), true))
        {
            child.gameObject.layer = LayerMask.NameToLayer("Enemy");
        }
    }
}
