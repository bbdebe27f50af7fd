// The start: the host's part of the game. It builds the scene (Scene.cs), saves to prefs.txt beside the program,
// and plays the commands typed on standard input, one a line; `test` as argument builds the level test harness.
using System;
using System.IO;
using UnityEngine;

Host.Init(Path.Combine(AppContext.BaseDirectory, "prefs.txt"));
Scene.Build(args.Length > 0 && args[0] == "test");
Console.WriteLine(Scene.Usage);
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        string output = Scene.Run(line);
        if (output.Length > 0)
        {
            Console.WriteLine(output);
        }
    }
    catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
    {
        Console.WriteLine(Scene.Usage);
    }
}
