using System;

// The start: registers both scenes, loads the main menu and runs typed commands from stdin.
public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        string line;
        while ((line = Console.ReadLine()) != null && Commands.Run(line)) { }
    }
}
