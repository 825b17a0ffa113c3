using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds the scenes, loads StartScene, then runs the commands read from standard input, one
    /// a line, until the input ends.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scenes.Register();
            Commands.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    var output = Commands.Run(line);
                    if (output != "") Console.WriteLine(output);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
        }
    }
}
