/*
 * Starts the game for the tests with a fresh folder for saves and gives them short helpers. The
 * static constructor hooks Unity's log once, so errors and exceptions from every test land in
 * Problems. Menu clears that list and points persistentDataPath at a new temporary folder.
 * District clicks the era and then waits twenty frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Starts the game as the start program does, with its saves in a folder of its own.</summary>
static class Play
{
    public static readonly List<string> Problems = new List<string>();

    static Play()
    {
        Application.logMessageReceived += (message, stack, type) =>
        {
            // Warnings are not collected, only errors and exceptions.
            if (type == LogType.Error || type == LogType.Exception) Problems.Add(message);
        };
    }

    public static Game Menu()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "district-tests", Guid.NewGuid().ToString("N"));
        Problems.Clear();
        return new Game();
    }

    public static Game District(int year = 1850)
    {
        Game game = Menu();
        game.Do("click Era " + year, "frames 20");
        return game;
    }

    public static void Do(this Game game, params string[] commands)
    {
        foreach (string command in commands)
        {
            string said = game.Run(command);
            // Commands run in order, and the first one that gets a non-empty reply stops the rest
            // with that command and the reply in the message.
            if (said != "") throw new InvalidOperationException(command + ": " + said);
        }
    }

    public static Block Plot(int line, int row) { return global::District.Instance._blocks[line, row]; }

    public static string Id(int line, int row)
    {
        Construction construction = Plot(line, row).Construction;
        return construction == null ? null : construction._id;
    }

    /// <summary>The text shown by the visible Text of that name, without its colour tags.</summary>
    public static string Text(string name) { return Regex.Replace(Label(name).text, "<[^>]*>", ""); }

    /// <summary>
    /// Only visible Text objects count, so a hidden label of the same name is skipped. First throws
    /// if none is visible.
    /// </summary>
    public static Text Label(string name) { return GameObject.FindObjectsOfType<Text>().First(t => t.name == name && Game.Visible(t.gameObject)); }

    public static bool Shown(this Game game, string name) { return game.Find(name) != null; }

    public static int Spent { get { return Bookkeeper.Instance.TotalCost; } }
}
