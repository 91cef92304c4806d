using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Plays the menu and the game from typed commands, one a line, standing in for the player's
/// touches and for the physics engine's trigger and collision messages.
/// </summary>
public static class Host
{
    public static void Main()
    {
        // Levels must be registered before the first load; a second Register does nothing.
        Scenes.Register();
        Application.LoadLevel(0);

        string line;
        // Reads until the input ends, one command per line.
        while ((line = Console.ReadLine()) != null)
            Run(line);
    }

    public static void Run(string line)
    {
        // Repeated spaces give no empty words, and a blank line is skipped without an echo.
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return;
        Console.WriteLine("> " + line);
        // Only a missing object or word, or a number that does not parse, is reported; any other
        // exception leaves Run and ends the host.
        try
        {
            switch (w[0])
            {
                case "frames":
                    // Each frame advances 0.02 s, so "frames 50" is one second; a count of zero or
                    // less steps nothing.
                    for (int i = int.Parse(w[1]); i > 0; i--)
                        Engine.Step(0.02f);
                    break;
                case "click":
                    Get<Button>(w[1]).onClick.Invoke();
                    break;
                case "slide":
                    Get<Slider>(w[1]).value = Number(w[2]);
                    break;
                case "axis":
                    CrossPlatformInputManager.SetAxis(w[1], Number(w[2]));
                    break;
                case "enter":
                    Find(w[1]).SendMessage("OnTriggerEnter", Get<Collider>(w[2]));
                    break;
                case "exit":
                    Find(w[1]).SendMessage("OnTriggerExit", Get<Collider>(w[2]));
                    break;
                case "hit":
                    // Only the x part of the impulse is given: "hit Plane 12" sends (12, 0, 0).
                    Find(w[1]).SendMessage("OnCollisionEnter", new Collision { impulse = new Vector3(Number(w[2]), 0, 0) });
                    break;
                case "velocity":
                    Get<Rigidbody>(w[1]).velocity = new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
                    break;
                case "show":
                    Show(Scenes.Current.transform, "");
                    break;
                default:
                    Console.WriteLine("Unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is KeyNotFoundException || e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine("Cannot do \"" + line + "\": " + e.Message);
        }
    }

    private static float Number(string s)
    {
        // Invariant culture, so "0.5" parses the same under any locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Names joined by "/": the first among all active objects, the rest among children, where a
    /// number picks a child by its index.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        GameObject g = GameObject.Find(names[0]);
        for (int i = 1; i < names.Length && g != null; i++)
        {
            int index;
            // A number picks a child only when it is below the child count; otherwise it is looked
            // up as a name.
            Transform t = int.TryParse(names[i], out index) && index < g.transform.childCount ? g.transform.GetChild(index) : g.transform.Find(names[i]);
            g = t == null ? null : t.gameObject;
        }
        // Inactive objects count as missing, so a hidden panel's buttons cannot be clicked.
        if (g == null || !g.activeInHierarchy)
            throw new KeyNotFoundException("no active object at " + path);
        return g;
    }

    public static T Get<T>(string path)
    {
        T found = Find(path).GetComponent<T>();
        if (found == null)
            throw new KeyNotFoundException("no " + typeof(T).Name + " at " + path);
        return found;
    }

    private static void Show(Transform t, string path)
    {
        // Hidden subtrees print nothing; paths are relative to the scene root, whose own path is
        // "".
        if (!t.gameObject.activeInHierarchy)
            return;
        Text text = t.GetComponent<Text>();
        Slider slider = t.GetComponent<Slider>();
        Image image = t.GetComponent<Image>();
        if (text != null)
            Console.WriteLine(path + ": " + text.text.Replace("\n", " / "));
        if (slider != null)
            Console.WriteLine(path + ": " + slider.value.ToString("F2", CultureInfo.InvariantCulture));
        if (image != null)
            Console.WriteLine(path + ": fill " + image.fillAmount.ToString("F2", CultureInfo.InvariantCulture));
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), (path == "" ? "" : path + "/") + t.GetChild(i).name);
    }
}
