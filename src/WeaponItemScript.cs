/*
 * Drives a melee weapon item: it follows its owner's state each frame and deals damage when its
 * collider strikes a hitbox. Update reads the owner from ItemScript, copies weaponType to the
 * owner while slot 1 is active, places an optional left-hand companion object, and turns the trail
 * on only during an attack. The trail and the active flag together gate OnCollisionEnter. A hit
 * from a Player or Friend on an Enemy or NPC, or from an Enemy on a Player or Friend, subtracts
 * basePower, spawns blood, knocks the hitbox back, plays sounds and leaves a sound sphere, then
 * clears active so one swing lands once.
 */
using UnityEngine;

public class WeaponItemScript : MonoBehaviour {

	public float bloodSize=40;
	public float basePower = 60;
	public TrailRenderer trail;
	Movement mMent;
	/// <summary>
	/// Nothing in this class sets it true; it is cleared on every frame without an attack and after
	/// each hit, so it must be raised again for each swing.
	/// </summary>
	public bool active;
	public GameObject bloodEffect;
	public float weaponType;

	// Use this for initialization
	void Start () {
		trail.enabled = false;
		if (leftHandObjectRef != null) {
			// Spawned once and kept for the item's life; Update only moves and reparents it.
			leftHandObject = Instantiate (leftHandObjectRef, transform.position, transform.rotation);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (GetComponent<ItemScript>().itemOwner != null) {
			mMent = GetComponent<ItemScript> ().itemOwner.GetComponent<Movement> ();
			if (mMent.slotActive == 1) {
				mMent.weaponType = weaponType;
			}
			if (leftHandObjectRef != null) {
				if (mMent.slotActive == 1) {
					// In the left hand it sits 0.3 units forward and 0.4 units down from the hand
					// bone, in the owner's axes; otherwise it hangs 0.55 units behind the torso.
					leftHandObject.transform.position = mMent.handL.transform.position + 0.3f * mMent.transform.forward - 0.4f * mMent.transform.up;
					leftHandObject.transform.rotation = mMent.handL.transform.rotation;
					leftHandObject.transform.parent = mMent.handL.transform;
				} else {
					leftHandObject.transform.position = mMent.torso.transform.position - mMent.transform.forward*0.55f;
					leftHandObject.transform.rotation = mMent.torso.transform.rotation;
					leftHandObject.transform.parent = mMent.torso.transform;
				}
			}
			if (mMent.gunSlot == this.gameObject && mMent.slotActive == 1 && mMent.weaponAttacking>0) {
				trail.enabled = true;
			} else {
				trail.enabled = false;
				active = false;
			}
		} else {
			if (leftHandObjectRef != null) {
				// The parent check makes the reattachment after a drop happen once rather than
				// every frame.
				if (leftHandObject.transform.parent != this.transform) {
					leftHandObject.transform.position = transform.position + 0.3f * transform.forward;
					leftHandObject.transform.rotation = transform.rotation;
					leftHandObject.transform.parent = this.transform;
				}
			}
			trail.enabled = false;
			active = false;
			mMent = null;
		}
	}
	public GameObject leftHandObjectRef;
	GameObject leftHandObject;

	public float soundSize;

	public AudioClip swingSound;

	public void OnCollisionEnter(Collision other){
		if (other.transform.tag == "HitBoxHead" || other.transform.tag == "HitBoxTorso" || other.transform.tag == "HitBoxLimb") {
			// A hit counts only mid-attack with the flag raised, when the item has an owner, the
			// owner is alive and the target is not rolling.
			if (trail.enabled == true && active == true && mMent!=null && other.transform.root.GetComponent<Movement>().rolling<=0 && mMent.hp>0) {
				if (mMent.transform.tag == "Player" || mMent.transform.tag == "Friend") {
					if (other.transform.root.tag == "Enemy" || other.transform.root.tag == "NPC") {
						other.transform.root.GetComponent<Movement> ().hp -= basePower;
						Instantiate (bloodEffect, other.GetContact (0).point, Quaternion.LookRotation (mMent.transform.forward));
						Instantiate (bloodEffect, other.GetContact (0).point, Quaternion.LookRotation (mMent.transform.forward));
						if (other.transform.root.GetComponent<Movement> ()) {
							other.transform.root.GetComponent<Movement> ().CheckHealth ();
							// pointsChecked makes the kill award happen once, even if later hits
							// land on the dead body.
							if (other.transform.root.GetComponent<Movement>().hp <= 0 && other.transform.root.GetComponent<Movement> ().pointsChecked == false) {
								if (mMent.transform.tag == "Player") {
									// The second argument scales with who struck: for a target
									// worth 100 points, a Player passes 90 here and a Friend
									// passes 30 below; the popup spawns 4 units above the target.
									mMent.dBase.AddPoints (other.transform.root.GetComponent<Movement> ().points, other.transform.root.GetComponent<Movement> ().points * (0.9f), 1f, other.transform.root.transform.position + new Vector3 (0, 4, 0));
								}
								if (mMent.transform.tag == "Friend") {
									mMent.dBase.AddPoints (other.transform.root.GetComponent<Movement> ().points, other.transform.root.GetComponent<Movement> ().points * (0.3f), 1f, other.transform.root.transform.position + new Vector3 (0, 4, 0));
								}
								other.transform.root.GetComponent<Movement> ().pointsChecked = true;
							}
						}
						if (other.transform.GetComponent<Rigidbody> ()) {
							// A velocity change of 150 along the owner's facing, applied 3 units
							// above the hitbox, flings the struck part and adds spin.
							other.transform.GetComponent<Rigidbody> ().AddForceAtPosition (mMent.transform.forward * 150, other.transform.position + new Vector3 (0, 3, 0), ForceMode.VelocityChange);
						}
						active = false;
						// Plays WeaponAttack on animator layer 6 from 0.8 of its length, cutting
						// the swing short after contact.
						mMent.transform.GetComponent<Animator> ().Play ("WeaponAttack", 6, 0.8f);
						if (GetComponent<ItemScript> ().itemOwner != null) {
							other.transform.root.GetComponent<EnemyMoves> ().StartInvestigating (GetComponent<ItemScript> ().itemOwner.transform.position);
							other.transform.root.GetComponent<Movement> ().BloodSpill (bloodSize, 2, -GetComponent<ItemScript> ().itemOwner.transform.forward);
							if (other.transform.root.GetComponent<EnemyMoves> ().hitToEnemy) {
								if (other.transform.root.tag == "NPC") {
									// NPCs turn hostile only when their EnemyMoves has hitToEnemy
									// set.
									other.transform.root.GetComponent<EnemyMoves> ().TransformIntoEnemy ();
								}
							}
							other.transform.root.GetComponent<EnemyMoves> ().enemySpy = false;
							// Integer Random.Range excludes the upper bound, so r is 0 or 1 and
							// hitSound needs at least two clips.
							int r = Random.Range (0, 2);
							AudioSource.PlayClipAtPoint (mMent.hitSound [r], transform.position);
							// Values 31 to 99 pass, so a living target cries out on 69 of every
							// 100 hits.
							if (Random.Range (0, 100) > 30) {
								if (other.transform.root.GetComponent<Movement> ().hp > 0) {
									int q = Random.Range (0, other.transform.root.GetComponent<Movement> ().ouchClips.Length);
									AudioSource.PlayClipAtPoint (other.transform.root.GetComponent<Movement> ().ouchClips [q], transform.position);
								}
							} 
						}
						GameObject soundEffect = Instantiate (mMent.dBase.soundSpherePrefab, transform.position, Quaternion.Euler (new Vector3 (0, 0, 0)));
						soundEffect.transform.localScale = new Vector3 (soundSize, soundSize, soundSize);
					}
				}
				// Enemy hits follow the same steps but award no points, never turn NPCs, and check
				// that EnemyMoves exists before using it.
				if (mMent.transform.tag == "Enemy") {
					if (other.transform.root.tag == "Player" || other.transform.root.tag == "Friend") {
						other.transform.root.GetComponent<Movement> ().hp -= basePower;
						Instantiate (bloodEffect, other.GetContact (0).point, Quaternion.LookRotation (mMent.transform.forward));
						Instantiate (bloodEffect, other.GetContact (0).point, Quaternion.LookRotation (mMent.transform.forward));
						if (other.transform.root.GetComponent<Movement> ()) {
							other.transform.root.GetComponent<Movement> ().CheckHealth ();
						}
						if (other.transform.GetComponent<Rigidbody> ()) {
							other.transform.GetComponent<Rigidbody> ().AddForceAtPosition (mMent.transform.forward * 150, other.transform.position + new Vector3 (0, 3, 0), ForceMode.VelocityChange);
						}
						active = false;
						mMent.transform.GetComponent<Animator> ().Play ("WeaponAttack", 6, 0.8f);
						if (GetComponent<ItemScript> ().itemOwner != null) {
							if (other.transform.root.GetComponent<EnemyMoves> ()) {
								other.transform.root.GetComponent<EnemyMoves> ().StartInvestigating (GetComponent<ItemScript> ().itemOwner.transform.position);
							}
							other.transform.root.GetComponent<Movement> ().BloodSpill (bloodSize, 2, -GetComponent<ItemScript> ().itemOwner.transform.forward);
							int r = Random.Range (0, 2);
							AudioSource.PlayClipAtPoint (mMent.hitSound [r], transform.position);
							if (Random.Range (0, 100) > 30) {
								if (other.transform.root.GetComponent<Movement> ().hp > 0) {
									int q = Random.Range (0, other.transform.root.GetComponent<Movement> ().ouchClips.Length);
									AudioSource.PlayClipAtPoint (other.transform.root.GetComponent<Movement> ().ouchClips [q], transform.position);
								}
							}
						}
						GameObject soundEffect = Instantiate (mMent.dBase.soundSpherePrefab, transform.position, Quaternion.Euler (new Vector3 (0, 0, 0)));
						soundEffect.transform.localScale = new Vector3 (soundSize, soundSize, soundSize);
					}
				}
			}
		}
	}
}
