// The start: plays Unity's part. Builds the boot scene, then runs typed lines until quit.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Session.Start();
            string line;
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                string answer = Session.Run(line);
                if (!string.IsNullOrEmpty(answer))
                    Console.WriteLine(answer);
            }
            return 0;
        }
    }
}
