using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // Usage: dotnet run --project example [DATA_FOLDER]   (or env PICOPARK_DATA); commands on standard input.
    public static void Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PICOPARK_DATA");
        if (!string.IsNullOrEmpty(data)) Application.persistentDataPath = data;
        Scenes.Register();
        SceneManager.LoadScene("SelectLevel");
        Engine.Step(3); // the scene's Start and its Init coroutine have run
        Host.Run(Console.In, Console.Out);
    }
}
