/*
 * The example's typed commands, as a player's taps and the passing of time:
 * click <object path>, wait <seconds>, show, quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Runs one command; false once the game has ended.</summary>
    public static bool Run(GameObject root, string line)
    {
        var parts = line.Trim().Split(' ', 2);
        switch (parts[0])
        {
            case "click":
                try
                {
                    Click(root, parts.Length > 1 ? parts[1] : "");
                }
                catch (InvalidOperationException e)
                {
                    Console.WriteLine(e.Message);
                }
                break;
            case "wait":
                Player.Wait(float.Parse(parts.Length > 1 ? parts[1] : "1", CultureInfo.InvariantCulture));
                break;
            case "show":
                foreach (var text in Show(root)) Console.WriteLine(text);
                break;
            case "quit":
                return false;
            case "":
                break;
            default:
                Console.WriteLine("commands: click <object path> | wait <seconds> | show | quit");
                break;
        }
        return !Player.IsQuit;
    }

    /// <summary>Taps the button at the path, if it is shown and interactable, and lets what it sets off land.</summary>
    public static void Click(GameObject root, string path)
    {
        var button = root.transform.Find(path)?.GetComponent<Button>();
        if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
        {
            throw new InvalidOperationException("no active, interactable button at " + path);
        }
        button.onClick.Invoke();
        Player.Settle();
    }

    /// <summary>Each shown Text, as "path: text".</summary>
    public static List<string> Show(GameObject root)
    {
        var lines = new List<string>();
        Collect(root.transform, "", lines);
        return lines;
    }

    static void Collect(Transform parent, string path, List<string> lines)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            var childPath = path + child.gameObject.name;
            var text = child.GetComponent<Text>();
            if (text != null && text.text != "") lines.Add(childPath + ": " + text.text);
            Collect(child, childPath + "/", lines);
        }
    }
}
