using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One engine and one console for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Opens the example's scenes with no saved settings and keeps what the run prints.</summary>
public abstract class Run : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    protected Run()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        Console.SetOut(output);
    }

    protected string Do(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (var command in commands) Host.Execute(command);
        return output.ToString().Substring(start);
    }

    // Starts a run and plays into scene Game.
    protected void Play()
    {
        Host.Open("Menu");
        Do("wait 0.1", "click Play", "wait 0.1");
    }

    protected static int Count(string text, string part) => text.Split(part).Length - 1;

    protected static float Level(string group)
    {
        Host.mixer.GetFloat(group, out float level);
        return level;
    }

    // The first component of that type on an object of that name, active or not.
    protected static T Get<T>(string name) => Engine.Objects.Where(g => g.name == name).Select(g => g.GetComponent<T>()).First(c => c != null);

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PlayerPrefs.path);
    }
}
