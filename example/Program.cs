// The example host: loads the game's scene, runs its frames and takes commands from standard input.
using System;
using System.Globalization;
using UnityEngine;

Scene.Load();
// With 0.02 s frames this runs 5 frames, so the scene's Awake and Start are done before the first
// command.
Engine.Run(0.1f);
for (string line; (line = Console.ReadLine()) != null;)
{
    // At most three words are split off, so in "type 2 big red star" the text keeps its inner
    // spaces.
    var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    switch (words.Length > 0 ? words[0] : "")
    {
        case "show":
            Console.Write(Host.Show());
            break;
        case "click":
            Host.Click(int.Parse(words[1]));
            break;
        case "type":
            Host.Type(int.Parse(words[1]), words.Length > 2 ? words[2] : "");
            break;
        case "wait":
            // Invariant culture makes "0.5" parse alike in every locale. "wait 1" runs 50 frames.
            Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            break;
        case "":
            break;
        default:
            Console.WriteLine("commands: show, click N, type N TEXT, wait S");
            break;
    }
}
