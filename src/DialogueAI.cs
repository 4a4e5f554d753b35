/*
 * Lets an NPC claim the player's highlight slot when the player is close, and turn to face the
 * player while highlighted. Each frame, while no dialogue is showing, CheckForPlayer sets or
 * releases the highlight, and Update then rotates the living NPC toward the player.
 */
using UnityEngine;

public class DialogueAI : MonoBehaviour {

	GameObject Ctrl;
	Movement mMent;
	GameObject Player;

	public int dialogueIndex;
	public bool repeatDialogue;

	// Use this for initialization
	void Start () {
		Ctrl = GameObject.Find ("Ctrl");
		mMent = GetComponent<Movement> ();
		Player = GameObject.FindGameObjectWithTag ("Player");
	}
	
	// Update is called once per frame
	void Update () {
		CheckForPlayer ();
		if (mMent.hp > 0 && Player.GetComponent<PlayerMoves> ().npcHighlited == this.gameObject) {
			//set facing towards player
			mMent.RotateTo (Player.transform.position, 2f);
		}
	}

	void CheckForPlayer(){
		if (mMent.dBase.dialogueBar.GetComponent<DialogueScript>().dialogueToShow.Length == 0) {
			if (Vector3.Distance (mMent.torso.transform.position, Player.transform.position) < 4 && dialogueIndex != 0 && mMent.hp>0) {
				Player.GetComponent<PlayerMoves> ().npcHighlited = this.gameObject;
			} else {
				// Only clears the slot when this NPC holds it, so an NPC out of range does not
				// erase another NPC's highlight.
				if (Player.GetComponent<PlayerMoves> ().npcHighlited == this.gameObject) {
					Player.GetComponent<PlayerMoves> ().npcHighlited = null;
				}
			}
		} 
	}
}
