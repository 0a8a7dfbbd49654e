// The host: does the player program's part. It registers the scene builders, loads "preloader", runs frames and prints the log; typed lines drive it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    private const float Step = 0.1f;
    private const float AfterCommand = 2f;

    public static int Main(string[] args)
    {
        Scenes.Register();
        Engine.LoadScene(Scenes.First);
        Console.WriteLine("[host] scene \"" + Engine.ActiveScene + "\"");
        Run(3f);
        Console.WriteLine("[host] commands: click NAME, texts NAME, key NAME, wait SECONDS, list, pause, resume, quit");
        bool quit = false;
        string line;
        // The loop ends on the quit command, on a quit request from the engine, or when input runs
        // out and ReadLine returns null.
        while (!quit && !Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps everything after the first word as one
            // argument, so a name with spaces stays whole; an empty or blank line gives no words
            // and falls to the empty case.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words.Length > 0 ? words[0] : "")
            {
                case "":
                    continue;
                case "quit":
                    quit = true;
                    continue;
                case "click":
                    Console.WriteLine(Taps.Click(argument) ? "[host] clicked " + argument : "[host] no active object named " + argument);
                    Run(AfterCommand);
                    break;
                case "texts":
                    // Null means no object of that name was found, which is kept apart from an
                    // empty list of texts.
                    IEnumerable<string> texts = Taps.Texts(argument);
                    if (texts == null)
                    {
                        Console.WriteLine("[host] no active object named " + argument);
                        break;
                    }
                    Console.WriteLine("[host] texts under " + argument + ":");
                    foreach (string text in texts)
                    {
                        // Newlines are escaped so each text prints on one line.
                        Console.WriteLine("  " + text.Replace("\n", "\\n"));
                    }
                    break;
                case "key":
                    KeyCode key;
                    // TryParse ignores case and also accepts numbers such as "999", so IsDefined
                    // turns away numbers with no named key, and None is turned away as well.
                    if (!Enum.TryParse(argument, true, out key) || key == KeyCode.None || !Enum.IsDefined(key))
                    {
                        // Skip(1) leaves the enum's first name out of the list.
                        Console.WriteLine("[host] no key named " + argument + "; keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode)).Skip(1)));
                        break;
                    }
                    Input.PressKey(key);
                    Console.WriteLine("[host] pressed " + key);
                    Run(AfterCommand);
                    break;
                case "wait":
                    float seconds;
                    // A missing or unreadable number falls back to 2 seconds; InvariantCulture
                    // makes "1.5" mean one and a half seconds whatever the locale.
                    Run(float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : AfterCommand);
                    break;
                case "pause":
                case "resume":
                    // Both commands share this branch, and only "pause" passes true.
                    Engine.Pause(words[0] == "pause");
                    Run(AfterCommand);
                    break;
                case "list":
                    Console.WriteLine("[host] can be clicked in \"" + Engine.ActiveScene + "\":");
                    foreach (string path in Taps.Clickable())
                    {
                        Console.WriteLine("  " + path);
                    }
                    break;
                default:
                    Console.WriteLine("[host] unknown command: " + line);
                    break;
            }
        }
        // Prefs are saved on every way out of the loop, before the closing summary.
        PlayerPrefs.Save();
        Console.WriteLine("[host] quit in scene \"" + Engine.ActiveScene + "\", " + Engine.Exceptions.Count + " exception(s)");
        return 0;
    }

    /// <summary>Runs frames for seconds of stand-in time, telling when the scene changes.</summary>
    private static void Run(float seconds)
    {
        string scene = Engine.ActiveScene;
        // Adding 0.1f again and again drifts off exact tenths, and the 1e-4 margin stops an extra
        // frame, so Run(3f) runs 30 frames; zero or negative seconds run none.
        for (float passed = 0f; passed < seconds - 1e-4f && !Engine.QuitRequested; passed += Step)
        {
            Engine.Frame(Step);
            // The scene is compared after each frame, so each change is printed once, when it is
            // first seen.
            if (Engine.ActiveScene != scene)
            {
                scene = Engine.ActiveScene;
                Console.WriteLine("[host] scene \"" + scene + "\"");
            }
        }
    }
}
