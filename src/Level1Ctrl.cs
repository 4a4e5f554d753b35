/*
 * Sets up the first level by handing the level's speaker names, avatars and a table of dialogue
 * entries to the dialogue bar. It can also play an intro before opening the first entry, and it
 * enables a link object once a toilet object is broken. Dialogue entries are parallel arrays
 * indexed by entry number, where choice1link and choice2link give the entry each choice leads to.
 */
using UnityEngine;
using System.Collections;

public class Level1Ctrl : MonoBehaviour {
	[Header ("Essentials")]
	GameObject Player;

	[Header ("Important Parts")]
	public GameObject ToiletObject;
	public GameObject ToiletLink;

	[Header ("Dialogues")]
	public GameObject PoliceLeader;

	[Header ("People")]
	public string[] namesInLevel;
	public Texture2D[] avatarsInLevel;

	// Use this for initialization
	void Start () {
		Player = GameObject.FindGameObjectWithTag ("Player");
		if (GetComponent<Database> ().playIntroAtStart) {
			GetComponent<Database> ().introOn = true;
			StartCoroutine (WaitForFirstDialogue ());
		}
		GetComponent<Database> ().dialogueBar.GetComponent<DialogueScript> ().namesInLevel = namesInLevel;
		GetComponent<Database> ().dialogueBar.GetComponent<DialogueScript> ().avatarsInLevel = avatarsInLevel;

		// Entry 0 is never filled, so the ten slots hold entries 1 to 9; adding an entry past 9
		// needs a bigger size.
		int asize = 10;

		int[] names = new int[asize];
		string[] dialogues = new string[asize];
		string[] choice1 = new string[asize];
		string[] choice2 = new string[asize];

		int[] choice1link = new int[asize];
		int[] choice2link = new int[asize];

		//INTRO
		names[1] = 0;
		dialogues[1] = "THIS IS KNB NEWS, AND HERE IS THE TOP STORY TODAY";
		// Entries 1 to 5 chain through choice1link only and leave both choice texts null; entry 5
		// keeps the default link 0.
		choice1link[1] = 2;
		names[2] = 0;
		dialogues[2] = "SEVERAL FIGHTS BROKE OUT IN THE CITY, DURING A RALLY HELD BY MEMBERS OF ANTI-GOVERNMENT TERRORIST GROUPS, POLICE SAY.";
		choice1link[2] = 3;
		names[3] = 0;
		dialogues[3] = "'DEEPLY SADDENED' HEAD OF STATE HARU HARADA DESCRIBES THE CHAOTIC SCENES AS 'SHOCKING' AND 'DISGRACEFUL'";
		choice1link[3] = 4;
		names[4] = 0;
		dialogues[4] = "THREE PEOPLE DIED ALREADY AS A RESULT OF THE RIOTS, TWO OF THEM BEING POLICE OFFICERS.";
		choice1link[4] = 5;
		names[5] = 0;
		dialogues[5] = "LET'S HEAR FROM JOHNATAN, WHO IS REPORTIG LIVE AT THE SCENE.";

		//TOILET STUFF
		names [6] = 1;
		dialogues [6] = "WITAJ W POZIOMIE TESTOWYM!";
		choice1 [6] = "WSPANIALY POZIOM";
		choice1link [6] = 7;
		choice2 [6] = "SPADAJ TYPIE";
		choice2link [6] = 0;
		names [7] = 1;
		dialogues [7] = "SPROBUJ DOSTAC SIE NA GORE, NA PRZYKLAD, NIE WIEM... SZYBEM WENTYLACYJNYM ALBO COS";
		choice1 [7] = "TO SUPER RADA WUJKU";
		choice1link [7] = 8;
		choice2 [7] = "A CO TAM JEST?";
		choice2link [7] = 9;
		names [8] = 1;
		dialogues [8] = "TO IDZ, LEC TAM MORDECZKO";
		choice1 [8] = "";
		choice1link [8] = 0;
		choice2 [8] = "";
		choice2link [8] = 0;
		names [9] = 1;
		dialogues [9] = "NA RAZIE NIC, ALE KIEDYS NA PEWNO BEDZIE COS WSPANIALEGO!";
		choice1 [9] = "";
		choice1link [9] = 0;
		choice2 [9] = "";
		choice2link [9] = 0;

		DialogueScript d = GetComponent<Database> ().dialogueBar.GetComponent<DialogueScript> ();
		d.names = names;
		d.dialogues = dialogues;
		d.choice1 = choice1;
		d.choice2 = choice2;
		d.choice1link = choice1link;
		d.choice2link = choice2link;
	}
	
	// Update is called once per frame
	void Update () {
		if (ToiletObject != null) {
			if (ToiletObject.GetComponent<BreakToPieces> ().broken) {
				// Checked every frame, so the link appears on the first frame after BreakToPieces
				// reports broken.
				ToiletLink.gameObject.SetActive (true);
			}
		}
	}

	IEnumerator WaitForFirstDialogue(){
		yield return new WaitForSeconds (4f);
		GetComponent<Database> ().introOn = false;
		DialogueScript d = GetComponent<Database> ().dialogueBar.GetComponent<DialogueScript> ();
		// Keeps an index set elsewhere during the 4-second wait; only the default 0 is replaced
		// with the intro's first entry.
		if (d.dialogueIndex == 0) {
			d.dialogueIndex = 1;
		}
		d.ShowDialoguePart ();
	}
}
