/*
 * Reads commands from standard input one line at a time and turns each into a call on a Scene or
 * on Input. After each command that runs, it prints the scene's state. A failing command prints
 * its error and the loop goes on; the program ends when input runs out.
 */
using System;
using UnityEngine;

namespace FishermanSimulator
{
    /// <summary>
    /// Plays the scene from typed commands, one a line, and prints its state after each.
    /// </summary>
    static class Program
    {
        private const string Usage = "commands: enter|stay|leave SellZone|FishingZone|Car, key F|Escape, axis Vertical|Horizontal|Jump VALUE, roll KMH, wait SECONDS";

        private static void Main()
        {
            Scene scene = new Scene();
            Console.WriteLine(Usage);
            Console.WriteLine(scene.State());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries makes repeated spaces harmless, and a blank line gives no
                // words, which falls through to the usage message.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (words.Length > 0 ? words[0] : "")
                    {
                        case "enter":
                            scene.Trigger("Enter", words[1]);
                            break;
                        case "stay":
                            scene.Trigger("Stay", words[1]);
                            break;
                        case "leave":
                            scene.Trigger("Exit", words[1]);
                            break;
                        case "key":
                            // Parsing is case-sensitive, so "key f" throws and is reported below.
                            // The pressed key is released by the next trigger or by each fixed
                            // step of a wait.
                            Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                            break;
                        case "axis":
                            // float.Parse uses the current culture, so the decimal separator
                            // follows the machine's settings. An axis keeps its value until it is
                            // set again.
                            Input.SetAxis(words[1], float.Parse(words[2]));
                            break;
                        case "roll":
                            scene.Roll(float.Parse(words[1]));
                            break;
                        case "wait":
                            scene.Wait(float.Parse(words[1]));
                            break;
                        default:
                            Console.WriteLine("error: unknown command; " + Usage);
                            // continue skips the state line, since nothing changed.
                            continue;
                    }
                    Console.WriteLine(scene.State());
                }
                catch (Exception error)
                {
                    // This also reports a missing argument (IndexOutOfRangeException), a bad
                    // number (FormatException) and an unknown zone (KeyNotFoundException), so one
                    // bad line never ends the session.
                    Console.WriteLine("error: " + error.Message);
                }
            }
        }
    }
}
