using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host: plays one scene and turns the typed commands on standard input into touches, clicks and waits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "main";
        string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FishingGame", "prefs.txt");
        PlayerPrefs.Load(prefs);
        var host = new Host(Console.Out);
        if (!host.Load(scene))
        {
            Console.Error.WriteLine("scenes: " + string.Join(", ", Scenes.Names));
            return 2;
        }
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null) host.Run(line);
        Application.Quit();
        PlayerPrefs.Save(prefs);
        Console.WriteLine("quit");
        return 0;
    }
}
