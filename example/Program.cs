// The start: boots the game as Unity would, then runs the commands of a file (or standard input):
//   tap X Y | drag X1 Y1 X2 Y2 | pinch X Y FROM TO | click PATH | wait SECONDS | tree | quit
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var game = GameStart.Boot();
            IEnumerable<string> commands = args.Length > 0 ? File.ReadLines(args[0]) : ReadLines(Console.In);
            foreach (var line in commands)
            {
                if (!game.Execute(line)) break;
            }

            game.Quit();
            return 0;
        }

        private static IEnumerable<string> ReadLines(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                yield return line;
            }
        }
    }
}
