/*
 * Plays the game from standard input: after an optional --lang argument it starts the scenes, then
 * turns each line into held keys, mouse axes, a click or typed text. It advances frames through
 * Host and prints a status line after each command. It stops at end of input, or as soon as a step
 * sets Host.quitRequested.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: the root scene and world of save slot 1, then one step per typed line (see README "Playing"),
/// each followed by a status line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string lang = "JA_JP";
        for (int i = 0; i < args.Length; i++)
        {
            // Only --lang followed by a value is accepted; any other argument, or a --lang with
            // nothing after it, prints the usage and exits with code 2.
            if (args[i] == "--lang" && i + 1 < args.Length) lang = args[++i];
            else
            {
                Console.Error.WriteLine("usage: dotnet run --project example [-- --lang JA_JP|EN_US]");
                return 2;
            }
        }

        Scenes.Start(lang);
        Console.WriteLine(Scenes.Status());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A null separator splits on any whitespace, and words is not empty because the
            // trimmed line is not. The raw line is passed too so click and type can keep inner
            // spaces.
            string error = Run(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), line);
            if (error != null) Console.WriteLine("? " + error);
            Console.WriteLine(Scenes.Status());
            if (Host.quitRequested)
            {
                Console.WriteLine("Application.Quit was called: the game ends.");
                return 0;
            }
        }
        Console.WriteLine("End of input.");
        return 0;
    }

    // One step; the error when the line is not understood.
    static string Run(string[] words, string line)
    {
        switch (words[0])
        {
            case "wait":
                // int.TryParse accepts negatives, so wait -3 is not an error; Step then runs no
                // frames.
                if (words.Length != 2 || !int.TryParse(words[1], out int frames)) return "wait N";
                Step(frames);
                return null;
            case "mouse":
                if (words.Length < 3 || words.Length > 4 || !TryFloat(words[1], out float dx) || !TryFloat(words[2], out float dy)) return "mouse DX DY [N]";
                if (!Count(words, 3, out int n)) return "mouse DX DY [N]";
                Host.SetAxis("Mouse X", dx);
                Host.SetAxis("Mouse Y", dy);
                // The axes hold their values for N frames, 1 when omitted, then go back to 0:
                // mouse 5 0 gives Mouse X a value of 5 for exactly one frame.
                Step(n);
                Host.SetAxis("Mouse X", 0);
                Host.SetAxis("Mouse Y", 0);
                return null;
            case "click":
                if (words.Length < 2) return "click NAME";
                string name = line.Substring(words[0].Length).Trim();
                if (!Scenes.Click(name)) return "no active button " + name;
                Step(1);
                return null;
            case "type":
                if (words.Length < 3) return "type NAME TEXT";
                string rest = line.Substring(words[0].Length).Trim();
                string field = words[1];
                // rest starts with the field name, so cutting its length leaves the text: type
                // Name  hello world sets field Name to hello world.
                if (!Scenes.Type(field, rest.Substring(field.Length).Trim())) return "no active input field " + field;
                Step(1);
                return null;
            default:
                var keys = new List<KeyCode>();
                foreach (string k in words[0].Split('+'))
                {
                    // Numeric tokens are refused because Enum.TryParse also parses numbers, even
                    // ones no KeyCode has. Keys joined by + are held together: LeftShift+W 10
                    // holds both keys for 10 frames.
                    if (!Enum.TryParse(k, true, out KeyCode key) || int.TryParse(k, out _)) return "unknown key " + k + " (KEYS [N], wait N, mouse DX DY [N], click NAME, type NAME TEXT)";
                    keys.Add(key);
                }
                if (words.Length > 2 || !Count(words, 1, out int held)) return "KEYS [N]";
                foreach (KeyCode key in keys) Host.Press(key);
                Step(held);
                foreach (KeyCode key in keys) Host.Release(key);
                Step(1);   // the frame that sees the release
                return null;
        }
    }

    static bool TryFloat(string s, out float value)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static bool Count(string[] words, int index, out int n)
    {
        n = 1;
        return words.Length <= index || (int.TryParse(words[index], out n) && n >= 0);
    }

    // Frame by frame; a script's exception is printed and the game goes on. Stops when the game quits.
    static void Step(int frames)
    {
        for (int i = 0; i < frames && !Host.quitRequested; i++)
        {
            // An exception leaves Host.Step in the middle of a frame, so that frame's remaining
            // phases are skipped, although the frame counter has already advanced.
            try
            {
                Host.Step();
            }
            catch (Exception e)
            {
                string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
                Console.WriteLine("Exception in frame " + Host.frame + ": " + e.GetType().Name + ": " + e.Message + " " + where);
            }
        }
    }
}
