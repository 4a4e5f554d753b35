/*
 * Drives one humanoid character: a NavMeshAgent moves it, and each frame the component turns agent
 * velocity, off-mesh-link crossings, item slots and health into Animator floats, layer weights,
 * speed, facing, shadow placement, visibility and colour. The same component serves the player and
 * other characters, and the tag decides where the PlayerMoves reference comes from, which speed
 * caps apply and whether the HUD text is rebuilt. Timed actions (roll, melee, weapon swing,
 * reload) set a state float such as rolling or meleeAttacking, which blocks other actions and
 * feeds the Animator, and then start a coroutine that clears it. Melee runs from the attacker's
 * component, which writes the target's Movement fields and sets its hp below zero. CheckHealth
 * decides death: it switches the body to ragdoll physics, drops the items and destroys the agent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class Movement : MonoBehaviour
{

    /// <summary>
    /// Value handed to dBase.AddPoints when this character is killed in melee; pointsChecked makes
    /// that award happen only once.
    /// </summary>
    public float points = 0f;
    public bool pointsChecked = false;
    [Header("Stats variables")]
    public float hp = 100f;
    public float fistPower = 30f;
    /// <summary>
    /// Animator selector for the melee layer: the attacker gets an odd value from 1 to 15 and the
    /// target gets that value plus one.
    /// </summary>
    public float meleeAttackType = 1f;
    /// <summary>
    /// Cycles 1, 2, 3 after each finished weapon attack; the value 2 makes an unarmed swing use the
    /// left hand.
    /// </summary>
    public float weaponAttackType = 1f;

    /// <summary>
    /// lastHp is hp as of the last detected hit, which CheckIfHit uses to notice a drop; hitBend is
    /// the current recoil angle in degrees, and doBend says whether that angle is still growing.
    /// </summary>
    private float lastHp;
    private float hitBend;
    private bool doBend;

    [Header("Speed and turn variables")]
    public NavMeshAgent agent;
    public PlayerMoves pMoves;
    public Database dBase;
    public GameObject InfoCanvas;
    /// <summary>
    /// turn is the smoothed sideways part of the normalized local velocity; curSpeed and
    /// curSpeedSide are the raw forward and sideways parts, each within -1 to 1.
    /// </summary>
    private float turn;
    public float curSpeed;
    public float curSpeedSide;
    private bool isRotating;
    public float aimAngle;
    public bool isVisible = false;
    public GameObject focusObject;

    [Header("Animation variables")]
    public GameObject pelvis;
    public GameObject armR;
    public GameObject armL;
    public GameObject shoulderR;
    public GameObject shoulderL;
    public GameObject torso;
    public GameObject head;
    public GameObject thighR;
    public GameObject thighL;
    public GameObject handR;
    public GameObject handL;
    public float shouldersSize;
    public bool itemUseBlock = false;
    /// <summary>
    /// reloading, rolling, meleeAttacking and weaponAttacking act as busy flags: combinations of
    /// them being nonzero block DoRoll, MeleeAttack, WeaponAttack and TryToUseItem, and each is set
    /// back to 0 by its own coroutine.
    /// </summary>
    public float reloading;
    public float crouching;
    public float running;
    public float rolling;
    public float meleeAttacking;
    public float weaponAttacking;
    public float weaponType;
    public int bodyAction = 0; //1-vault, 2-rollOver, 3-vaultOverOrDown, 4-climb
    public bool navMeshLinkCompletitionCheck = false;
    public bool afterActionRoll = false;
    private bool overrideHands;
    private bool overrideFullBody;
    public float aiming;
    public float usingItem;
    public bool inCrawlSpace = false;
    public GameObject activatedJob;

    [Header("Items")]
    public TextMesh upCanvas;
    /// <summary>
    /// 0 means empty hands, 1 selects gunSlot, 2 selects secondSlot, and 3 or more selects
    /// thirdSlot[slotActive - 3]; GunToggle pulls the value back into range every frame.
    /// </summary>
    public int slotActive;
    public GameObject gunSlot;
    public GameObject secondSlot;
    public List<GameObject> thirdSlot;
    /// <summary>
    /// Spare ammunition indexed by a gun's ammunitionType; reloads draw from it.
    /// </summary>
    public int[] ammoInStash;
    public GameObject hitSphere;

    [Header("Appearance")]
    public GameObject personShadow;
    /// <summary>
    /// When false, UpdateAnimationVariables and AdjustShadow skip all their work.
    /// </summary>
    public bool visibleByCam;
    /// <summary>
    /// Set once the death handling in CheckHealth has run, so that handling never runs twice.
    /// </summary>
    public bool ragdollSet;
    public GameObject wallClippingPrefab;
    public GameObject wallClippingObject;
    public GameObject additionalhair1;
    public GameObject additionalhair2;
    public GameObject ownHair1;
    public GameObject ownHair2;
    /// <summary>
    /// colorizingObject is the zone currently tinting this character and must hold a NightZoning;
    /// colorizedObject is the zone whose colour was last applied, so ColorizeConstantly recolours
    /// only when the two differ.
    /// </summary>
    public GameObject colorizingObject;
    public GameObject colorizedObject;

    [Header("Sounds")]
    public AudioSource audioS;
    /// <summary>
    /// Offset from -0.2 to 0.4, rolled again each time the footstep source starts, and added to
    /// both pitch and volume.
    /// </summary>
    private float soundRandomizer;
    /// <summary>
    /// Needs at least two clips, since melee picks index 0 or 1.
    /// </summary>
    public AudioClip[] hitSound;
    public AudioClip[] ouchClips;
    public AudioClip swingSound;

    void Awake()
    {
        // Looked up in Awake so dBase is ready before Start, which needs it for the player
        // reference and the level colour.
        dBase = GameObject.Find("Ctrl").GetComponent<Database>();
    }

    void Start()
    {
        // Baseline for CheckIfHit, so the starting hp does not count as damage.
        lastHp = hp;
        agent = GetComponent<NavMeshAgent>();

        // Every child rigidbody starts kinematic, so animation rather than physics poses the body
        // until death.
        SetRagdoll(true);

        // Non-player characters read the player's PlayerMoves, whose playerLevel ToggleVisibility
        // uses, and hide their meshes at once because isVisible starts false; ToggleVisibility
        // shows them later if the player's level matches their height band.
        if (this.gameObject.tag == "Enemy" || this.gameObject.tag == "Friend" || this.gameObject.tag == "NPC")
        {
            pMoves = dBase.player.GetComponent<PlayerMoves>();
            ChangeVisibility();


        }
        else{pMoves = this.gameObject.GetComponent<PlayerMoves>();}




        // Optional hair pieces are spawned as separate objects at fixed offsets. The first hangs
        // from the head rigidbody on a SpringJoint and the second hangs from the first on a
        // HingeJoint; both are recoloured, hidden and destroyed along with the body.
        if(additionalhair1 != null)
        {
            ownHair1 = Instantiate(additionalhair1, this.transform.position+new Vector3(0f,4f,-0.5f), Quaternion.Euler(0f,90f,-72f));
            ownHair1.GetComponent<SpringJoint>().connectedBody = head.GetComponent<Rigidbody>();
            if(additionalhair2 != null)
            {
                ownHair2 = Instantiate(additionalhair2, this.transform.position+new Vector3(0f,3.6f,-0.5f), Quaternion.Euler(0f,90f,-83f));
                ownHair2.GetComponent<HingeJoint>().connectedBody = ownHair1.GetComponent<Rigidbody>();
            }
        }

		// The level colour stays until a NightZoning zone takes over in ColorizeConstantly.
		Colorize(dBase.mainLevelColor);
    }

    /// <summary>
    /// Order matters here. CheckHealth runs first, so death is handled before later steps use the
    /// agent. AdjustSpeed runs before AdjustOffMeshLink, so link speeds override walking and
    /// running speeds. GunToggle corrects slotActive before ShootingStance reads the slot it points
    /// at.
    /// </summary>
    void Update()
    {
        CheckHealth();
        CheckIfRotating();
        AdjustSpeed();
        AdjustOffMeshLink();
        GunToggle();
        ShootingStance();
        AdjustShadow();
        ToggleVisibility();
        ColorizeConstantly();
        UpdateAnimationVariables();
    }

    void LateUpdate()
    {
        // Runs in LateUpdate so the hit recoil and shoulder offsets act on the pose the Animator
        // produced this frame.
        CheckIfHit();

        // Moves the right shoulder along +x and the left along -x in local space by shouldersSize;
        // this is skipped once dead, leaving the ragdoll to physics.
        if(hp > 0f)
        {
            shoulderR.transform.localPosition = new Vector3(shoulderR.transform.localPosition.x + shouldersSize, shoulderR.transform.localPosition.y, shoulderR.transform.localPosition.z);
            shoulderL.transform.localPosition = new Vector3(shoulderL.transform.localPosition.x - shouldersSize, shoulderL.transform.localPosition.y, shoulderL.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Writes col into "_BaseColor" on every child renderer except the object named "HumanBase1",
    /// then on both hair pieces and their first child. Reading r.material gives each renderer its
    /// own material instance, so other objects that share the asset keep their colour.
    /// </summary>
    public void Colorize(Color col)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            if(r.gameObject.name != "HumanBase1")
            {
                r.material.SetColor("_BaseColor", col);
            }
        }

        if(ownHair1 != null)
        {
            ownHair1.GetComponent<Renderer>().material.SetColor("_BaseColor", col);
            ownHair1.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_BaseColor", col);
        }
        if(ownHair2 != null)
        {
            ownHair2.GetComponent<Renderer>().material.SetColor("_BaseColor", col);
            ownHair2.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_BaseColor", col);
        }
		
    }

	/// <summary>
	/// Three cases. Leaving a zone (no current zone, but one was applied) restores the level
	/// colour. Entering or switching zones applies that zone's NightZoning.newColor. In every other
	/// case nothing is written, so materials change only on transitions.
	/// </summary>
	private void ColorizeConstantly()
	{
        if(colorizingObject == null && colorizedObject != null)
        {
            Colorize(dBase.mainLevelColor);
            colorizedObject = null;
        }
        else if(colorizedObject != colorizingObject)
        {
            Colorize(colorizingObject.GetComponent<NightZoning>().newColor);
            colorizedObject = colorizingObject;
        }
	}

    /// <summary>
    /// Turns toward the target on the horizontal plane by the fraction Time.deltaTime*time of the
    /// remaining angle on each call. At 60 fps with time 4 that is about 0.067 per frame, while a
    /// very large time such as 50000 clamps the factor to 1 and snaps. Targets within 0.5 units
    /// horizontally are ignored, which also keeps LookRotation away from a zero vector.
    /// </summary>
    public void RotateTo(Vector3 target, float time)
    {
        Vector3 curTarget = new Vector3(target.x, transform.position.y, target.z);
        if(Vector3.Distance(transform.position, curTarget) > 0.5f)
        {
            Quaternion targetRotation = Quaternion.LookRotation((curTarget-transform.position).normalized);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime*time);
        }
    }

    /// <summary>
    /// Spins around the world up axis; a positive degree turns clockwise when seen from above.
    /// </summary>
    public void RotateBy(float degree)
    {
        transform.Rotate(0f, degree, 0f, Space.World);
    }

    /// <summary>
    /// Works like RotateTo but snaps at once, and only when the target is more than 3 units away
    /// horizontally.
    /// </summary>
    public void RotateToImmediate(Vector3 target)
    {
        Vector3 curTarget = new Vector3(target.x, transform.position.y, target.z);
        if(Vector3.Distance(transform.position, curTarget) > 3f)
        {
            Quaternion targetRotation = Quaternion.LookRotation((curTarget-transform.position).normalized);
            transform.rotation = targetRotation;
        }
    }

    /// <summary>
    /// Converts agent velocity to local space and normalizes it, so curSpeed and curSpeedSide carry
    /// direction only, not magnitude, and a stopped agent gives zero. turn eases toward the
    /// sideways part by Time.fixedDeltaTime*8 per frame (0.16 with a 0.02 fixed step), and only a
    /// positive turn above 0.01 sets isRotating.
    /// </summary>
    void CheckIfRotating()
    {
        if(agent != null)
        {
            Vector3 velocity = transform.InverseTransformDirection(agent.velocity).normalized;
            turn = Mathf.Lerp(turn, velocity.x, Time.fixedDeltaTime * 8f);
            curSpeed = velocity.z;
            curSpeedSide = velocity.x;

            if(turn > 0.01)
            {
                isRotating = true;
            }
            else {isRotating = false;}
        }
    }

    /// <summary>
    /// Running speed needs running above 0.3, mostly forward motion (curSpeed above 0.8) and no
    /// crouch: 10 for the player and 8 for others; otherwise the speed is 6 and 4. Rolling is
    /// checked last, so it overrides both with 8 and a high angular speed of 1000; angular speed
    /// returns to 120 afterwards.
    /// </summary>
    void AdjustSpeed()
    {
        if(agent != null)
        {
            if(running>0.3 && curSpeed>0.8f && crouching==0f)
            {
                if(this.transform.tag == "Player")
                {
                    agent.speed = 10f;
                }
                else
                {
                    agent.speed = 8f;
                }
            }
            else if(this.transform.tag == "Player"){agent.speed = 6f;}
            else {agent.speed = 4f;}

            if(rolling>0)
            {
                agent.speed = 8f;
                agent.angularSpeed = 1000f;
            }
            else {agent.angularSpeed = 120f;}
        }
    }

    /// <summary>
    /// While crossing an off-mesh link, this picks a body action, speed and facing from the link's
    /// area. Once off the link, it rotates toward focusObject, starts the queued follow-up roll and
    /// resets bodyAction to 0. navMeshLinkCompletitionCheck makes the post-link step happen only on
    /// the first frame after a crossing.
    /// </summary>
    void AdjustOffMeshLink()
    {
        if(agent != null)
        {
            if(agent.isOnOffMeshLink)
            {
                navMeshLinkCompletitionCheck = true;

                // The link's owner must be a NavMeshLink component, otherwise this cast throws.
                NavMeshLink nML = (NavMeshLink)agent.navMeshOwner;

                if(nML.area == 3 || nML.area == 4)
                { //Vault-Over-Down

                    agent.speed = 2f;
                    // LookRotation of the flattened start-to-end vector, turned 180 degrees, faces
                    // back toward the start; when the end is higher the vector is negated first,
                    // so the body faces the end. A descent from (0,2,0) to (0,0,3) therefore faces
                    // -z.
                    Vector3 vectorDirection = (agent.currentOffMeshLinkData.endPos-agent.currentOffMeshLinkData.startPos).normalized;
                    Vector3 fixedVectorDirection = new Vector3(vectorDirection.x, 0f, vectorDirection.z);
                    if(agent.currentOffMeshLinkData.endPos.y > agent.currentOffMeshLinkData.startPos.y)
                    {
                        fixedVectorDirection = new Vector3(vectorDirection.x, 0f, vectorDirection.z)*(-1f);
                    }
                    transform.rotation = Quaternion.LookRotation(fixedVectorDirection, Vector3.up)*Quaternion.Euler(0f,180f,0f);
                    bodyAction = 3;
                }
                if(nML.area == 2 || nML.area == 6 || nML.area == 8)
                { //Vault-Over-Up and Roll-Under(behindCoverThin) or Vault (behindCoverThinFast)
                    // Faces the agent's final destination on the horizontal plane, using the
                    // vector from the destination to the position turned 180 degrees.
                    Vector3 vectorDirection = (transform.position-agent.destination).normalized;
                    Vector3 fixedVectorDirection = new Vector3(vectorDirection.x, 0f, vectorDirection.z);
                    transform.rotation = Quaternion.LookRotation(fixedVectorDirection, Vector3.up)*Quaternion.Euler(0f,180f,0f);

                    if(nML.area == 2)
                    { //Vault-Over-Up
                        bodyAction = 1; //Vault
                        agent.speed = 4f;
                    }
                    if(nML.area == 6)
                    { //Roll-Under(behindCoverThin)
                        bodyAction = 2; //Roll-Over
                        agent.speed = 6f;
                        // afterActionRoll queues a roll that the off-link branch starts when the
                        // crossing ends; area 8 clears it instead.
                        afterActionRoll = true;
                    }
                    if(nML.area == 8)
                    { //Vault(behindCoverThinFast)
                        bodyAction = 2; //Roll-Over
                        agent.speed = 4f;
                        afterActionRoll = false;
                    }
                }
                if(nML.area == 9)
                { //Climb-Ledge
                    // Climbing uses only the x and y of the start-to-end vector. With the flip
                    // when the end lies further along +x, plus the 180 degree turn, the final
                    // facing has a non-negative x part in both cases; a climb from x 5 to x 3
                    // faces +x.
                    Vector3 vectorDirection = (agent.currentOffMeshLinkData.endPos-agent.currentOffMeshLinkData.startPos).normalized;
                    Vector3 fixedVectorDirection = new Vector3(vectorDirection.x, vectorDirection.y, 0f);
                    if(agent.currentOffMeshLinkData.endPos.x > agent.currentOffMeshLinkData.startPos.x)
                    {
                        fixedVectorDirection = new Vector3(vectorDirection.x, vectorDirection.y, 0f)*(-1f);
                    }

                    transform.rotation = Quaternion.LookRotation(fixedVectorDirection, Vector3.up)*Quaternion.Euler(0f,180f,0f);
                    bodyAction = 4; //Climb
                    agent.speed = 2f;
                    afterActionRoll = false;
                    
                }
            }
            else
            {

                if(focusObject != null && hp>0f)
                {
                    RotateTo(focusObject.transform.position, 4f);
                }

                // True only on the first frame after leaving a link. A queued roll then goes in
                // the current horizontal facing, and DoRoll's second argument makes
                // afterActionRoll clear when that roll ends.
                if(navMeshLinkCompletitionCheck == true)
                {
                    if(afterActionRoll == true)
                    {
                    Vector3 direction = new Vector3((transform.forward).x, 0f, (transform.forward).z);
                    DoRoll(direction, true);
                    }

                    navMeshLinkCompletitionCheck = false;
                }

                bodyAction = 0;
            }
        }
    }

    /// <summary>
    /// A roll heads for the nearest navmesh point within 7 units of the spot 6 units along
    /// directionVector. Nothing happens if no point is found, a roll is already running or the
    /// agent is on a link. Otherwise the destination is set, the "Roll" state restarts from its
    /// beginning on layer 2, and Roll times the state flags.
    /// </summary>
    public void DoRoll(Vector3 directionVector, bool changeAfterActionRollAfter)
    {
        NavMeshHit closestHit;

        if(NavMesh.SamplePosition(transform.position + 6f*Vector3.Normalize(directionVector), out closestHit, 7f, NavMesh.AllAreas) && rolling==0 && !agent.isOnOffMeshLink)
            {
                agent.destination = closestHit.position;
                transform.GetComponent<Animator>().Play("Roll", 2, 0f);
                StartCoroutine(Roll(directionVector, changeAfterActionRollAfter));
            }
    }

    /// <summary>
    /// DoRoll only starts this while rolling is 0, so rolling becomes 0.1 here, which is enough for
    /// AdjustSpeed's roll speed, and running is forced to 1. After 0.7 seconds both return to 0,
    /// replacing whatever running held before.
    /// </summary>
    IEnumerator Roll(Vector3 directionVector, bool changeAfterActionRollAfter)
    {
        running = 1f;

        if(rolling<1)
        {
        rolling += 0.1f;
        }
        else {rolling = 1f;}

        yield return new WaitForSeconds(0.7f);

        if(changeAfterActionRollAfter == true)
        {
            afterActionRoll = false;
        }

        rolling = 0f;
        running = 0f;
    }

    /// <summary>
    /// Keeps slotActive pointing at something that exists, then for the player rebuilds the HUD
    /// Text found at the main camera's first child's first child.
    /// </summary>
    void GunToggle()
    {

        if(slotActive == 1 && gunSlot == null)
        {
            slotActive = 0;
        }
        if(slotActive == 2 && secondSlot == null)
        {
            slotActive = 0;
        }
        // For a third-slot choice, an index past the end or a null entry falls back to the last
        // list entry (slotActive = 2 + Count), and an empty list falls back to empty hands.
        // Example: with three items and slotActive 9, index 6 is out of range, so slotActive
        // becomes 5, which selects thirdSlot[2].
        if(slotActive > 2)
        {
            if(thirdSlot.Count > 0)
            {
                if(thirdSlot.Count - 1 >= slotActive - 3)
                {
                    if(thirdSlot[slotActive - 3] == null)
                    {
                        slotActive = 2 + thirdSlot.Count;
                    }
                }
                else
                {
                    slotActive = 2 + thirdSlot.Count;
                }
            }
            else {slotActive = 0;}
        }


        // The text is rebuilt from scratch each frame in this order: points and rounded-up combo,
        // the third-slot items from last to first with their index, the second-slot gun, then the
        // first slot. The active slot is drawn in full white and the rest with lower alpha; an
        // empty magazine or stash is dimmed on its own.
        if(this.gameObject.tag == "Player")
        {
            Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "POINTS " + dBase.points + "\n";
            Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text += "COMBO " + Mathf.Ceil(dBase.pointsCombo) + "\n";

            if(thirdSlot.Count > 0)
            {
                
                for(int i = thirdSlot.Count-1; i>=0; i--)
                {
                    string col = "#FFFFFFFF";
                    if(slotActive != 3 + i)
                    {
                        col = "#FFFFFF50";
                    }
    
                    Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text += "<color=" + col + ">" + thirdSlot[i].GetComponent<ItemScript>().itemName + " " + i + "</color>" + "\n";
                }
            }
            else {Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text += "" + ""; }


            // The second slot is treated as a gun, and its ammunitionType must be a valid index
            // into ammoInStash. It is shown as "name  mag/stash".
            if(secondSlot != null)
            {
                GunItemScript gun = secondSlot.GetComponent<GunItemScript>();
                int magAmmo = gun.ammoInMag;
                int stashAmmo = ammoInStash[gun.ammunitionType];

                string mcol = "#FFFFFFFF";
                string acol = "#FFFFFFFF";
    
                if(magAmmo <= 0)
                {
                    mcol = "#FFFFFF50";
                }
                if(stashAmmo <= 0)
                {
                    acol = "#FFFFFF50";
                }
                if(slotActive != 2)
                {
                    mcol = "#FFFFFF50";
                    acol = "#FFFFFF50";
                }
    
                Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text += "<color=" + mcol + ">" + secondSlot.GetComponent<ItemScript>().itemName + "  " + magAmmo + "</color>" + "<color=" + acol + ">" + "/" + stashAmmo + "</color>" + "\n";
            }
            else {Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text += "" + ""; }


            if(gunSlot != null)
            {
                if(gunSlot.GetComponent<GunItemScript>())
                {
                GunItemScript gun = gunSlot.GetComponent<GunItemScript>();
                int magAmmo = gun.ammoInMag;
                int stashAmmo = ammoInStash[gun.ammunitionType];

                string mcol = "#FFFFFFFF";
                string acol = "#FFFFFFFF";
    
                if(magAmmo <= 0)
                {
                    mcol = "#FFFFFF50";
                }
                if(stashAmmo <= 0)
                {
                    acol = "#FFFFFF50";
                }
                if(slotActive != 1)
                {
                    mcol = "#FFFFFF50";
                    acol = "#FFFFFF50";
                }
    
                Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text += "<color=" + mcol + ">" + gunSlot.GetComponent<ItemScript>().itemName + "  " + magAmmo + "</color>" + "<color=" + acol + ">" + "/" + stashAmmo + "</color>";
                }
                else
                {
                    // A non-gun item in the first slot shows only its name.
                    string col = "#FFFFFFFF";
                    if(slotActive != 1)
                    {
                        col = "#FFFFFF50";
                    }
                    Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text += "<color=" + col + ">" + gunSlot.GetComponent<ItemScript>().itemName + "</color>"; 
                }
            }
            else {Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text += "" + ""; }

            // While dialogue is showing (dialogueIndex not 0), the HUD is blanked after it has
            // been built.
            if(dBase.dialogueBar.GetComponent<DialogueScript>().dialogueIndex != 0){
                Camera.main.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "";
            }
        }
    }

    /// <summary>
    /// Releases every held item by clearing its itemOwner and dropping the reference; the
    /// third-slot list is walked backwards so each removal does not shift entries not yet visited.
    /// </summary>
    void ThrowAllItems()
    {
        if(gunSlot != null)
        {
            gunSlot.GetComponent<ItemScript>().itemOwner = null;
            gunSlot = null;
        }
        if(secondSlot != null)
        {
            secondSlot.GetComponent<ItemScript>().itemOwner = null;
            secondSlot = null;
        }
        if(thirdSlot.Count > 0)
        {
            for(int i = thirdSlot.Count - 1; i >= 0; i--)
            {
                thirdSlot[i].GetComponent<ItemScript>().itemOwner = null;
                thirdSlot.Remove(thirdSlot[i]);
            }
        }
    }

    /// <summary>
    /// Starts a paired melee animation on attacker and target unless an attack, a reload or an
    /// activated job is running. The angle is measured between the attacker-to-target direction and
    /// the target's forward: a small angle means the attacker is behind the target, and above 95
    /// degrees the target roughly faces the attacker. Integer Random.Range excludes its upper
    /// bound, so the first branch picks 4 to 7 and the other picks 0 to 3.
    /// </summary>
    public void MeleeAttack(GameObject target)
    {
        if(meleeAttacking == 0 && reloading == 0 && weaponAttacking == 0 && activatedJob == null)
        {
            float angle = Vector3.Angle((target.transform.position-transform.position).normalized, target.transform.forward);

            float rand = 0;
            if(angle > 95f){ rand = UnityEngine.Random.Range(4, 8); }
            else{ rand = UnityEngine.Random.Range(0, 4); }
            

            // The defaults equal case 0. Each case sets the animation index, the six waits around
            // the hit, the push force on the target's pelvis and which steps play a scream or a
            // hit sound; cases 5 to 7 also turn the push 45 degrees about the up axis.
            float action = 1f;
            float time = 0.01f;
            float time11 = 0.6f;
            float time12 = 0.4f;
            float time2 = 0.25f;
            float time3 = 0.01f;
            float time4 = 0.25f;
            float force = 110f;
            Vector3 direction = (target.transform.position-transform.position).normalized;
            bool wait0scream = false;
            bool wait0hit = false;
            bool wait11scream = false;
            bool wait11hit = false;
            bool wait12scream = false;
            bool wait12hit = false;

            if(rand == 0f)
            {
                action = 1f;
                time = 0.01f;
                time11 = 0.6f;
                time12 = 0.4f;
                time2 = 0.25f;
                time3 = 0.01f;
                time4 = 0.25f;
                force = 110f;
                wait0scream = true;
                wait0hit = false;
                wait11scream = false;
                wait11hit = true;
                wait12scream = true;
                wait12hit = true;
            }
            if(rand == 1f)
            {
                action = 3f;
                time = 0.01f;
                time11 = 0.1f;
                time12 = 0.6f;
                time2 = 0.29f;
                time3 = 0.01f;
                time4 = 0.3f;
                force = 80f;
                wait0scream = true;
                wait0hit = false;
                wait11scream = false;
                wait11hit = false;
                wait12scream = true;
                wait12hit = true;
            }
            if(rand == 2f)
            {
                action = 5f;
                time = 0.01f;
                time11 = 0.2f;
                time12 = 0.4f;
                time2 = 0.09f;
                time3 = 0.2f;
                time4 = 0.3f;
                force = 0f;
                wait0scream = false;
                wait0hit = false;
                wait11scream = true;
                wait11hit = false;
                wait12scream = true;
                wait12hit = true;
            }
            if(rand == 3f)
            {
                action = 7f;
                time = 0.01f;
                time11 = 0.2f;
                time12 = 0.9f;
                time2 = 0.01f;
                time3 = 0.01f;
                time4 = 0.2f;
                force = 0f;
                wait0scream = false;
                wait0hit = false;
                wait11scream = true;
                wait11hit = false;
                wait12scream = true;
                wait12hit = true;
            }
            if(rand == 4f)
            {
                action = 9f;
                time = 0.01f;
                time11 = 0.95f;
                time12 = 0.6f;
                time2 = 0.01f;
                time3 = 0.01f;
                time4 = 0.01f;
                force = 70f;
                wait0scream = true;
                wait0hit = false;
                wait11scream = true;
                wait11hit = true;
                wait12scream = true;
                wait12hit = true;
            }
            if(rand == 5f)
            {
                action = 11f;
                time = 0.01f;
                time11 = 0.6f;
                time12 = 0.01f;
                time2 = 0.01f;
                time3 = 0.01f;
                time4 = 0.2f;
                force = 150f;
                direction = Quaternion.AngleAxis(-45, Vector3.up) * direction;
                wait0scream = true;
                wait0hit = false;
                wait11scream = false;
                wait11hit = false;
                wait12scream = true;
                wait12hit = true;
            }
            if(rand == 6f)
            {
                action = 13f;
                time = 0.01f;
                time11 = 0.6f;
                time12 = 0.3f;
                time2 = 0.01f;
                time3 = 0.01f;
                time4 = 0.1f;
                force = 0f;
                direction = Quaternion.AngleAxis(-45, Vector3.up) * direction;
                wait0scream = true;
                wait0hit = false;
                wait11scream = true;
                wait11hit = false;
                wait12scream = false;
                wait12hit = true;
            }
            if(rand == 7f)
            {
                action = 15f;
                time = 0.01f;
                time11 = 0.1f;
                time12 = 0.8f;
                time2 = 0.01f;
                time3 = 0.01f;
                time4 = 0.2f;
                force = 150f;
                direction = Quaternion.AngleAxis(-45, Vector3.up) * direction;
                wait0scream = false;
                wait0hit = false;
                wait11scream = true;
                wait12scream = true;
                wait11hit = true;
                wait12hit = true;
            }

            // The attacker gets the odd index and the target gets that index plus one, so the
            // Animator can play matching halves of one move; both restart "MeleeAttack" on layer
            // 5.
            meleeAttacking = 1f;
            meleeAttackType = action;
            target.GetComponent<Movement>().meleeAttacking = 1f;
            target.GetComponent<Movement>().meleeAttackType = action+1;
            transform.GetComponent<Animator>().Play("MeleeAttack", 5, 0f);
            target.transform.GetComponent<Animator>().Play("MeleeAttack", 5, 0f);
            StartCoroutine(EndMeleeAttack(target, time, time11, time12, time2, time3, time4, force, direction, wait0scream, wait0hit, wait11scream, wait11hit, wait12scream, wait12hit));
        }
    }

    /// <summary>
    /// Freezes both agents, then after wait0 places the pair 2.4 units apart around their midpoint
    /// and turns them to face each other. Example: attacker at (0,0,0) and target at (4,0,0) give
    /// the midpoint (2,0,0), so the attacker moves to (0.8,0,0); the target line uses that new
    /// position, giving (3.2,0,0). The attacker also takes the target's height.
    /// </summary>
    IEnumerator EndMeleeAttack(GameObject target, float wait0, float wait11, float wait12, float wait2, float wait3, float wait4, float power, Vector3 direction, bool wait0scream, bool wait0hit, bool wait11scream, bool wait11hit, bool wait12scream, bool wait12hit)
    {
        agent.velocity = Vector3.zero;
        agent.isStopped = true;
        agent.ResetPath();
        target.GetComponent<Movement>().agent.isStopped = true;
        target.GetComponent<Movement>().agent.ResetPath();

        yield return new WaitForSeconds(wait0);

        Vector3 center = transform.position + ((target.transform.position - transform.position)/2f);

        transform.position = center + (transform.position - target.transform.position).normalized*1.2f;
        target.transform.position = center + (target.transform.position - transform.position).normalized*1.2f;

        transform.position = new Vector3(transform.position.x, target.transform.position.y, transform.position.z);

        // A time of 50000 makes the Slerp factor clamp to 1, so both turn to face each other at
        // once.
        RotateTo(target.transform.position, 50000f);
        target.GetComponent<Movement>().RotateTo(transform.position, 50000f);

        // Random.Range(0,100) > 2 passes for 97 of the 100 values, and the later > 20 checks pass
        // for 79. Screams come from the clip list of the target's root Movement but play at the
        // attacker's position.
        if(wait0scream == true && UnityEngine.Random.Range(0,100) > 2)
        {
            int randomClip = UnityEngine.Random.Range(0, target.transform.root.GetComponent<Movement>().ouchClips.Length);
            AudioSource.PlayClipAtPoint(target.transform.root.GetComponent<Movement>().ouchClips[randomClip], transform.position);
        }
        if(wait0hit == true)
        {
            int randomClip = UnityEngine.Random.Range(0, 2);
            AudioSource.PlayClipAtPoint(hitSound[randomClip], transform.position);
        }
        
        yield return new WaitForSeconds(wait11);

        if(wait11scream == true && UnityEngine.Random.Range(0,100) > 20)
        {
            int randomClip = UnityEngine.Random.Range(0, target.transform.root.GetComponent<Movement>().ouchClips.Length);
            AudioSource.PlayClipAtPoint(target.transform.root.GetComponent<Movement>().ouchClips[randomClip], transform.position);
        }
        if(wait11hit == true)
        {
            int randomClip = UnityEngine.Random.Range(0, 2);
            AudioSource.PlayClipAtPoint(hitSound[randomClip], transform.position);
        }

        // The swing sound plays after wait11 in every case.
        AudioSource.PlayClipAtPoint(swingSound, transform.position);

        yield return new WaitForSeconds(wait12);

        if(wait12scream == true && UnityEngine.Random.Range(0,100) > 20)
        {
            int randomClip = UnityEngine.Random.Range(0, target.transform.root.GetComponent<Movement>().ouchClips.Length);
            AudioSource.PlayClipAtPoint(target.transform.root.GetComponent<Movement>().ouchClips[randomClip], transform.position);
        }
        if(wait12hit == true)
        {
            int randomClip = UnityEngine.Random.Range(0, 2);
            AudioSource.PlayClipAtPoint(hitSound[randomClip], transform.position);
        }

        yield return new WaitForSeconds(wait2);

        // Target hp is set to -40 whatever its value, so the target always dies and lands below
        // the per-frame drain range in CheckHealth. pointsChecked keeps the points, passed along
        // with 40 percent of them as the second argument, from being awarded twice.
        target.GetComponent<Movement>().hp = -40f;
        if(target.GetComponent<Movement>().hp <= 0f && !target.GetComponent<Movement>().pointsChecked)
        {
            dBase.AddPoints(target.GetComponent<Movement>().points, target.GetComponent<Movement>().points*0.4f, 1f, target.transform.position + new Vector3(0,4,0));
            
            target.GetComponent<Movement>().pointsChecked = true;
        }
        
        // Blood is aimed with the target's backward vector, so BloodSpill's wall ray runs along
        // the target's forward.
        target.transform.root.GetComponent<Movement>().BloodSpill(1f, 2, -target.transform.forward);

        // A sound sphere scaled to 20 is spawned at the attacker.
        GameObject newSound = Instantiate(dBase.soundSpherePrefab, transform.position, Quaternion.Euler(0,0f,0));
        newSound.transform.localScale = new Vector3(20f, 20f, 20f);

        yield return new WaitForSeconds(wait3);

        // After wait3, the ragdoll pelvis takes an impulse of direction*power applied 3 units
        // above the attacker's position; the cases with force 0 push nothing.
        if(target.GetComponent<Movement>().hp <= 0f)
        {
            target.GetComponent<Movement>().pelvis.GetComponent<Rigidbody>().AddForceAtPosition(direction*power,transform.position+new Vector3(0f,3f,0f), ForceMode.Impulse);
        }

        yield return new WaitForSeconds(wait4);

        // Both busy flags clear only after wait4, so neither side can start another melee attack
        // until then.
        meleeAttacking = 0f;
        target.GetComponent<Movement>().meleeAttacking = 0f;
    }

    /// <summary>
    /// Blocked while an attack, reload or roll is active. Unarmed attacks spawn the hit sphere at
    /// the right hand, or at the left when weaponAttackType is 2, parent it to that hand and set
    /// weaponType to 0. Armed attacks leave weaponType unchanged and play the weapon's swing clip
    /// at a random pitch from 0.7 to 1.2. Both then restart "WeaponAttack" on layer 6.
    /// </summary>
    public void WeaponAttack(ItemScript weapon)
    {
        float wait0 = 0.2f;
        float wait1 = 0.4f;
        if(weaponAttacking == 0 && reloading == 0 && meleeAttacking == 0 && rolling<=0)
        {

        wait0 = 0.2f;
        wait1 = 0.4f;

        GameObject sph = null;

        if(weapon == null)
        {
            GameObject hand = handR;
            if(weaponAttackType == 2f)
            {
                hand = handL;
            }
            weaponType = 0f;
            sph = Instantiate(hitSphere, hand.transform.position, Quaternion.Euler(0,0,0));
            sph.transform.parent = hand.transform;
            sph.GetComponent<HitSphereScript>().mMent = GetComponent<Movement>();
        }
        else
        {
            AudioSource audioSo = weapon.GetComponent<AudioSource>();
            audioSo.clip = weapon.GetComponent<WeaponItemScript>().swingSound;
            audioSo.pitch = UnityEngine.Random.Range(0.7f, 1.2f);
            audioSo.Play();
        }

        transform.GetComponent<Animator>().SetFloat("WeaponType", weaponType);

        weaponAttacking = 1f;
        transform.GetComponent<Animator>().Play("WeaponAttack", 6, 0f);
        StartCoroutine(EndWeaponAttack(weapon, wait0, wait1, sph));
        
        }
        
    }

    /// <summary>
    /// The hit sphere is zeroed in the hand. After wait0 (0.2 s as WeaponAttack passes it), either
    /// the weapon's active flag is set, or the sphere's flag is set and a sound sphere is spawned.
    /// weaponAttacking clears after a further wait1 (0.4 s). weaponAttackType then steps 1, 2, 3,
    /// 1, so unarmed swings go right, left, right in turn.
    /// </summary>
    IEnumerator EndWeaponAttack(ItemScript weapon, float wait0, float wait1, GameObject hitSph)
    {
        if(hitSph != null)
        {
            hitSph.transform.localPosition = Vector3.zero;
        }
        
        yield return new WaitForSeconds(wait0);

        if(weapon != null)
        {
            weapon.GetComponent<WeaponItemScript>().active = true;
        }
        else if(hitSph != null)
        {
            hitSph.GetComponent<HitSphereScript>().active = true;
            GameObject newSound = Instantiate(dBase.soundSpherePrefab, transform.position, Quaternion.Euler(0,0f,0));
            newSound.transform.localScale = new Vector3(20f, 20f, 20f);
        }

        yield return new WaitForSeconds(wait1);

        weaponAttacking = 0f;
        if(weaponAttackType < 3f)
        {
            weaponAttackType += 1f;
        }
        else{weaponAttackType = 1f;}
    }

    /// <summary>
    /// Maps the held item's type to the Animator's Aiming value: 0 for empty hands, 1 for "mGun" or
    /// "launcher", 2 for "uzi" or "handgun", and 3 for "melee" or "throwable". A type not listed
    /// leaves aiming as it was. This runs after GunToggle, so slots 1 and 2 are known to be
    /// non-null here.
    /// </summary>
    void ShootingStance()
    {
        if(slotActive == 0)
        {
            aiming = 0;
        }

        if(slotActive == 1)
        {
            if(gunSlot.GetComponent<ItemScript>().itemType == "mGun")
            {
                aiming = 1;
            }
            if(gunSlot.GetComponent<ItemScript>().itemType == "uzi")
            {
                aiming = 2;
            }
            if(gunSlot.GetComponent<ItemScript>().itemType == "melee")
            {
                aiming = 3;
            }
            if(gunSlot.GetComponent<ItemScript>().itemType == "launcher")
            {
                aiming = 1;
            }
        }
        if(slotActive == 2)
        {
            if(secondSlot.GetComponent<ItemScript>().itemType == "handgun")
            {
                aiming = 2;
            }
        }
        if(slotActive > 2)
        {
            if(thirdSlot.Count - 1 >= slotActive - 3)
            {
                if(thirdSlot[slotActive - 3].GetComponent<ItemScript>().itemType == "throwable")
                {
                    aiming = 3;
                }
            }
        }

        // Running without using an item drops the aim pose, except for value 3, which stays.
        if(usingItem<=0f && running > 0f && aiming != 3f)
        {
            aiming = 0f;
        }
    }

    /// <summary>
    /// Uses whatever slotActive selects, provided no roll, reload, link crossing or attack is
    /// running. Guns and throwables return the result of their own Use; melee starts a swing and
    /// returns true; any other item type returns true without acting. With nothing selected an
    /// unarmed swing starts but false is returned, and false is also returned whenever the guards
    /// fail.
    /// </summary>
    public bool TryToUseItem()
    {
        if(rolling == 0 && reloading == 0 && !agent.isOnOffMeshLink && meleeAttacking == 0 && weaponAttacking == 0)
        {
            ItemScript weapon = null;

            if(slotActive == 1)
            {
                weapon = gunSlot.GetComponent<ItemScript>();
            }

            if(slotActive == 2)
            {
                weapon = secondSlot.GetComponent<ItemScript>();
            }

            if(slotActive > 2 && thirdSlot.Count - 1 >= slotActive - 3)
            {
                weapon = thirdSlot[slotActive - 3].GetComponent<ItemScript>();
            }

            if(weapon != null)
            {
                if(weapon.itemType == "mGun" || weapon.itemType == "uzi" || weapon.itemType == "handgun" || weapon.itemType == "launcher")
                {
                    return weapon.GetComponent<GunItemScript>().Use();
                }
                if(weapon.itemType == "melee")
                {
                    WeaponAttack(weapon);
                    return true;
                }
                if(weapon.itemType == "throwable")
                {
                    return weapon.GetComponent<ThrowItemScript>().Use();
                }
                return true;
            }
            else
            {
                WeaponAttack(null);
            }
        }
        return false;
    }

    /// <summary>
    /// Starts a reload only for a gun whose magazine is not full and whose ammo type still has
    /// stash left; slotActive must already be in range, as GunToggle keeps it.
    /// </summary>
    public bool TryToReloadGunInHands()
    {
        ItemScript weapon = null;

        if(slotActive == 1)
        {
            weapon = gunSlot.GetComponent<ItemScript>();
        }

        if(slotActive == 2)
        {
            weapon = secondSlot.GetComponent<ItemScript>();
        }

        if(slotActive > 2)
        {
            weapon = thirdSlot[slotActive - 3].GetComponent<ItemScript>();
        }

        if(weapon != null)
        {
            if(weapon.itemType == "mGun" || weapon.itemType == "uzi" || weapon.itemType == "handgun" || weapon.itemType == "launcher")
            {
                if(weapon.gameObject.GetComponent<GunItemScript>().ammoInMag < weapon.gameObject.GetComponent<GunItemScript>().magazineSize && ammoInStash[weapon.gameObject.GetComponent<GunItemScript>().ammunitionType]>0)
                {
                        reloading = 1f;
                        StartCoroutine(EndReloading(weapon));
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// After reloadTime, moves as many rounds as the stash allows. Example: a magazine of size 30
    /// holding 12 needs 18; a stash of 50 leaves 30 in the magazine and 32 in the stash, while a
    /// stash of 10 leaves 22 and 0. The need is computed after the wait, so shots fired during the
    /// reload are counted.
    /// </summary>
    IEnumerator EndReloading(ItemScript itemToUse)
    {
        yield return new WaitForSeconds(itemToUse.gameObject.GetComponent<GunItemScript>().reloadTime);

        int ammoNeeded = itemToUse.gameObject.GetComponent<GunItemScript>().magazineSize - itemToUse.gameObject.GetComponent<GunItemScript>().ammoInMag;

        if(ammoInStash[itemToUse.gameObject.GetComponent<GunItemScript>().ammunitionType] >= ammoNeeded)
        {
            itemToUse.gameObject.GetComponent<GunItemScript>().ammoInMag += ammoNeeded;
            ammoInStash[itemToUse.gameObject.GetComponent<GunItemScript>().ammunitionType] -= ammoNeeded;
        }
        else
        {
            itemToUse.gameObject.GetComponent<GunItemScript>().ammoInMag += ammoInStash[itemToUse.gameObject.GetComponent<GunItemScript>().ammunitionType];
            ammoInStash[itemToUse.gameObject.GetComponent<GunItemScript>().ammunitionType] = 0;
        }

        reloading = 0f;
    }

    /// <summary>
    /// Runs only while visibleByCam. Pushes the movement, reload, aim, crouch, run and angle floats
    /// to the Animator, and fades layers in and out by a fixed step per frame: 1 hands, 2 roll, 3
    /// vault and climb actions, 4 dragging, 5 melee, 6 weapon attack, 7 job.
    /// </summary>
    void UpdateAnimationVariables()
    {
        if(visibleByCam)
        {
            transform.GetComponent<Animator>().SetFloat("WalkSpeed", curSpeed);
            transform.GetComponent<Animator>().SetFloat("WalkSpeedSide", curSpeedSide);
            // Any local velocity part beyond 0.1 counts as moving. Footsteps then loop on audioS
            // with pitch and volume set by gait (run 2.9 and 0.85, walk 2.5 and 0.65, crouch 2.5
            // and 0.45, each plus soundRandomizer). Dead bodies keep whatever Walking value they
            // last had.
            if(curSpeed > 0.1f || curSpeed < -0.1f || curSpeedSide > 0.1f || curSpeedSide < -0.1f)
            {
                if(hp > 0)
                {
                    transform.GetComponent<Animator>().SetFloat("Walking", 1f);
                    
                    if(audioS != null)
                    {
                        if(!audioS.isPlaying)
                        {
                            audioS.Play();
                            soundRandomizer = UnityEngine.Random.Range(-0.2f, 0.4f);
                        }

                        if(running != 0)
                        {
                            audioS.pitch = 2.9f + soundRandomizer;
                            audioS.volume = 0.85f + soundRandomizer;
                        }
                        else
                        {
                            if(crouching == 0)
                            {
                                audioS.pitch = 2.5f + soundRandomizer;
                                audioS.volume = 0.65f + soundRandomizer;
                            }
                            else
                            {
                                audioS.pitch = 2.5f + soundRandomizer;
                                audioS.volume = 0.45f + soundRandomizer;
                            }
                        }
                    }
                }
            }
            else
            {
                if(hp > 0)
                {
                    transform.GetComponent<Animator>().SetFloat("Walking", 0f);
                    if(audioS != null && audioS.isPlaying)
                    {
                        audioS.Stop();
                    }
                }
            }


            transform.GetComponent<Animator>().SetFloat("Reloading", reloading);
            transform.GetComponent<Animator>().SetFloat("Aiming", aiming);
            transform.GetComponent<Animator>().SetFloat("UsingItem", usingItem);

            transform.GetComponent<Animator>().SetFloat("Crouch", crouching);
            

            // The hands layer fades in fast and out slowly: 0, then 0.5, then 1 over two frames,
            // and back down in steps of 0.1 over ten frames.
            if(aiming > 0.1 || reloading > 0f) {overrideHands = true;} else {overrideHands = false;}
            if(overrideHands)
            {
                if(transform.GetComponent<Animator>().GetLayerWeight(1) < 1f) 
                {
                    transform.GetComponent<Animator>().SetLayerWeight(1, transform.GetComponent<Animator>().GetLayerWeight(1) + 0.5f);
                }
                else {transform.GetComponent<Animator>().SetLayerWeight(1, 1f);}
            }
            else
            {
                if(transform.GetComponent<Animator>().GetLayerWeight(1) > 0f) 
                {
                    transform.GetComponent<Animator>().SetLayerWeight(1, transform.GetComponent<Animator>().GetLayerWeight(1) - 0.1f);
                }
                else {transform.GetComponent<Animator>().SetLayerWeight(1, 0f);}
            }


            // Body actions take priority. Their layer 3 fades in by 0.1 per frame but drops to 0
            // at once when bodyAction returns to 0, and only then does the roll layer 2 fade in or
            // out.
            if(rolling > 0.1) {overrideFullBody = true;} else {overrideFullBody = false;}
            if(bodyAction > 0){
                if(transform.GetComponent<Animator>().GetLayerWeight(3) < 1f) 
                {
                    transform.GetComponent<Animator>().SetLayerWeight(3, transform.GetComponent<Animator>().GetLayerWeight(3) + 0.1f);
                }
                else{transform.GetComponent<Animator>().SetLayerWeight(3, 1f);}
                transform.GetComponent<Animator>().SetFloat("BodyAction", bodyAction);
            }
            else
            {
                transform.GetComponent<Animator>().SetLayerWeight(3, 0f);
                transform.GetComponent<Animator>().SetFloat("BodyAction", bodyAction);
                if(overrideFullBody)
                {
                    if(transform.GetComponent<Animator>().GetLayerWeight(2) < 1f) 
                    {
                        transform.GetComponent<Animator>().SetLayerWeight(2, transform.GetComponent<Animator>().GetLayerWeight(2) + 0.1f);
                    }
                    else {transform.GetComponent<Animator>().SetLayerWeight(2, 1f);}
                }
                else
                {
                    if(transform.GetComponent<Animator>().GetLayerWeight(2) > 0f) 
                    {
                        transform.GetComponent<Animator>().SetLayerWeight(2, transform.GetComponent<Animator>().GetLayerWeight(2) - 0.1f);
                    }
                    else {transform.GetComponent<Animator>().SetLayerWeight(2, 0f);}
                }
            }


            // Dragging applies only to objects that carry their own PlayerMoves. The "Dragging"
            // float is set to 1 while an enemy is held, and this method does not set it back.
            if(this.gameObject.GetComponent<PlayerMoves>())
            {
                if(pMoves.enemyHeld != null){
                    if(transform.GetComponent<Animator>().GetLayerWeight(4) < 1f) 
                    {
                        transform.GetComponent<Animator>().SetLayerWeight(4, transform.GetComponent<Animator>().GetLayerWeight(4) + 0.1f);
                    }
                    else {transform.GetComponent<Animator>().SetLayerWeight(4, 1f);}
                    transform.GetComponent<Animator>().SetFloat("Dragging", 1f);
                }
                else
                {
                    transform.GetComponent<Animator>().SetLayerWeight(4, 0f);
                }
            }

            // The melee and weapon attack layers switch fully on or off, with no fade.
            if(meleeAttacking > 0f)
            {
                transform.GetComponent<Animator>().SetLayerWeight(5, 1f);
                transform.GetComponent<Animator>().SetFloat("MeleeAttackType", meleeAttackType);
            }
            else{transform.GetComponent<Animator>().SetLayerWeight(5, 0f);}


            transform.GetComponent<Animator>().SetFloat("WeaponType", weaponType);
                
            if(weaponAttacking > 0f)
            {
                transform.GetComponent<Animator>().SetLayerWeight(6, 1f);
                transform.GetComponent<Animator>().SetFloat("WeaponAttackType", weaponAttackType);
            }
            else{transform.GetComponent<Animator>().SetLayerWeight(6, 0f);}


            transform.GetComponent<Animator>().SetFloat("Run", running);

            transform.GetComponent<Animator>().SetFloat("AimAngle", aimAngle);

            // A scared enemy forces layer 1 to full weight, replacing the fade computed above for
            // this frame.
            if(this.gameObject.GetComponent<EnemyMoves>() && this.gameObject.GetComponent<EnemyMoves>().scared)
            {
                transform.GetComponent<Animator>().SetLayerWeight(1, 1f);
                transform.GetComponent<Animator>().SetFloat("Scared", 1f);
            }


            if(activatedJob != null)
            {
                if(transform.GetComponent<Animator>().GetLayerWeight(7) < 1f) 
                {
                    transform.GetComponent<Animator>().SetLayerWeight(7, transform.GetComponent<Animator>().GetLayerWeight(7) + 0.1f);
                }
                else {transform.GetComponent<Animator>().SetLayerWeight(7, 1f);}
            }
            else
            {
                if(transform.GetComponent<Animator>().GetLayerWeight(7) > 0f) 
                {
                    transform.GetComponent<Animator>().SetLayerWeight(7, transform.GetComponent<Animator>().GetLayerWeight(7) - 0.1f);
                }
                else {transform.GetComponent<Animator>().SetLayerWeight(7, 0f);}
            }
        }
    }

    /// <summary>
    /// true makes every child rigidbody kinematic so animation drives them; false hands them to
    /// physics and disables the Animator. Passing true does not turn the Animator back on.
    /// </summary>
    public void SetRagdoll(bool newValue)
    {
        foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
        {
            r.isKinematic = newValue;
        }

        if(newValue == false)
        {
            transform.GetComponent<Animator>().enabled = false;
        }
    }

    /// <summary>
    /// An EnemyMoves at or below its scaredHP is marked scared. Death handling runs once, guarded
    /// by ragdollSet: hair is destroyed, the body goes ragdoll, items are dropped and the agent is
    /// destroyed, after which Unity's null check on agent skips the steps that test it.
    /// </summary>
    public void CheckHealth()
    {
        if(this.gameObject.GetComponent<EnemyMoves>())
        {
            if(hp <= this.gameObject.GetComponent<EnemyMoves>().scaredHP)
            {
                this.gameObject.GetComponent<EnemyMoves>().scared = true;
            }
        }

        if(hp <= 0f && !ragdollSet)
        {
            if(ownHair1 != null)
            {
                Destroy(ownHair1);
                ownHair1 = null;
            }
            if(ownHair2 != null)
            {
                Destroy(ownHair2);
                ownHair2 = null;
            }

            SetRagdoll(false);
            agent.enabled = false;
            ragdollSet = true;
            ThrowAllItems();
            Destroy(agent);
        }

        
        // Between 0 and -20, hp drains by 0.3 per frame: starting from 0 it passes -20 after 67
        // frames and then stays there. Values already below -20, such as the -40 set by melee, are
        // left alone.
        if(hp <= 0f && hp > -20f)
        {
            hp -= 0.3f;
        }
    }

    /// <summary>
    /// While the character is alive and on screen, the shadow sits under the pelvis at 0.65 above
    /// the root's height. It is tilted to the ground normal found by a 6-unit ray cast down from 2
    /// units up and 2 units ahead; if the ray hits nothing, the previous tilt stays. During a link
    /// crossing the shadow is moved far out of view, and on death it is destroyed.
    /// </summary>
    void AdjustShadow()
    {
        if(hp > 0)
        {
            if(visibleByCam)
            {
                if(agent.isOnOffMeshLink)
                {
                    personShadow.transform.position = new Vector3(100000,100000,100000);
                }
                else
                {
                    personShadow.transform.position = pelvis.transform.position;
                    personShadow.transform.position = new Vector3(personShadow.transform.position.x, transform.position.y + 0.65f, personShadow.transform.position.z);

                    RaycastHit hit;

                        if (Physics.Raycast(transform.position + new Vector3(0f,2f,0f) + 2*transform.forward, Vector3.down, out hit, 6f))
                        {
                            personShadow.transform.rotation = Quaternion.LookRotation(hit.normal)*Quaternion.Euler(90f,0f,0f);
                        }
                }
            }
        }
        else
        {
            Destroy(personShadow);
        }
    }

    /// <summary>
    /// A non-player character is shown only when the player's level reaches the floor band its
    /// torso height falls in: below 8 needs level 0 or more, 8 to 15 needs level 1, 15 to 22 level
    /// 2, and 22 to 29 level 3. Example: a torso at y 17 with playerLevel 1 hides the character. At
    /// 29 or above, isVisible keeps its last value. Meshes are switched only when the result
    /// changes.
    /// </summary>
    void ToggleVisibility()
    {
        if(this.gameObject.tag != "Player")
        {
            bool wasVisible = isVisible;
            if(torso.transform.position.y < 8f)
            {
                if(pMoves.playerLevel >= 0)
                {
                    isVisible = true;
                }
                else{isVisible = false;}
            }
            if(torso.transform.position.y >= 8f && torso.transform.position.y < 15f)
            {
                if(pMoves.playerLevel >= 1)
                {
                    isVisible = true;
                }
                else{isVisible = false;}
            }
            if(torso.transform.position.y >= 15f && torso.transform.position.y < 22f)
            {
                if(pMoves.playerLevel >= 2)
                {
                    isVisible = true;
                }
                else{isVisible = false;}
            }
            if(torso.transform.position.y >= 22f && torso.transform.position.y < 29f)
            {
                if(pMoves.playerLevel >= 3)
                {
                    isVisible = true;
                }
                else{isVisible = false;}
            }
            if(isVisible != wasVisible)
            {
                ChangeVisibility();
            }
        }
    }

    /// <summary>
    /// Enables or disables every MeshRenderer under this object except those tagged "UI", then both
    /// hair pieces and their first child.
    /// </summary>
    void ChangeVisibility()
    {
        Transform[] trs = GetComponentsInChildren<Transform>();

        for(int i = 0; i < trs.Length; i++)
        {
            if(trs[i].GetComponent<MeshRenderer>() && trs[i].GetComponent<MeshRenderer>().gameObject.tag != "UI")
            {
                trs[i].GetComponent<MeshRenderer>().enabled = isVisible;
            }
        }
        if(ownHair1 != null)
        {
            ownHair1.GetComponent<Renderer>().enabled = isVisible;
            ownHair1.transform.GetChild(0).GetComponent<Renderer>().enabled = isVisible;
        }
        if(ownHair2 != null)
        {
            ownHair2.GetComponent<Renderer>().enabled = isVisible;
            ownHair2.transform.GetChild(0).GetComponent<Renderer>().enabled = isVisible;
        }
    }

    /// <summary>
    /// A fresh hp drop starts a recoil, with maxBend 30, or 40 when more than 25 hp was lost at
    /// once. The bend grows by maxBend/2 per frame until it reaches maxBend, then shrinks by
    /// maxBend/6 per frame. Because maxBend falls back to 30 on the next frame, a 40-class hit
    /// bends 20 and then 35, then eases back 5 per frame (30, 25 and on to 0). The bend is
    /// subtracted from the torso's x and y angles, and half of it goes to the head, with the
    /// opposite sign on x.
    /// </summary>
    void CheckIfHit()
    {
        if(hp > 0f)
        {
        float maxBend = 30f;
        if(hp < lastHp)
        {
            doBend = true;
            if(lastHp-hp > 25f)
            {
                maxBend = 40f;
            }
            lastHp = hp;
        }
        
        if(doBend == true)
        {
            if(hitBend < maxBend)
            {
                hitBend += maxBend/2f;
            }
            if(hitBend >= maxBend)
            {
                doBend = false;
            }
        }
        else if(doBend == false)
        {
            if(hitBend > 0)
            {
                hitBend -= maxBend/6f;
            }
            else{hitBend = 0f;}
        }
        torso.transform.localEulerAngles = new Vector3(torso.transform.localEulerAngles.x - hitBend, torso.transform.localEulerAngles.y - hitBend, torso.transform.localEulerAngles.z);
        head.transform.localEulerAngles = new Vector3(head.transform.localEulerAngles.x + hitBend/2f, head.transform.localEulerAngles.y - hitBend/2f, head.transform.localEulerAngles.z);
        }
    }

    /// <summary>
    /// The spill goes ahead when a roll from 0 to 100 is above chance, so with chance 1, as melee
    /// passes it, it happens in about 99 of 100 calls. From one to number splats go on a floor
    /// below the torso, and separately from one to number on a wall within 5 units opposite
    /// forwardVector. Each splat gets a random texture and is parented to the surface it hit.
    /// </summary>
    public void BloodSpill(float chance, int number, Vector3 forwardVector)
    {
        if(UnityEngine.Random.Range(0f, 100f) > chance)
        {
            RaycastHit hit;

            if(Physics.Raycast(torso.transform.position , Vector3.down, out hit, 5f, dBase.bloodCheckLayers))
            {
                if(hit.transform.tag == "Floor")
                {
                    int splatCount = UnityEngine.Random.Range(1, number+1);
                    for(int i = 1 ; i <= splatCount ; i++)
                    {
                        // The offset is ±40 on x and z. It is passed through
                        // InverseTransformVector and added to localPosition, which is still the
                        // world position because the plane has no parent yet.
                        Vector3 offset = new Vector3(UnityEngine.Random.Range(-40f, 40f), 1f, UnityEngine.Random.Range(-40f, 40f));
                        int randomTex = UnityEngine.Random.Range(0,dBase.bloodPlaneTexture.Length);
                        GameObject newPlane = Instantiate(dBase.bloodPlane, hit.point, Quaternion.LookRotation(forwardVector,hit.normal));
                        // Aligns the plane's up axis with the surface normal while keeping its
                        // turn around that axis.
                        newPlane.transform.rotation = Quaternion.FromToRotation(newPlane.transform.up, hit.normal)*newPlane.transform.rotation;
                        newPlane.transform.localPosition += newPlane.transform.InverseTransformVector(offset);
                        newPlane.GetComponent<MeshRenderer>().material.SetTexture("_BaseMap", dBase.bloodPlaneTexture[randomTex]);
                        newPlane.transform.parent = hit.transform;
                    }
                    
                }
                
            }

            if(Physics.Raycast(torso.transform.position, -forwardVector, out hit, 5f, dBase.bloodCheckLayers))
            {
                if(hit.transform.tag == "Wall" || hit.transform.tag == "WallBottom")
                {
                    int splatCount = UnityEngine.Random.Range(1, number+1);
                    for(int i = 1 ; i <= splatCount ; i++)
                    {
                        // Wall splats sit 0.2 along forwardVector from the hit point, spread from
                        // -1 to 2 units along the wall object's forward axis, and face the wall
                        // normal; wallCheck is switched on for each one.
                        Vector3 offset = forwardVector*0.2f + hit.transform.forward*UnityEngine.Random.Range(-1f,2f);
                        int randomTex = UnityEngine.Random.Range(0,dBase.bloodPlaneTextureWall.Length);
                        GameObject newPlane = Instantiate(dBase.bloodPlaneVertical, hit.point + offset, Quaternion.LookRotation(hit.normal,Vector3.up));
                        newPlane.GetComponent<MeshRenderer>().material.SetTexture("_BaseMap", dBase.bloodPlaneTextureWall[randomTex]);
                        newPlane.transform.parent = hit.transform;
                        newPlane.GetComponent<DecalCheck>().wallCheck = true;
                    }
                }
                
            }
        }
    }
}
