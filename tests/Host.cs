using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game through the host's layouts and commands, and returns what it wrote.
/// </summary>
public static class Host
{
    static readonly string[] Numbers = { "", "", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen" };

    public static string UnlockKey(int level)
    {
        return "Level" + Numbers[level] + "UnL";
    }

    public static string Capture(Action action)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static string Run(params string[] commands)
    {
        return Capture(() => Array.ForEach(commands, Game.Run));
    }

    /// <summary>
    /// Starts the game and waits on the loading screen until the menu is loaded.
    /// </summary>
    public static string Menu(params string[] commands)
    {
        return Capture(Game.Start) + Run(new[] { "wait 4" }.Concat(commands).ToArray());
    }

    /// <summary>
    /// Chooses the bus and the level on the menu, unlocking and owning what that needs.
    /// </summary>
    public static string Level(int level, int bus, params string[] commands)
    {
        PlayerPrefs.SetInt("Bus2", 1);
        if (level > 1)
        {
            PlayerPrefs.SetString(UnlockKey(level), "T");
        }
        var choice = bus == 2 ? new[] { "click Play", "click NextBus" } : new[] { "click Play" };
        return Menu(choice.Concat(new[] { "click PlayButton", "click Level" + level }).Concat(commands).ToArray());
    }

    /// <summary>
    /// Plays the level with Bus1: parks at the stop, lets the passengers board and parks at the drop point.
    /// </summary>
    public static string Complete(int level)
    {
        return Level(level, 1, "move Bus1 0 0 40", "stay PickPoint 3", "wait 6", "move Bus1 0 0 200", "stay DropPoint 3");
    }

    public static GameObject Shown(string name)
    {
        return GameObject.Find(name);
    }

    public static T Get<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public static int Count(string output, string text)
    {
        return output.Split('\n').Count(line => line.Contains(text));
    }
}
