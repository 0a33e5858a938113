/*
 * Entry point: builds the game, runs it, and disposes of it when Run returns.
 */
using System;

namespace NezBomber
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (var game = new NezBomber())
                game.Run();
        }
    }
}
