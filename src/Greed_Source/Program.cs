using System;

namespace Greed_Source
{
    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Run blocks until the game window closes, then the game is disposed.
            using (var game = new Game1())
                game.Run();
        }
    }
}
