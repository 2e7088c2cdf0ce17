using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start does: a fresh engine, both scenes, typed commands.
/// </summary>
public static class Play
{
    public static void Menu()
    {
        EngineHost.Reset();
        Scenes.Start();
    }

    public static void Game()
    {
        Menu();
        Run("click PlayButton", "wait 1");
    }

    /// <summary>Runs typed commands and returns what they printed (logs included).</summary>
    public static string Run(params string[] lines)
    {
        var old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (var line in lines)
                Commands.Run(line);
        }
        finally
        {
            Console.SetOut(old);
        }
        return output.ToString();
    }

    public static GameObject Find(string name) => Commands.Find(name);

    public static T Get<T>(string name) where T : Component => Find(name).GetComponent<T>();

    public static T Resolve<T>() => Get<SceneContext>("SceneContext").Container.Resolve<T>();
}
