/*
 * One load of the plugin for the whole run, as the example joins it: the plugin registers its RPC
 * handlers once per process, so every test shares this game and they run one at a time. The
 * user's files sit beside EDJM.dll in the test output; the log is read from the console.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BepInEx.Configuration;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameFixture
{
    public static readonly string Folder = AppContext.BaseDirectory;
    private static readonly StringWriter output = new StringWriter();
    public readonly GameHost Game;
    public readonly string BootLog;

    public GameFixture()
    {
        Directory.CreateDirectory(Path.Combine(Folder, "images"));
        Directory.CreateDirectory(Path.Combine(Folder, "audios"));
        File.WriteAllBytes(Path.Combine(Folder, "images", "a.png"), Png(4, 3));
        File.WriteAllBytes(Path.Combine(Folder, "images", "b.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, 0, 2, 0, 5, 3, 0, 0, 0, 0 });
        foreach (string name in new[] { "one.wav", "two.mp3", "three.ogg", "notes.txt" }) File.WriteAllText(Path.Combine(Folder, "audios", name), name);
        if (Directory.Exists(Path.Combine(Folder, "BepInEx"))) Directory.Delete(Path.Combine(Folder, "BepInEx"), true);
        Console.SetOut(output);
        Game = new GameHost();
        BootLog = TakeLog();
    }

    public static byte[] Png(int width, int height)
    {
        var data = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(data, 0);
        data[18] = (byte)(width >> 8);
        data[19] = (byte)width;
        data[22] = (byte)(height >> 8);
        data[23] = (byte)height;
        return data;
    }

    /// <summary>What was logged since the last call.</summary>
    public static string TakeLog()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>
    /// Runs the example in a copy of its output folder, after prepare has changed that copy, and
    /// returns what it printed.
    /// </summary>
    public static string RunExample(Action<string> prepare, params string[] events)
    {
        string folder = Directory.CreateTempSubdirectory("edjm").FullName;
        foreach (string file in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
        {
            string relative = Path.GetRelativePath(Folder, file);
            if (relative.StartsWith("BepInEx")) continue;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, relative)));
            File.Copy(file, Path.Combine(folder, relative));
        }
        prepare(folder);
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = folder };
        start.ArgumentList.Add(Path.Combine(folder, "Example.dll"));
        foreach (string gameEvent in events) start.ArgumentList.Add(gameEvent);
        using Process process = Process.Start(start);
        string printed = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Directory.Delete(folder, true);
        return printed;
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}

/// <summary>
/// Each test starts with the player alive once every cooldown, window and flag of the one before
/// has run out, and gives back the settings it changed.
/// </summary>
[Collection("game")]
public abstract class GameTest : IDisposable
{
    protected readonly GameFixture Fixture;
    protected readonly GameHost Game;
    private readonly List<Action> restore = new List<Action>();

    protected GameTest(GameFixture fixture)
    {
        Fixture = fixture;
        Game = fixture.Game;
        PlayerLoop.Run(4f);
        Game.player.isPlayerDead = false;
        Flashed();
        GameFixture.TakeLog();
    }

    protected void Set<T>(ConfigEntry<T> entry, T value)
    {
        T old = entry.Value;
        restore.Add(() => entry.Value = old);
        entry.Value = value;
    }

    protected static UnityEngine.UI.Image Picture => Overlay.instance.GetComponent<UnityEngine.UI.Image>();

    protected static AudioSource Sound => Overlay.instance.GetComponent<AudioSource>();

    /// <summary>Whether a picture was shown with its sound since the last call.</summary>
    protected static bool Flashed()
    {
        bool played = Sound.lastPlayedClip;
        Sound.lastPlayedClip = null;
        return played;
    }

    public void Dispose()
    {
        restore.Reverse();
        restore.ForEach(action => action());
    }
}
