using System;

namespace Thrust
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main(string[] args)
        {
            // the game's files are found beside it, wherever it is started from
            Environment.CurrentDirectory = AppContext.BaseDirectory;

            // Run blocks until the game exits; the using block then disposes it.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
