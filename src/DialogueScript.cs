/*
 * Drives an on-screen dialogue bar in which a nonzero dialogueIndex picks one entry across
 * parallel arrays (speaker slot, text, two choice labels, two link targets), and 0 means no
 * dialogue. ShowDialoguePart sets the speaker name, splits the entry's text into words and starts
 * StartAnimation, which reveals the words one at a time and then sets dialoguePartReady. While
 * ready, Update calls HandleChoices, which shows either the two-choice bar or the next prompt and,
 * on input, jumps dialogueIndex to a linked entry and starts that part. Update also hides the bar
 * at index 0 and resets to 0 when the player's or chatObject's hp is 0 or below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogueScript : MonoBehaviour
{

    private GameObject Player;
    private GameObject Ctrl;

    public Text dialogueTextObject;
    public Text nameTextObject;
    public Text nextTextObject;

    public GameObject ChoiceBar;
    public Text ChoiceText1;
    public Text ChoiceText2;
    public Text ChoiceButtonsText;

    public string[] namesInLevel;
    public Texture2D[] avatarsInLevel;

    public GameObject chatObject;

    /// <summary>
    /// Speaker slot per entry; every entry array is indexed by dialogueIndex, so they share one
    /// layout and entry 0 is never shown.
    /// </summary>
    public int[] names; 
    public string[] dialogues;     // each dialogue line here
    public string[] choice1;
    public string[] choice2;
    /// <summary>
    /// Entry reached through option 1, and also through the next key when an entry has no second
    /// choice; a link of 0 ends the dialogue.
    /// </summary>
    public int[] choice1link;
    public int[] choice2link;

    public int dialogueIndex;
    public string dialogueToShow;

    bool dialoguePartReady;
    string[] splitDialoguePartToShow;  // the dialogue line split by word
    string currentText;
    int wordIndex = 0;
    string previousWord;

    // Start is called before the first frame update
    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        Ctrl = GameObject.Find("Ctrl");
    }

    // Update is called once per frame
    void Update()
    {

        if (dialogueIndex != 0)
        {
            ShowDialogueBar(true);
            if (dialoguePartReady)
            {
                HandleChoices();
            }
            else
            {
                ChoiceBar.gameObject.SetActive(false);
                nextTextObject.gameObject.SetActive(false);
            }
        }
        else
        {
            ShowDialogueBar(false);
            ChoiceBar.gameObject.SetActive(false); // 这个还得有，但另一个不需要了
        }

        // Prompt labels follow the input mode, keyboard keys when useMouseMoving is set and
        // gamepad buttons otherwise.
        if (Player.GetComponent<PlayerMoves>().useMouseMoving)
        {
            ChoiceButtonsText.text = "<color='#0064fe'>[1]</color>  <color='#FFFF00'>[2]</color>";
            nextTextObject.text = "[E]";
        }
        else
        {
            ChoiceButtonsText.text = "<color='#0064fe'>[X]</color>  <color='#FFFF00'>[Y]</color>";
            nextTextObject.text = "[X]";
        }


        // PlayerDead?
        if (Player.GetComponent<Movement>().hp <= 0)
        {
            dialogueIndex = 0;
        }

        // Dialogue ends if the partner has a Movement with hp 0 or below; clearing chatObject
        // keeps this check from running again.
        if (chatObject != null && chatObject.GetComponent<Movement>() && chatObject.GetComponent<Movement>().hp <= 0)
        {
            dialogueIndex = 0;
            chatObject = null;
        }
    }

    public void HandleChoices()
    {
        // A null or empty second choice marks a linear line, so only the next prompt is shown.
        if (!string.IsNullOrEmpty(choice2[dialogueIndex]))
        {
            ChoiceBar.gameObject.SetActive(true);
            ChoiceText1.text = choice1[dialogueIndex];
            ChoiceText2.text = choice2[dialogueIndex];
            nextTextObject.gameObject.SetActive(false);

            if (Input.GetButtonDown("JoyX") || Input.GetKeyDown(KeyCode.Alpha1))
            {
                // Clearing the flag before jumping stops input from being read again until the new
                // line has finished animating.
                dialoguePartReady = false;
                dialogueIndex = choice1link[dialogueIndex]; ;
                ShowDialoguePart();
            }

            if (Input.GetButtonDown("JoyY") || Input.GetKeyDown(KeyCode.Alpha2))
            {
                dialoguePartReady = false;
                dialogueIndex = choice2link[dialogueIndex]; ;
                ShowDialoguePart();
            }
        }
        else
        {
            ChoiceBar.gameObject.SetActive(false);
            nextTextObject.gameObject.SetActive(true);

            if (Input.GetButtonDown("JoyX") || Input.GetKeyDown(KeyCode.E))
            {
                dialoguePartReady = false;
                dialogueIndex = choice1link[dialogueIndex];
                ShowDialoguePart();
            }
        }
    }

    public void ShowDialogueBar(bool show)
    {
        if (!show)
        {
            // Text is cleared on hide so an old line is not shown again when the bar reopens.
            dialogueTextObject.text = "";
        }

        gameObject.GetComponent<Image>().enabled = show;
        dialogueTextObject.GetComponent<Text>().enabled = show;
        nameTextObject.GetComponent<Text>().enabled = show;
        nextTextObject.GetComponent<Text>().enabled = show;
    }

    public void ShowDialoguePart()
    {
        if (dialogueIndex != 0)
        {
            // names maps the entry to a speaker slot, and namesInLevel turns that slot into the
            // shown name.
            nameTextObject.text = namesInLevel[names[dialogueIndex]];
            dialoguePartReady = false;
            splitDialoguePartToShow = dialogues[dialogueIndex].Split(' ');
            StartCoroutine(StartAnimation(0.2f));
        }
    }

    IEnumerator StartAnimation(float startDelay)
    {

        yield return new WaitForSeconds(startDelay);

        currentText = "";
        // A whole line takes about 0.4 seconds; with 4 words each step waits 0.1s, so after the
        // 0.2s start delay the line is ready at 0.6s.
        float dialoguePartTime = 0.4f / splitDialoguePartToShow.Length;  //这里的另外一个值指的是显示一整句对话的时间 // Determine time from number of words to show
        previousWord = splitDialoguePartToShow[0];

        dialogueTextObject.text = splitDialoguePartToShow[wordIndex];  // 第一个词 The first word

        wordIndex = 1;
        while (wordIndex < splitDialoguePartToShow.Length)  // Keep repeating while it's less than the length of the dialogue part
        {
            yield return new WaitForSeconds(dialoguePartTime);  // Wait how long to show the word

            // currentText holds every word before the one being added, built from previousWord.
            currentText = currentText + previousWord + " ";
            dialogueTextObject.text = currentText + splitDialoguePartToShow[wordIndex];

            previousWord = splitDialoguePartToShow[wordIndex]; 
            wordIndex++;  

        }

        yield return new WaitForSeconds(dialoguePartTime);  // Wait how long to show the word
        dialoguePartReady = true;
        // Resetting wordIndex lets the next animation start from the first word.
        wordIndex = 0;
    }
}
