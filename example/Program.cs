// The start: runs the game on commands, one a line, from the terminal or a piped file (see README).
using System;

public static class Program
{
    public static void Main()
    {
        Game.Setup();
        Game.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            string output = Game.Do(line);
            if (output.Length > 0) Console.WriteLine(output);
            if (line.Trim() == "quit") return;
        }
        Game.Do("quit");
    }
}
