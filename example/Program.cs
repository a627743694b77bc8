// The host's part: what the Unity editor and the scenes would give the game.
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("The game has no scenes yet.");
            return 0;
        }
    }
}
