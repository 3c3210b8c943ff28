using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh engine with its own folder for progress and settings; Start opens
/// the game as the host does, and Do types commands into it.
/// </summary>
public class Game : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter console = new StringWriter();
    protected string shown;
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    public Game()
    {
        Console.SetOut(console);
        typeof(MainMenu).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        UnityEngine.Random.InitState(1);
        Engine.Reset(folder);
    }

    protected void Start() => shown = Host.Start(folder);

    protected string Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            shown = Host.Run(command);
            Assert.DoesNotContain("error:", shown);
        }
        return shown;
    }

    /// <summary>How many ads the ads stand-in has shown for the placement.</summary>
    protected int Ads(string placement) => console.ToString().Split('\n').Count(l => l == "Ad shown: " + placement);

    protected static RocksXML Progress => Get<XML>().rocksxml;

    /// <summary>The progress as the file holds it.</summary>
    protected static RocksXML Saved()
    {
        XML xml = new GameObject().AddComponent<XML>();
        xml.Load();
        return xml.rocksxml;
    }

    protected static T Get<T>(int index = 0) where T : Component => (T)Engine.Active(typeof(T)).ElementAt(index);

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        Directory.Delete(folder, true);
    }
}
