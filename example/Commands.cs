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
        var button = Find(root, path)?.GetComponent<Button>();
        if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
        {
            throw new InvalidOperationException("no active, interactable button at " + path);
        }
        button.onClick.Invoke();
        Player.Settle();
    }

    /// <summary>
    /// The object at a path of names; "name[2]" is the second child of that name, as clones of a
    /// prefab share one name.
    /// </summary>
    public static Transform Find(GameObject root, string path)
    {
        var cur = root.transform;
        foreach (var part in path.Split('/'))
        {
            var name = part;
            int index = 1;
            int open = part.LastIndexOf('[');
            if (part.EndsWith("]") && open > 0 && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index))
            {
                name = part.Substring(0, open);
            }
            Transform next = null;
            for (int i = 0; i < cur.childCount && index > 0; i++)
            {
                if (cur.GetChild(i).gameObject.name == name && --index == 0) next = cur.GetChild(i);
            }
            if (next == null) return null;
            cur = next;
        }
        return cur;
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
        var seen = new Dictionary<string, int>();
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            var name = child.gameObject.name;
            seen[name] = seen.TryGetValue(name, out var n) ? n + 1 : 1;
            if (!child.gameObject.activeSelf) continue;
            var childPath = path + name + (seen[name] > 1 ? "[" + seen[name] + "]" : "");
            var text = child.GetComponent<Text>();
            if (text != null && text.text != "") lines.Add(childPath + ": " + text.text);
            Collect(child, childPath + "/", lines);
        }
    }
}
