/*
 * Drives the game through the Start and Do helpers inherited from Game, then checks the shown
 * text, the progress file, the current scene and the Loader.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : Game
{
    [Fact]
    public void TheMenuOpensFromTheStart()
    {
        Start();
        Assert.Contains("coinCounter: 100\n", shown);
        Assert.True(File.Exists(Path.Combine(folder, "progress.7r")));
        Assert.Equal("MainMenu", Engine.scene);
        Assert.True(Get<Loader>().gameObject.activeInHierarchy);
    }

    [Fact]
    public void ALevelOpensFromTheMenuAndTheMenuFromTheLevel()
    {
        Start();
        Loader loader = Get<Loader>();
        Do("MainMenu.OpenRocks", "RockItem#2.SelectRock", "wait 7");
        Assert.Equal("Rock3", Engine.scene);
        // Selecting RockItem#2 gives rockID 2 while the scene opened is Rock3.
        Assert.Equal(2, loader.rockID);
        // The same instance after the scene change shows the Loader outlives the menu scene.
        Assert.Same(loader, Get<Loader>());
        Assert.Contains("meter: 0.00m\n", shown);
        Assert.Contains("timer: 00:00.36\n", shown);
        Assert.Equal(10, GameObject.Find("Rock3_mesh").layer);

        Do("UI.OpenPause", "UI.Quit", "wait 7");
        Assert.Equal("MainMenu", Engine.scene);
        Assert.Same(loader, Get<Loader>());
        Assert.Contains("coinCounter: 100\n", shown);
    }
}
