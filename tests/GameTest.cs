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

    static GameTest() { Scenes.Register(); }

    protected GameTest()
    {
        Engine.Reset();
        Console.SetOut(Out);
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
        Engine.Step(3);
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command, Out);
    }

    protected static GameObject Find(string path) => Engine.Find(path) ?? throw new Exception("no object " + path);

    protected static T Find<T>(string path) => Find(path).GetComponent<T>();
}
