// The start: plays the engine's part for the game. It registers and loads "SampleScene", then
// reads lines such as "W LeftShift 60" (keys or buttons held, then the number of frames to run)
// from standard input and prints the game's state after each.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Debug.quiet = true;
        Host.Reset();
        Host.RegisterScene("SampleScene", () => SampleScene.Build());
        Host.LoadSceneNow("SampleScene");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Host.Keys.Clear();
            Host.Buttons.Clear();
            for (int i = 0; i < words.Length - 1; i++)
            {
                if (Enum.TryParse(words[i], out KeyCode key)) Host.Keys.Add(key);
                else Host.Buttons.Add(words[i]);
            }
            Host.Run(int.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
            Print();
        }
        Host.Keys.Clear();
        Host.Buttons.Clear();
        Host.Run(50);
        Print();
    }

    static void Print()
    {
        GameObject player = GameObject.FindWithTag("Player");
        Movement pm = player.GetComponent<Movement>();
        Console.WriteLine("frame " + Time.frameCount + "  player " + player.transform.position + " hp " + pm.hp.ToString("F0", CultureInfo.InvariantCulture));
        Console.WriteLine("  hud: " + Camera.main.transform.GetChild(0).GetChild(0).GetComponent<Text>().text.Replace("\n", " | "));
        Console.WriteLine("  dialogue: " + GameObject.Find("Ctrl").GetComponent<Database>().dialogueBar.GetComponent<DialogueScript>().dialogueTextObject.text);
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
            Console.WriteLine("  enemy " + enemy.transform.position + " hp " + enemy.GetComponent<Movement>().hp.ToString("F0", CultureInfo.InvariantCulture) + " " + enemy.GetComponent<EnemyMoves>().mainState);
    }
}
