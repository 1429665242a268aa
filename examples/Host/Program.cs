using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: builds the scene, runs the game and reads one command a line from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var session = new Session();
            Console.Write(session.Start());
            string line;
            while (!session.Quit && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                var screen = session.Execute(line);
                Console.Write(screen.EndsWith("\n") || screen.Length == 0 ? screen : screen + "\n");
            }
            Console.WriteLine(Application.IsQuitRequested ? "the game has quit" : "host closed");
        }
    }
}
