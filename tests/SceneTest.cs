using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads a scene of the example with fresh preferences and a fixed random seed, and drives it by commands.</summary>
public abstract class SceneTest
{
    protected readonly StringWriter output = new StringWriter();
    protected readonly Host host = null;

    protected SceneTest(string scene = "main")
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        System.Console.SetOut(output);
        host = new Host(output);
        host.Load(scene);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (var c in commands) host.Run(c);
        return output.ToString();
    }

    /// <summary>Runs frames for the given game time, calling check after each.</summary>
    protected void Watch(float seconds, System.Action check)
    {
        for (float end = Time.time + seconds; Time.time < end;)
        {
            Run("wait 0.01");
            check();
        }
    }

    protected static T[] All<T>() => Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

    protected static T One<T>() => All<T>().Single();
}
