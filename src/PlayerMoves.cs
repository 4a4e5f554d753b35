/*
 * Turns keyboard-and-mouse or gamepad input into commands on the Movement component on the same
 * object, with useMouseMoving choosing the scheme. Those commands cover NavMesh walk targets,
 * crouch and run blend values, aiming and facing, item use and slot choice, melee, dialogue
 * starts, ladder and jump links, and dragging bodies. Update runs the camera, then, while
 * Movement.hp is above zero, the walking, stance, item and highlight handlers in a fixed order;
 * after them it works out actionStop, which most handlers read and which therefore takes effect on
 * the next frame. FixedUpdate does the aiming through Move. Floating icons are hidden by moving
 * them to a height of 500000.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using Cinemachine;

public class PlayerMoves : MonoBehaviour
{
	/// <summary>
	/// Cached in Start; every handler reads and writes its state, so Start must run before any
	/// Update or FixedUpdate.
	/// </summary>
	private Movement mMent;
	/// <summary>
	/// Latch for one-click weapons on the gamepad trigger: cleared by a shot and re-armed only when
	/// JoyRT falls to 0.1 or below, so a held trigger fires once.
	/// </summary>
	private bool shootOneClick = true;

	[Header("Player Movement")]
	public bool useMouseMoving = true;
	/// <summary>
	/// Cleared by ThrowEnemy and set again one second later by PostponeHoldingAbility; while false,
	/// SetEnemyHeld does nothing, so a dropped body cannot be grabbed again at once.
	/// </summary>
	public bool ableToHoldEnemy = true;

	[Header("Camera Movement")]
	public Camera mainCam;
	public CinemachineFreeLook cineCam;
	/// <summary>
	/// Taken from the player position in Start and used there only to place the camera.
	/// </summary>
	private Vector3 cameraFocusPoint;
	/// <summary>
	/// Fixed offset (22, 17, 22) from the focus point for the main camera's starting position.
	/// </summary>
	private Vector3 cameraOffset;
	/// <summary>
	/// Per-frame orbit step in mouse mode: horizontal mouse travel since the right-button press
	/// divided by 80, or 0 when not dragging.
	/// </summary>
	private float cameraAngle;
	private Vector2 middlePressedPoint;
	/// <summary>
	/// Screen position where the right button went down; the origin that drag distance is measured
	/// from.
	/// </summary>
	private Vector2 rightPressedPoint;
	/// <summary>
	/// Throw charge from 0 to 100, raised by 2 per frame while the button is held and reset to 0
	/// after the item is used.
	/// </summary>
	public float powerBar;
	/// <summary>
	/// Time of the right-button press; orbiting starts only after 0.15 s, so a short click does not
	/// turn the camera.
	/// </summary>
	private float rightPressedTime;
	/// <summary>
	/// Height band from y: below 8 gives 0, below 15 gives 1, below 22 gives 2, anything higher
	/// gives 3.
	/// </summary>
	public int playerLevel;

	/// <summary>
	/// Last NavMesh point handed to the agent as its destination.
	/// </summary>
	private Vector3 walkTarget;
	/// <summary>
	/// Starts as the camera-relative flat direction of the move axes; the aiming code in Move
	/// overwrites it with a scaled vector toward the focus point, and it drives roll direction and
	/// default facing.
	/// </summary>
	public Vector3 walkDir;
	/// <summary>
	/// Aim anchor placed by Move; gamepad auto-aim picks the enemy head nearest to it.
	/// </summary>
	public GameObject playerFocusPoint;
	public GameObject focusSign;
	public GameObject f2;
	/// <summary>
	/// Layers the mouse aiming ray may hit.
	/// </summary>
	public LayerMask focusExLayers;
	/// <summary>
	/// Layers the line-of-sight rays to enemy heads may hit during gamepad auto-aim.
	/// </summary>
	public LayerMask autoAimExLayers;

	[Header("UI Movement")]
	public GameObject itemHighlited;
	public GameObject attackIcon;
	public GameObject activityIcon;
	public GameObject powerGaugeIcon;
	public GameObject controlsImage;
	public GameObject linkIcon;

	[Header("Link Movement")]
	public GameObject activityHighlited;
	/// <summary>
	/// Picks which end of the highlighted ladder or jump is the destination (true:
	/// endPointInversed, false: startPointInversed) and where its icons go.
	/// </summary>
	public bool activitySide;
	/// <summary>
	/// Link whose area was switched to its active type on use; DeactivateLink clears it once the
	/// area is set back.
	/// </summary>
	public NavMeshLink startedLink;
	
	[Header("Jobs")]	
	public AnimatorOverrideController animatorOverrideController; //Для манипулирования анимацией
	public GameObject jobHighlited;
	public GameObject jobIcon;

	[Header("Body Holding")]
	public List<GameObject> enemiesInRange;
	public GameObject enemyHighlitedAlive;
	public GameObject enemyHighlited;
	/// <summary>
	/// Body being dragged; while set, it blocks crouching, running, rolling, melee, most slot
	/// switches and aiming, and HoldEnemy keeps the hands empty.
	/// </summary>
	public GameObject enemyHeld;

	[Header("Dialogues")]
	public bool actionStop;
	public GameObject npcHighlited;

	//--------------------------------------------------------
	#region Методы

	void Start()
    {
		mMent = this.GetComponent<Movement>();

		cameraOffset = new Vector3(22, 17, 22);	
		mainCam = Camera.main;
		mainCam.transform.position = cameraFocusPoint + cameraOffset;
		// The camera is put at the fixed offset from where the player stands at start.
		cameraFocusPoint = transform.position;
		mainCam.transform.position = cameraFocusPoint + cameraOffset;

		// If the controls overlay is shown at start, the camera's grandchild object is hidden; the
		// M key in CameraMove keeps these two in opposite states.
		if (controlsImage.activeSelf)
		{
			Camera.main.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	void Update()
    {
		// Worked example: y = 16 fails < 8 and < 15 but passes < 22, giving level 2.
		playerLevel = transform.position.y < 8 ? 0 : transform.position.y < 15 ? 1 : transform.position.y < 22 ? 2 : 3;
		// Runs even at zero hp, so the death camera in CameraMove keeps working.
		CameraMove();	

		if (mMent.hp > 0)
		{
			// Order matters: PlayerGunToggle runs before HoldEnemy, so HoldEnemy's forced slot 0
			// wins while a body is held, and Item reads the slot chosen this frame.
			Walk();
			Crouch();
			Run();

			PlayerGunToggle();
			Item();
			MeleeAttackAndDialogue();
			HoldEnemy();

			ItemHighliteHandle(); //Визуал подбирания предметов и действий
			AttackHighliteHandle(); //Визуал атаки на выбранного человека
			JobHighlitedHandle(); //Визуал выбора рабочего места
		}

		// A nonzero dialogue index means a dialogue is running; either that or an active job
		// freezes most player actions.
		if (mMent.dBase.dialogueBar.GetComponent<DialogueScript>().dialogueIndex != 0 || mMent.activatedJob != null)
		{
			actionStop = true;
			// Set every frame while blocked, so the held item stays put away for the whole
			// dialogue or job.
			mMent.slotActive = 0;
		}
		else
		{
			actionStop = false;
		}

		// Called outside the hp check so the icons are hidden after death.
		HealthActions();

		// P or JoyStart reloads the scene named SampleScene.
		if (Input.GetKeyDown(KeyCode.P) || Input.GetButtonDown("JoyStart"))
		{
			SceneManager.LoadScene("SampleScene");
		}

		if (Input.GetKeyDown(KeyCode.L))
		{
			// L pauses the editor's play mode.
			Debug.Break();
		}
	}

	void LateUpdate()
	{
	}

	void FixedUpdate()
	{
		if (mMent.hp > 0)
		{
			// Aiming and facing run at the physics rate and stop once hp reaches zero.
			Move();
		}
	}

	private void Walk()
	{
		// Deadzone of 0.1 on either axis; with no input, or while actionStop is set, control falls
		// to the stopping branch below.
		if ((Input.GetAxis("Horizontal") > 0.1f || Input.GetAxis("Horizontal") < -0.1f || Input.GetAxis("Vertical") < -0.1f || Input.GetAxis("Vertical") > 0.1f) && actionStop != true) //Блок перемещения при начавшемся диалоге (разговор или торг)
		{
			//Направление движения игрока заранее, чтобы определить каким способом брать точку на navMesh для случая лестницы
			walkDir = Camera.main.transform.TransformDirection(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")));
			// Zeroing y keeps the direction on the ground plane; its length is not normalized and
			// shrinks as the camera pitches down.
			walkDir = new Vector3(walkDir.x, 0, walkDir.z);

			// A roll replaces path setting for that frame; it is refused while on a link, dragging
			// a body or in melee.
			if (Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("JoyLB"))
			{
				if (!mMent.agent.isOnOffMeshLink && enemyHeld == null && mMent.meleeAttacking <= 0)
				{
					mMent.DoRoll(walkDir, false); //Первый параметр - направление кувырка. Второй - кувырок назад или вперед.
				}
			}
			else
			{
				//Если перед игроком есть высота, то зрение игрока должно учитывать больше пространства с перспективой, иначе, в обратную сторону
				float heightL = 0f;
				//Первое - положение луча, второе - куда он ведет, третье должно прилетать окно рейкаста, четвертое - дальность луча
				if (Physics.Raycast(transform.position + new Vector3(0, 2, 0) + (1f * Vector3.Normalize(walkDir)), Vector3.down, out RaycastHit h, 8))
				{
					// Compares the walk direction with the ground normal one unit ahead. Flat
					// ground gives 90 degrees, so the sample is raised 0.5. Ground falling away
					// ahead tilts the normal toward the walk direction (under 88), so the sample
					// drops 0.7. Rising ground gives over 92 and a raise of 1.5. If the ray hits
					// nothing, the offset stays 0, which lets stairs and slopes find the right
					// NavMesh level.
					var angDown = Vector3.Angle(Vector3.Normalize(walkDir), h.normal);

					if (angDown < 88f)
					{
						heightL = -0.7f;
					}
					else if (angDown > 92f)
					{
						heightL = 1.5f;
					}
					else
					{
						heightL = 0.5f;
					}
				}
				//Ищет точку по нажатию на кнопку перемещения
				if (NavMesh.SamplePosition(transform.position + new Vector3(0, heightL, 0) + (1.5f * Vector3.Normalize(walkDir)), out NavMeshHit hit, 2f, NavMesh.AllAreas) && mMent.agent.isOnOffMeshLink != true && mMent.meleeAttacking <= 0)
				{
					walkTarget = hit.position;
					mMent.agent.destination = walkTarget;
				}
			}
		}
		else
		{
			// Idle input stops the agent and clears its path, except during link travel, the
			// after-action roll, melee or weapon attacks, so those keep their own motion.
			if (!mMent.agent.isOnOffMeshLink && !mMent.afterActionRoll && mMent.meleeAttacking <= 0 && mMent.weaponAttacking <= 0)
			{
				mMent.agent.isStopped = true;
				mMent.agent.ResetPath();
			}
		}
	}

	private void Crouch()
	{
		// A crawl space forces full crouch whatever the input.
		if (mMent.inCrawlSpace == true)
		{
			mMent.crouching = 1;
		}
		else
		{
			// Crouch ramps by 0.1 per frame toward 1 and back toward 0 on release, about ten
			// frames each way; Ctrl is checked first, then the LT trigger.
			if (Input.GetKey(KeyCode.LeftControl) && enemyHeld == null)
			{
				if (mMent.crouching < 1)
				{
					mMent.crouching += 0.1f;
				}
				else
				{
					mMent.crouching = 1;
				}
			}
			else
			{
				if (Input.GetAxis("JoyLT") > 0.1f && enemyHeld == null)
				{
					if (mMent.crouching < 1)
					{
						mMent.crouching += 0.1f;
					}
					else
					{
						mMent.crouching = 1;
					}
				}
				else
				{
					if (mMent.crouching > 0)
					{
						mMent.crouching -= 0.1f;
					}
					else
					{
						mMent.crouching = 0;
					}
				}
			}
		}
	}

	private void Run()
	{
		// Mouse mode runs on Shift; gamepad mode runs when the left stick is pushed past 0.8, e.g.
		// (0.6, 0.6) has magnitude about 0.85 and runs. Both ramp by 0.1 per frame like crouching.
		if (useMouseMoving)
		{
			if (Input.GetKey(KeyCode.LeftShift) && enemyHeld == null)
			{
				if (mMent.running < 1)
				{
					mMent.running += 0.1f;
				}
				else
				{
					mMent.running = 1;
				}
			}
			else
			{
				if (mMent.running > 0)
				{
					mMent.running -= 0.1f;
				}
				else
				{
					mMent.running = 0;
				}
			}
		}
		else
		{
			Vector2 stick = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			if (stick.magnitude > 0.8f && enemyHeld == null)
			{
				if (mMent.running < 1)
				{
					mMent.running += 0.1f;
				}
				else
				{
					mMent.running = 1;
				}
			}
			else
			{
				if (mMent.running > 0)
				{
					mMent.running -= 0.1f;
				}
				else
				{
					mMent.running = 0;
				}
			}
		}
	}

	private void Move()
    {
		if (!useMouseMoving)
		{
			// Aiming is skipped on links, while dragging, while rolling and during dialogue or
			// jobs.
			if (mMent.agent.isOnOffMeshLink != true && enemyHeld == false && mMent.rolling <= 0 && actionStop != true) // Прицельный блок
			{
				// Right-stick deadzone of 0.1; holding the stick button instead hands the stick to
				// camera orbit in CameraMove.
				if (Input.GetAxis("HorizontalRJ") > 0.1f || Input.GetAxis("HorizontalRJ") < -0.1f || Input.GetAxis("VerticalRJ") > 0.1f || Input.GetAxis("VerticalRJ") < -0.1f)
				{
					if (!Input.GetButtonDown("JoyRJButton") && !Input.GetButton("JoyRJButton")) //Целимся
					{
						focusSign.GetComponentInChildren<MeshRenderer>().enabled = true;

						// The horizontal stick value is negated before the camera transform, and
						// the focus point goes to the side opposite stickDir.
						Vector3 stickDir = Camera.main.transform.TransformDirection(new Vector3(-Input.GetAxis("HorizontalRJ"), 0, Input.GetAxis("VerticalRJ")));
						stickDir = new Vector3(stickDir.x, 0, stickDir.z);

						// Eases 6% per physics step toward a point 18 units out and 3.5 up, so the
						// aim glides rather than jumps.
						playerFocusPoint.transform.position = Vector3.Lerp(playerFocusPoint.transform.position, (transform.position - (stickDir * 18)) + new Vector3(0, 3.5f, 0), 0.06f);
						//Необходимый запас по углу в 10 градусов
						walkDir = (playerFocusPoint.transform.position - transform.position) * 10f;

						// Chooses the living enemy whose head is nearest the focus point, among
						// those whose head ray within 60 units first hits a collider tagged as a
						// head, limb or torso hitbox whose root is tagged Enemy. disBest starts at
						// 1000, so heads farther than that from the focus point are ignored.
						GameObject enemyTarget = null;
						float disBest = 1000f;
	
						foreach (GameObject enemy in enemiesInRange)
						{
							if (enemy.GetComponent<Movement>().hp > 0)
							{
								if (Physics.Raycast(transform.position, (enemy.GetComponent<Movement>().head.transform.position - transform.position).normalized, out RaycastHit autoAimHit, 60, autoAimExLayers))
								{
									if (autoAimHit.transform.tag == "HitBoxHead" || autoAimHit.transform.tag == "HitBoxLimb" || autoAimHit.transform.tag == "HitBoxTorso")
									{
										if (autoAimHit.transform.root.tag == "Enemy")
										{
											float enemyDis = Vector3.Distance(playerFocusPoint.transform.position, enemy.GetComponent<Movement>().head.transform.position);
											if (enemyDis < disBest)
											{
												enemyTarget = enemy;
												disBest = enemyDis;
											}
										}
									}
								}
							}
						}

						if (enemyTarget != null)
						{
							// With a target the sign eases 20% per step toward its head; without
							// one it snaps to the focus point.
							focusSign.transform.position = Vector3.Lerp(focusSign.transform.position, enemyTarget.GetComponent<Movement>().head.transform.position, 0.2f);
						}
						else
						{
							focusSign.transform.position = playerFocusPoint.transform.position;
						}

						if (mMent.meleeAttacking <= 0)
						{
							mMent.RotateTo(focusSign.transform.position, 6);
						}	

						// Ground-level copy of the sign, kept at the player's height.
						f2.transform.position = new Vector3(focusSign.transform.position.x, transform.position.y, focusSign.transform.position.z);
					}
					else
					{
						ResetToDefaultPlayerSighting();
					}
				}
				else
				{
					ResetToDefaultPlayerSighting();
				}
			}

			// Default sight with no aim input: hides the sign, puts the focus point 3 units ahead
			// and 3.5 up, faces along walkDir, and parks f2 at (1000, 1000, 1000).
			void ResetToDefaultPlayerSighting()
			{
				focusSign.GetComponentInChildren<MeshRenderer>().enabled = false;

				playerFocusPoint.transform.position = transform.position + transform.forward * 3 + new Vector3(0, 3.5f, 0);

				focusSign.transform.position = playerFocusPoint.transform.position;

				if (mMent.meleeAttacking <= 0)
				{
					mMent.RotateTo(transform.position + (walkDir * 10), 6);
				}

				f2.transform.position = new Vector3(1000, 1000, 1000);
			}
		}
		else
		{
			if (mMent.agent.isOnOffMeshLink != true && enemyHeld == false && mMent.rolling <= 0 && actionStop != true) // Прицельный блок
			{
				// While the right button is held for camera orbit, the sign is hidden and the aim
				// is frozen.
				if (Input.GetMouseButton(1))
				{
					focusSign.GetComponentInChildren<MeshRenderer>().enabled = false;
				}
				else
				{
					focusSign.GetComponentInChildren<MeshRenderer>().enabled = true;

					Ray rayMouseAim = mainCam.ScreenPointToRay(Input.mousePosition);

					if (Physics.Raycast(rayMouseAim, out RaycastHit hitMouseAim, Mathf.Infinity, focusExLayers))
					{
						Vector3 playerPosAxis = new Vector3(transform.position.x, 0, transform.position.z);
						Vector3 gmHitPoint = new Vector3(hitMouseAim.point.x, 0, hitMouseAim.point.z);

						// Cursor hits closer than 3.2 units on the ground plane are pushed out to
						// 3.2 units along the direction from the player to the hit, so the aim
						// never sits on the player.
						if (Vector3.Distance(playerPosAxis, gmHitPoint) < 3.2f)
						{
							playerFocusPoint.transform.position = transform.position - 3.2f * Vector3.Normalize(transform.position - hitMouseAim.point);
						}
						else
						{
							playerFocusPoint.transform.position = hitMouseAim.point;
						}

						//Смещение визуального наведения и поворота до нормального положения (для ног)
						float raiseHeight = 0f;
						// Floor hits lift the sign to body height (2.5 crouched, 3.2 standing) so
						// the player does not turn to face its own feet.
						if (hitMouseAim.transform.tag == "Floor")
						{
							if (mMent.crouching > 0)
							{
								raiseHeight = 2.5f;
							}
							else
							{
								raiseHeight = 3.2f;
							}
						}
						focusSign.transform.position = Vector3.Lerp(focusSign.transform.position, playerFocusPoint.transform.position + new Vector3(0, raiseHeight, 0), 0.5f);

						walkDir = transform.position + (focusSign.transform.position - transform.position) * 10; //Необходимый запас по углу в 10 градусов

						if (mMent.meleeAttacking <= 0)
						{
							// Only when nearly stopped (running under 0.1) does the player turn to
							// the cursor; while running, facing is left to movement.
							if (mMent.running < 0.1f)
							{
								mMent.RotateTo(focusSign.transform.position, 6);
							}
						}
					}
				}
			}
		}

		//Блок взаимодействия с физикой окружения для отключения управления и анимаций
		if (mMent.agent.isOnOffMeshLink || enemyHeld || mMent.meleeAttacking > 0 || mMent.rolling > 0)
		{
			focusSign.GetComponentInChildren<MeshRenderer>().enabled = false;
		}
	}

	private void Item()
	{
		// Releasing the trigger re-arms the one-click latch.
		if (Input.GetAxis("JoyRT") <= 0.1f)
		{
			shootOneClick = true;
		}
		//Стреляем
		bool oneClick = false;
		bool holdClick = false;

		// Slot 1 is gunSlot, slot 2 secondSlot, and slots 3 and up index thirdSlot at slotActive -
		// 3, e.g. slot 4 reads thirdSlot[1]. Only a throwable there turns on hold-to-charge, and
		// the count check keeps the index in range.
		if (mMent.slotActive == 1)
		{
			holdClick = false;
			if (mMent.gunSlot.GetComponent<GunItemScript>())
			{
				oneClick = mMent.gunSlot.GetComponent<GunItemScript>().oneClicker;
			}
		}
		if (mMent.slotActive == 2)
		{
			holdClick = false;
			if (mMent.secondSlot.GetComponent<GunItemScript>())
			{
				oneClick = mMent.secondSlot.GetComponent<GunItemScript>().oneClicker;
			}
		}
		if (mMent.slotActive > 2)
		{
			holdClick = false;
			// Проверка на то, какой слот с гет-смещением и какой тип броска
			if (mMent.thirdSlot.Count-1 >= (mMent.slotActive - 3) && mMent.thirdSlot[mMent.slotActive - 3].GetComponent<ItemScript>().itemType == "throwable") //Если есть предмет по индексу
			{
				holdClick = true;
			}
		}

		if (holdClick)
		{
			// Charging from 0 to 100 takes 50 frames at 2 per frame.
			if (useMouseMoving && Input.GetMouseButton(0) || !useMouseMoving && Input.GetAxis("JoyRT") > 0.1f)
			{
				if (powerBar < 100)
				{
					powerBar += 2;
				}
				else
				{
					powerBar = 100;
				}
			}
			// Release is mouse-up or a trigger at rest; with the gamepad this is true on every
			// idle frame, so the powerBar > 0 check limits use to once per charge.
			if (useMouseMoving && Input.GetMouseButtonUp(0) || !useMouseMoving && Input.GetAxis("JoyRT") <= 0.1f)
			{
				if (powerBar > 0)
				{
					mMent.TryToUseItem();
					powerBar = 0;
				}
			}

			powerGaugeIcon.transform.position = this.GetComponent<Movement>().handR.transform.position;
			powerGaugeIcon.transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);

			// The gauge sits at the right hand facing forward, with its y and z scale equal to the
			// charge.
			powerGaugeIcon.transform.localScale = new Vector3(100, powerBar, powerBar);
		}
		else
		{
			powerGaugeIcon.transform.position = this.GetComponent<Movement>().handR.transform.position;
			powerGaugeIcon.transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);

			powerGaugeIcon.transform.localScale = new Vector3(100, 0, 0);

			// Automatic items fire every frame the mouse button or trigger is down, in either
			// control mode; one-click items need a fresh mouse press or a re-armed trigger.
			if (!oneClick)
			{
				if (Input.GetMouseButton(0) || Input.GetAxis("JoyRT") > 0.1f) //Стрельба с зажатием мыши и кнопки геймпада
				{
					mMent.TryToUseItem();
				}
			}

			if (oneClick)
			{
				if (Input.GetMouseButtonDown(0) || (Input.GetAxis("JoyRT") > 0.1f && shootOneClick)) //Стрельба одним зажимом
				{
					mMent.TryToUseItem();
					shootOneClick = false; //Защита от повторных стрельб с Т
				}
			}
		}

		// R or JoyRB reloads the held gun.
		if (Input.GetKeyDown(KeyCode.R) || Input.GetButtonDown("JoyRB"))
		{
			mMent.TryToReloadGunInHands();
		}
	}

	private void MeleeAttackAndDialogue()
	{
		if (Input.GetButtonDown("JoyX") || Input.GetKeyDown(KeyCode.E)) //Если нажата атакующая кнопка
		{
			// Melee needs an alive highlighted enemy, no highlighted NPC, neither side already in
			// melee or on a link, and no body in hand.
			if (enemyHighlitedAlive != null && npcHighlited == null)
			{
				if (enemyHighlitedAlive.GetComponent<Movement>().hp > 0 && enemyHighlitedAlive.GetComponent<Movement>().agent.isOnOffMeshLink != true && enemyHighlitedAlive.GetComponent<Movement>().meleeAttacking <= 0
				&& mMent.meleeAttacking <= 0 && mMent.agent.isOnOffMeshLink != true && enemyHeld == null)
				{
					mMent.MeleeAttack(enemyHighlitedAlive);
				}
			}
			else if (npcHighlited != null)
			{
				DialogueScript dScript = mMent.dBase.dialogueBar.GetComponent<DialogueScript>();
				// A new dialogue starts only when none is running, shown by dialogueIndex 0.
				if (dScript.dialogueIndex == 0)
				{
					dScript.dialogueIndex = npcHighlited.GetComponent<DialogueAI>().dialogueIndex;
					if (npcHighlited.GetComponent<DialogueAI>().repeatDialogue == false) //Диалоги могут быть для сюжетных моментов, которые должны быть воспроизведены однажды...
					{
						// Once cleared, a later press copies 0 into the dialogue bar.
						npcHighlited.GetComponent<DialogueAI>().dialogueIndex = 0; //...а могут точить и бесконечно
					}
					dScript.ShowDialoguePart(); //Ну и воспроизводим диалог. Задаем НПЦ владельца диалога, чтобы далее по цепочке после окончания диалога, активировать сценарий. Некст данные по НПЦ не будут доступны...
					dScript.chatObject = npcHighlited;
				}
				//По вводу предыдущих нажатий под диалог появится футерная шторка, по окончании которой меняются действия на игровые
			}
		}
	}

	private void CameraMove()
	{
		if (!useMouseMoving)
		{
			// Gamepad: holding the right stick button unlocks the Cinemachine X axis at max speed
			// 200; otherwise it is locked.
			if (Input.GetButton("JoyRJButton"))
			{
				cineCam.m_XAxis.m_MaxSpeed = 200;
			}
			else
			{
				cineCam.m_XAxis.m_MaxSpeed = 0;
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(1))
			{
				rightPressedTime = Time.time;
				rightPressedPoint = Input.mousePosition;
			}

			// Mouse: after 0.15 s of right-drag, the X axis value moves each frame by drag
			// distance / 80, e.g. 160 px to the right adds 2 per frame.
			if (Input.GetMouseButton(1) && Time.time - rightPressedTime > 0.15) 
			{
				cineCam.m_XAxis.m_MaxSpeed = 200;
				cameraAngle = (Input.mousePosition.x - rightPressedPoint.x) / 80;
			}
			else
			{
				cineCam.m_XAxis.m_MaxSpeed = 0;
				cameraAngle = 0;
			}

			cineCam.m_XAxis.Value += cameraAngle;
		}

		// During melee, death or dialogue the camera looks at the pelvis and lowers its Y axis by
		// 0.03 per frame to 0.35. When dead it also orbits by 0.1 per frame. Otherwise it rises
		// back to 0.5 at the slower rate of 0.005.
		if (mMent.meleeAttacking > 0 || mMent.hp <= 0 || mMent.dBase.dialogueBar.GetComponent<DialogueScript>().dialogueIndex != 0)
		{
			cineCam.LookAt = mMent.pelvis.transform;
			if (cineCam.m_YAxis.Value > 0.35f)
				cineCam.m_YAxis.Value -= 0.03f;
			else
				cineCam.m_YAxis.Value = 0.35f;

			if (mMent.hp <= 0)
			{
				cineCam.m_XAxis.Value += 0.1f;
			}
		}
		else
		{
			cineCam.LookAt = transform;
			if (cineCam.m_YAxis.Value < 0.5f)
				cineCam.m_YAxis.Value += 0.005f;
			else
				cineCam.m_YAxis.Value = 0.5f;
		}

		// M toggles the controls image, and the camera's grandchild object is set to the opposite
		// state.
		if (Input.GetKeyDown(KeyCode.M))
		{
			if (controlsImage.activeSelf)
			{
				controlsImage.SetActive(false);
				Camera.main.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
			}
			else
			{
				controlsImage.SetActive(true);
				Camera.main.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
			}
		}
	}

	private void ItemHighliteHandle()
	{
		//Пояснение действий, активных в данный момент
		if (activityHighlited != null)
		{
			Vector3 startOffset = activityHighlited.GetComponent<ActivityScript>().startIconOffset;
			Vector3 endOffset = activityHighlited.GetComponent<ActivityScript>().endIconOffset;
			Vector3 startPoint = activityHighlited.GetComponent<ActivityScript>().startPointInversed;
			Vector3 endPoint = activityHighlited.GetComponent<ActivityScript>().endPointInversed;

			if (activityHighlited.GetComponent<ActivityScript>().isLadder)
			{
				// On ladders the action icon always sits over the end point; the link marker goes
				// to the start when activitySide is true and to the end otherwise.
				if (activitySide) //В зависимости от того, откуда мы сейчас заходим, может меняться отображение действия и иконки
				{
					activityIcon.transform.position = endPoint + endOffset;
					linkIcon.transform.position = startPoint;
				}

				if (!activitySide)
				{
					activityIcon.transform.position = endPoint + endOffset;
					linkIcon.transform.position = endPoint;
				}
			}
			
			// On jumps both icons sit over the chosen end with its offset: the end when
			// activitySide is true, the start otherwise.
			if (activityHighlited.GetComponent<ActivityScript>().isJump)
			{
				if (activitySide)
				{
					activityIcon.transform.position = endPoint + endOffset;
					linkIcon.transform.position = endPoint + endOffset;
				}
				if (!activitySide)
				{
					activityIcon.transform.position = startPoint + startOffset;
					linkIcon.transform.position = startPoint + startOffset;
				}
			}


			string gmButtonHighlight = "[A]";
			if (useMouseMoving)
			{
				gmButtonHighlight = "[F]";
			}
			activityIcon.transform.GetChild(0).GetComponent<TextMesh>().text = gmButtonHighlight + " " + activityHighlited.GetComponent<ActivityScript>().activityName;
		}
		else if (enemyHeld != null)
		{
			string gmButtonHighlight = "[A]";
			if (useMouseMoving)
			{
				gmButtonHighlight = "[F]";
			}
			activityIcon.transform.position = enemyHeld.GetComponent<Movement>().torso.transform.position + new Vector3(0, 4f, 0);
			linkIcon.transform.position = enemyHeld.GetComponent<Movement>().torso.transform.position;
			activityIcon.transform.GetChild(0).GetComponent<TextMesh>().text = gmButtonHighlight + " DROP";

			linkIcon.transform.position = new Vector3(0, 500000, 0);
		}
		else if (enemyHighlited != null && enemyHighlited.GetComponent<Movement>().hp <= 0)
		{
			string gmButtonHighlight = "[A]";
			if (useMouseMoving)
			{
				gmButtonHighlight = "[F]";
			}
			activityIcon.transform.position = enemyHighlited.GetComponent<Movement>().torso.transform.position + new Vector3(0, 4f, 0);
			linkIcon.transform.position = enemyHighlited.GetComponent<Movement>().torso.transform.position;
			activityIcon.transform.GetChild(0).GetComponent<TextMesh>().text = gmButtonHighlight + " BODY";
		}
		else if (itemHighlited != null)
		{
			string gmButtonHighlight = "[A]";
			if (useMouseMoving)
			{
				gmButtonHighlight = "[F]";
			}
			activityIcon.transform.position = itemHighlited.transform.position + new Vector3(0, 2, 0);
			linkIcon.transform.position = itemHighlited.transform.position;
			activityIcon.transform.GetChild(0).GetComponent<TextMesh>().text = gmButtonHighlight + " " + itemHighlited.GetComponent<ItemScript>().itemName;
		}
		else
		{
			activityIcon.transform.position = new Vector3(0, 500000, 0);
			linkIcon.transform.position = new Vector3(0, 500000, 0);
		}


		// Dead players see no action icons whatever was picked above.
		if (mMent.hp <= 0)
		{
			activityIcon.transform.position = new Vector3(0, 500000, 0);
			linkIcon.transform.position = new Vector3(0, 500000, 0);
		}

		//Использование предметов
		if (Input.GetKeyDown(KeyCode.F) || Input.GetButtonDown("JoyA")) //Подбираем игровые предметы (действия/меч/брошенных врагов)
		{
			//Активная ссылка как применяемый навигатор
			if (activityHighlited != null)
			{
				if (activityHighlited.GetComponent<ActivityScript>().isLadder || activityHighlited.GetComponent<ActivityScript>().isJump)
				{
					NavMeshLink linkA = activityHighlited.GetComponent<ActivityScript>().link;

					if (linkA != null)
					{
						// Links with NavMeshLinkHandling switch to their active area when used,
						// and DeactivateLink sets them back after timeToDeactivate seconds.
						if (linkA.gameObject.GetComponent<NavMeshLinkHandling>() != null)
						{
							linkA.area = linkA.gameObject.GetComponent<NavMeshLinkHandling>().linkArea; //Некст подмена на активный тип
							startedLink = linkA;
							StartCoroutine(DeactivateLink(linkA, linkA.gameObject.GetComponent<NavMeshLinkHandling>().timeToDeactivate, false)); //Отключение-перезаряд
						}
					}

					if (activitySide) 
					{
						// Heads for the NavMesh point within 8 units of the chosen end; starting a
						// link crossing also drops any held body.
						if (NavMesh.SamplePosition(activityHighlited.GetComponent<ActivityScript>().endPointInversed, out NavMeshHit hit, 8, NavMesh.AllAreas))
						{
							walkTarget = hit.position;
							mMent.agent.destination = walkTarget;

							if (enemyHeld != null)
							{
								ThrowEnemy();
							}
						}
					}
					else
					{
						if (!activitySide)
						{
							if (NavMesh.SamplePosition(activityHighlited.GetComponent<ActivityScript>().startPointInversed, out NavMeshHit hit, 8, NavMesh.AllAreas))
							{
								walkTarget = hit.position;
								mMent.agent.destination = walkTarget;

								if (enemyHeld != null)
								{
									ThrowEnemy();
								}
							}
						}
					}

					//Начало анимации действия на лестнице
					if (mMent.agent.isOnOffMeshLink != true)
					{
						// Restarts the "Actions" state on animator layer 3 from time 0, unless the
						// agent is already crossing a link.
						this.GetComponent<Animator>().Play("Actions", 3, 0); //resetting the animation
					}
				}
			}
			else
			{
				// Without an active link, F drops a held body first. Otherwise it picks up a dead
				// highlighted enemy, or an unowned item when not attacking or reloading.
				if (enemyHeld != null)
				{
					ThrowEnemy();
				}
				else
				{
					//Переносим или обыскиваем труп, если он выделен прогрузкой иконки
					if (enemyHighlited != null && enemyHeld == null && enemyHighlited.GetComponent<Movement>().hp <= 0 && actionStop == false)
					{
						SetEnemyHeld(enemyHighlited);
					}
					else if (itemHighlited != null && itemHighlited.GetComponent<ItemScript>().itemOwner == null && mMent.meleeAttacking <= 0 && mMent.weaponAttacking <= 0 && mMent.reloading <= 0) //Перезагрузка движения на этом этапе...
					{
						//Обычный предмет
						if (itemHighlited.GetComponent<ItemScript>().slotType == "gun")
						{
							mMent.itemUseBlock = false;
							// A gun goes into gunSlot and becomes the active slot; an old gun only
							// has its owner cleared and is not moved here.
							if (mMent.gunSlot == null)
							{
								mMent.gunSlot = itemHighlited;
								itemHighlited.GetComponent<ItemScript>().itemOwner = this.gameObject;
								itemHighlited = null;

								mMent.slotActive = 1; //Активируется новый предмет
							}
							else
							{
								mMent.gunSlot.GetComponent<ItemScript>().itemOwner = null;
								mMent.gunSlot = null;
								mMent.gunSlot = itemHighlited;
								itemHighlited.GetComponent<ItemScript>().itemOwner = this.gameObject;
								itemHighlited = null;

								mMent.slotActive = 1; //Активируется новый предмет
							}
						}
						//Пистолет / невзрывной предмет
						else if (itemHighlited.GetComponent<ItemScript>().slotType == "secondary")
						{
							mMent.itemUseBlock = false;
							// Same swap rule as the gun, for secondSlot and slot 2.
							if (mMent.secondSlot == null)
							{
								mMent.secondSlot = itemHighlited;
								itemHighlited.GetComponent<ItemScript>().itemOwner = this.gameObject;
								itemHighlited = null;

								mMent.slotActive = 2;
							}
							else
							{
								mMent.secondSlot.GetComponent<ItemScript>().itemOwner = null;
								mMent.secondSlot = null;
								mMent.secondSlot = itemHighlited;
								itemHighlited.GetComponent<ItemScript>().itemOwner = this.gameObject;
								itemHighlited = null;

								mMent.slotActive = 2;
							}
						}
						else if (itemHighlited.GetComponent<ItemScript>().slotType == "item")
						{
							mMent.itemUseBlock = false;

							mMent.thirdSlot.Add(itemHighlited);
							itemHighlited.GetComponent<ItemScript>().itemOwner = this.gameObject;
							itemHighlited = null;

							// The new pocket item becomes active: with three pocket items,
							// slotActive = 2 + 3 = 5, which reads thirdSlot[2].
							mMent.slotActive = 2 + mMent.thirdSlot.Count;
						}
					}
				}
			}
		}
	}

	private void AttackHighliteHandle()
	{
		// Shows a melee prompt over a living enemy, or the NPC's name over a highlighted NPC,
		// under the same conditions MeleeAttackAndDialogue checks plus no actionStop. The NPC
		// branch reads a Movement component on the NPC.
		if (enemyHighlitedAlive != null && mMent.hp > 0 && npcHighlited == null)
		{
			if (enemyHighlitedAlive.GetComponent<Movement>().hp > 0 && enemyHighlitedAlive.GetComponent<Movement>().agent.isOnOffMeshLink != true && enemyHighlitedAlive.GetComponent<Movement>().meleeAttacking <= 0
				&& mMent.meleeAttacking <= 0 && mMent.agent.isOnOffMeshLink != true && enemyHeld == null && actionStop != true)
			{
				string gmButtonHighlight = "[X]";
				if (useMouseMoving)
				{
					gmButtonHighlight = "[E]";
				}
				attackIcon.transform.position = enemyHighlitedAlive.GetComponent<Movement>().torso.transform.position + new Vector3(0, 4f, 0);
				attackIcon.transform.GetChild(0).GetComponent<TextMesh>().text = gmButtonHighlight + "MELEE";
			}
			else
			{
				attackIcon.transform.position = new Vector3(0, 500000, 0);
			}
		}
		else if (npcHighlited != null && mMent.hp > 0)
		{
			if (npcHighlited.GetComponent<Movement>().hp > 0 && npcHighlited.GetComponent<Movement>().agent.isOnOffMeshLink != true && npcHighlited.GetComponent<Movement>().meleeAttacking <= 0
				&& mMent.meleeAttacking <= 0 && mMent.agent.isOnOffMeshLink != true && enemyHeld == null && actionStop != true)
			{
				string gmButtonHighlight = "[X]";
				if (useMouseMoving)
				{
					gmButtonHighlight = "[E]";
				}
				attackIcon.transform.position = npcHighlited.GetComponent<Movement>().torso.transform.position + new Vector3(0, 4f, 0);
				attackIcon.transform.GetChild(0).GetComponent<TextMesh>().text = gmButtonHighlight + " " + npcHighlited.transform.name;
			}
			else
			{
				attackIcon.transform.position = new Vector3(0, 500000, 0);
			}
		}
		else
		{
			attackIcon.transform.position = new Vector3(0, 500000, 0);
		}
	}

	private void JobHighlitedHandle()
	{
		if (mMent.hp > 0)
		{
			// While working a job the icon offers exit; Z or JoyB clears the job's user and
			// activatedJob.
			if (mMent.activatedJob != null) //Если выбрали объект работы по кнопке, то должна отображаться иконка выхода с объекта
			{
				string gmButtonHighlight = "[B]";
				if (useMouseMoving)
				{
					gmButtonHighlight = "[Z]";
				}
				jobIcon.transform.position = mMent.activatedJob.transform.position + mMent.activatedJob.GetComponent<JobObject>().iconOffset + new Vector3(0, 4f, 0);
				jobIcon.transform.GetChild(0).GetComponent<TextMesh>().text = gmButtonHighlight + " " + mMent.activatedJob.GetComponent<JobObject>().exitNameShown;

				if (Input.GetKeyDown(KeyCode.Z) || Input.GetButtonDown("JoyB"))
				{
					mMent.activatedJob.GetComponent<JobObject>().user = null;
					mMent.activatedJob = null;
				}
			}
			else if (jobHighlited != null && mMent.meleeAttacking <= 0 && mMent.agent.isOnOffMeshLink != true && enemyHeld == null && actionStop != true)
			{
				// A usable highlighted job gets a prompt; Z or JoyB sets the player as its user. Z
				// is also read in PlayerGunToggle during the same frame.
				if (jobHighlited.GetComponent<JobObject>().playerCanUse)
				{
					string gmButtonHighlight = "[B]";
					if (useMouseMoving)
					{
						gmButtonHighlight = "[Z]";
					}
					jobIcon.transform.position = jobHighlited.transform.position + jobHighlited.GetComponent<JobObject>().iconOffset + new Vector3(0, 4f, 0);
					jobIcon.transform.GetChild(0).GetComponent<TextMesh>().text = gmButtonHighlight + " " + jobHighlited.GetComponent<JobObject>().nameShown;

					if (Input.GetKeyDown(KeyCode.Z) || Input.GetButtonDown("JoyB"))
					{
						jobHighlited.GetComponent<JobObject>().user = gameObject;
					}
				}
			}
			else
			{
				jobIcon.transform.position = new Vector3(0, 500000, 0);
			}
		}
		else
		{
			jobIcon.transform.position = new Vector3(0, 500000, 0);
		}
	}

	/// <summary>
	/// Waits time seconds, then returns the link to area 1 and clears startedLink if the agent is
	/// off the link. If the agent is still crossing, it waits once more and tries again; if the
	/// agent is still on the link then, the link keeps its active area.
	/// </summary>
	private IEnumerator DeactivateLink(NavMeshLink link, float time, bool active)
	{
		yield return new WaitForSeconds(time);

		if (mMent.agent != null)
		{
			if (mMent.agent.isOnOffMeshLink != true)
			{
				if (link != null)
				{
					link.area = 1; //Некст подмена на обычный тип
					startedLink = null;
				}
			}
			else
			{
				yield return new WaitForSeconds(time);
				//На всякий случай вдруг первая подмена затянется, сбросив бы точку назначения
				if (mMent.agent.isOnOffMeshLink != true)
				{
					if (link != null)
					{
						link.area = 1; //Некст подмена на обычный тип
						startedLink = null;
					}
				}
			}
		}
	}

	private void PlayerGunToggle()
	{
		//Toggle
		if (Input.GetKeyDown(KeyCode.Q) && enemyHeld == null && actionStop != true)
		{
			// Q cycles weapons: with both guns 0 → 1 → 2 → 0; with only a secondary 0 → 2 → 0;
			// from a pocket slot (3 or more) Q does nothing.
			if (mMent.slotActive == 2 || (mMent.secondSlot == null && mMent.slotActive == 1))
			{
				mMent.slotActive = 0;
			}
			else if (mMent.secondSlot != null && mMent.slotActive == 1)
			{
				mMent.slotActive = 2;
			}
			else if (mMent.slotActive == 0 && mMent.gunSlot != null)
			{
				mMent.slotActive = 1;
			}
			else if (mMent.slotActive == 0 && mMent.gunSlot == null && mMent.secondSlot != null)
			{
				mMent.slotActive = 2;
			}
		}

		//Toggle
		if (Input.GetKeyDown(KeyCode.Z) && enemyHeld == null && actionStop != true)
		{
			//Если мы не в 3-м...
			if (mMent.slotActive < 3)
			{
				//Если карман полон...
				if (mMent.thirdSlot.Count > 0)
				{
					//...то переключаемся на 3
					mMent.slotActive = 3;
				}
			}
			else //Сдвигающий итемы. Переключает итемы предметов
			{
				//Если предмет на числовом сдвиге за возможным в кармане, то комбинацию надо сбросить
				//Например предмет 5, с этим истинным значением мы переходим в 6, после этого перейдем в 3. Но если выделен событийный предмет, то интерфейсом займется 6 вместо 3 (выбрано только 2)
				if (((mMent.thirdSlot.Count + 2) >= (mMent.slotActive + 1)))
				{
					mMent.slotActive += 1;
				}
				else
				{
					mMent.slotActive = 0;
				}
			}
		}

		// Right D-pad moves between slots 1 and 2, or from empty or pocket slots to whichever gun
		// exists, preferring gunSlot.
		if (DPadButtons.IsRight && actionStop != true)
		{
			if (mMent.gunSlot != null && mMent.slotActive == 2)
			{
				mMent.slotActive = 1;
			}
			else if (mMent.secondSlot != null && mMent.slotActive == 1)
			{
				mMent.slotActive = 2;
			}
			else if (mMent.slotActive == 0 || mMent.slotActive > 2)
			{
				if (mMent.gunSlot != null)
				{
					mMent.slotActive = 1;
				}
				else if (mMent.secondSlot != null)
				{
					mMent.slotActive = 2;
				}
			}
		}

		// Left D-pad steps through the pocket like Z but wraps to 3 instead of 0; with two items:
		// 3 → 4 → 3.
		if (DPadButtons.IsLeft && actionStop != true)
		{
			//Если мы не в 3-м...
			if (mMent.slotActive < 3)
			{
				//Если карман полон...
				if (mMent.thirdSlot.Count > 0)
				{
					//...то переключаемся на 3
					mMent.slotActive = 3;
				}
			}
			else //Сдвигающий итемы. Переключает итемы предметов
			{
				//Если предмет на числовом сдвиге за возможным в кармане, то комбинацию надо сбросить (см. выше Z с логикой про 6-й)
				if (((mMent.thirdSlot.Count + 2) >= (mMent.slotActive + 1)))
				{
					mMent.slotActive += 1;
				}
				else
				{
					mMent.slotActive = 3;
				}
			}
		}

		// Down D-pad puts everything away.
		if (DPadButtons.IsDown && actionStop != true)
		{
			mMent.slotActive = 0;
		}

		// Number keys 1 and 2 pick the guns; keys 3 to 7 pick pocket indexes 0 to 4, so only the
		// first five pocket items can be chosen directly.
		if (actionStop != true)
		{
			if (Input.GetKeyDown(KeyCode.Alpha1) && enemyHeld == null)
			{
				if (mMent.gunSlot != null)
				{
					mMent.slotActive = 1;
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha2) && enemyHeld == null)
			{
				if (mMent.secondSlot != null)
				{
					mMent.slotActive = 2;
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha3) && enemyHeld == null)
			{
				if (mMent.thirdSlot.Count > 0 && mMent.thirdSlot[0] != null)
				{
					mMent.slotActive = 3;
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha4) && enemyHeld == null)
			{
				if (mMent.thirdSlot.Count > 1 && mMent.thirdSlot[1] != null)
				{
					mMent.slotActive = 4;
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha5) && enemyHeld == null)
			{
				if (mMent.thirdSlot.Count > 2 && mMent.thirdSlot[2] != null)
				{
					mMent.slotActive = 5;
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha6) && enemyHeld == null)
			{
				if (mMent.thirdSlot.Count > 3 && mMent.thirdSlot[3] != null)
				{
					mMent.slotActive = 6;
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha7) && enemyHeld == null)
			{
				if (mMent.thirdSlot.Count > 4 && mMent.thirdSlot[4] != null)
				{
					mMent.slotActive = 7;
				}
			}
		}
	}

	private void SetEnemyHeld(GameObject enemy)
	{
		// Grabbing puts away the active item and plays "Dragging" on animator layer 4 from its
		// start.
		if (ableToHoldEnemy)
		{
			enemyHeld = enemy;

			//Сброс режима атаки
			mMent.slotActive = 0;

			//Начинаем анимацию перетаскивания
			this.GetComponent<Animator>().Play("Dragging", 4, 0);
		}
	}

	/// <summary>
	/// Ends the grab cooldown that ThrowEnemy starts.
	/// </summary>
	private IEnumerator PostponeHoldingAbility(float time)
	{
		yield return new WaitForSeconds(time);
		ableToHoldEnemy = true;
	}

	private void ThrowEnemy()
	{
		// Dropping starts a one-second cooldown before another body can be grabbed.
		if (enemyHeld != null)
		{
			enemyHeld = null;
			ableToHoldEnemy = false;
			StartCoroutine(PostponeHoldingAbility(1));
		}
	}

	private void HoldEnemy()
	{
		// Each frame the held body's left-arm Rigidbody is moved to the player's left hand, so the
		// body is dragged by that arm, and the player's hands are kept empty.
		if (enemyHeld != null)
		{
			mMent.slotActive = 0;
			enemyHeld.GetComponent<Movement>().armL.GetComponent<Rigidbody>().position = mMent.handL.transform.position;
		}
	}

	private void HealthActions()
	{
		// Hides the action, attack and job icons after death.
		if (mMent.hp <= 0)
		{
			activityIcon.transform.position = new Vector3(0, 500000, 0);
			attackIcon.transform.position = new Vector3(0, 500000, 0);
			jobIcon.transform.position = new Vector3(0, 500000, 0);
		}
	}

	#endregion
	//--------------------------------------------------------
}
