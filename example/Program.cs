// The start: sets the game up and reads commands, one a line, from the file given as the first
// argument or from stdin, printing what each one shows. `--scene 4` starts in the prototype scene
// instead of the main menu, as pressing Play in that scene would.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        int scene = 2;
        if (args.Length > 1 && args[0] == "--scene")
        {
            scene = int.Parse(args[1]);
            args = args[2..];
        }
        GameHost.Setup(null, scene);
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        bool typed = args.Length == 0 && !Console.IsInputRedirected;

        // The first screen, once the start-up check has answered.
        Console.Write(GameHost.Run("wait 0.2"));
        Console.Write(GameHost.Run("show"));
        while (true)
        {
            if (typed)
            {
                Console.Write("> ");
            }
            string line = input.ReadLine();
            if (line == null)
            {
                break;
            }
            if (!typed && line.Trim().Length > 0)
            {
                Console.WriteLine(line.TrimStart().StartsWith("#") ? line : "> " + line);
            }
            Console.Write(GameHost.Run(line));
        }
    }
}
