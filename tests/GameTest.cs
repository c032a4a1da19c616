using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program afresh on its own data folder and plays it through the example's typed commands.
public abstract class GameTest
{
    protected readonly StringWriter Out = new StringWriter();

    /// <summary>
    /// Scenes are registered once per test class so that LoadScene can find them by name.
    /// </summary>
    static GameTest() { Scenes.Register(); }

    protected GameTest()
    {
        // Reset comes before SetOut so the previous test's engine state does not carry over into
        // this test's log.
        Engine.Reset();
        Console.SetOut(Out);
        // Each test gets a fresh data folder, so parks, temporary saves and stored files from
        // other tests never leak in.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "picopark-tests", Guid.NewGuid().ToString("N"));
        var global = ParkGlobalManager.Instance;
        global.levelName = "";
        global.isCreateMode = false;
        global.bLEController = new BLEController();
    }

    // Starts at the select screen with the privacy consent given.
    protected void Start(bool privacyGiven = true)
    {
        if (privacyGiven) PlayerPrefs.SetInt("privacy", 1);
        SceneManager.LoadScene("SelectLevel");
        // Three frames let the select screen finish starting before any command runs.
        Engine.Step(3);
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command, Out);
    }

    protected static GameObject Find(string path) => Engine.Find(path) ?? throw new Exception("no object " + path);

    protected static T Find<T>(string path) => Find(path).GetComponent<T>();

    // Starts the select screen and opens a new empty park in CreateModeScene.
    protected void NewPark(string name = "Park")
    {
        Start();
        Do("type Canvas/CreateMode/ParkName " + name, "click Canvas/CreateMode/NewPark", "frames 2");
    }

    // Presses FROM, holds past the 0.3 s drag delay, moves over TO (a path or "X Y") and releases.
    protected void Drag(string from, string to) => Do("down " + from, "frames 20", "move " + to, "up");

    // Drags a storage item ("ButtonX") onto a tile ("3,5") and lets the drop and line tweens finish.
    protected void Place(string kind, string tile)
    {
        Drag("Board/Storage/" + kind + "(Clone)", "Board/Tiles/" + tile);
        Do("frames 20");
    }

    // Draws a line from ITEM's end sphere (a path) to TO and releases.
    protected void Wire(string item, string to) => Do("down " + item + "/Line/curveEnd/endSphere", "move " + to, "up");
}
