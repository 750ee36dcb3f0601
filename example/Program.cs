/*
 * Starts the game as Unity would: builds the scene, activates it and runs frames, taking the
 * player's commands from standard input. Start the server stand-in first.
 */
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        var root = SceneBuilder.Build();
        root.SetActive(true);
        Player.Settle();

        string line;
        while ((line = Console.ReadLine()) != null && Commands.Run(root, line))
        {
        }
    }
}
