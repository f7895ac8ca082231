// Stand-in for the Unity player: `dotnet run --project stubs/Player` starts the game and reads typed commands
// (one a line, `#` a comment) from standard input; EOF or `quit` ends it, exit code 1 if an exception was logged.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host(Host.DefaultDataPath);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try { Console.Write(host.Run(line)); }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("? " + line + ": " + e.Message);
                }
            }
            return Engine.ExceptionCount > 0 ? 1 : 0;
        }
    }
}
